/*
 * Shows a draggable, resizable text log whose lines are static state shared by every GameLog: the
 * static Write overloads append to one message list and raise a dirty flag, and an instance's
 * Update later joins the list into its label's text. The list keeps at most maxLines entries and
 * drops the oldest first. Scroll moves the label's view by whole text lines, within the extent of
 * the text.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.GUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galsavel.Framework.Xna.Fonts;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.Audio;
using TextureFontLib;
using Galsavel.Framework.Xna.GUI.Widgets;

namespace MidBoss.GUI
{
    public class GameLog : FrameWidget
    {
        #region Instance

        // Log output text label
        Label label;
        // Resize widget just below log output
        SizeWidget sizer;

        public GameLog(string name, Font font, float fontSize, 
            int x, int y, int width, int height,
            Color? color = null,
            SourceTexture sizerTexture = null)
            : base (name, color.HasValue ? color.Value : Color.Black, x, y, width, height)
        {
            // The label fills the frame with 5 px padding, and bottom alignment keeps the newest
            // line at the bottom edge.
            label = new Label("", font, fontSize, 0, 0, width, height,
                new Galsavel.Framework.Xna.GUI.Padding(5), false, false, false, false, false);
            label.WordWrap = true;
            label.TextAlign = new TextAlign(HorizontalAlign.Left, VerticalAlign.Bottom);
            label.ClickThrough = true;
            // Keeps the color control codes that Write(Color, ...) wraps around the text.
            label.StripControlCodes = false;

            AddChild(label);


            this.draggable = true;
            this.saveSizeAndPosition = true;
            Repositionable = true;

            AddChild(sizer = new SizeWidget(0, 0, sizerTexture));
            sizer.SetPosition(Width - sizer.Width - 5, Height - sizer.Height - 5);

            // Must come after the sizer is created, because SetLocked shows or hides it.
            SetLocked(false);

            ContextMenu = new MovableWidgetContextMenu(this, font, new Point(x, y));
        }

        public override void SetSize(int width, int height)
        {
            base.SetSize(width, height);
            label.SetSize(width, height);
            label.SetView(Point.Zero);
        }
        public override void Scroll(ref double? units)
        {
            var viewPosition = label.View;
            // Scroll units are turned into pixels through the font's line height, and positive
            // units lower the view's Y.
            viewPosition.Y -= (int)Calc.Round(units.Value * Font.GetLineSize(Font.DefaultSize));

            // The lowest offset is the label height minus the top padding minus the text height,
            // capped at 0. A 200 px label with 5 px padding and 500 px of text gives -305, so Y
            // stays in [-305, 0]. Text shorter than the label allows no scrolling.
            int lowestLimit = System.Math.Min(label.Height - label.TextPadding.Top - label.TextSize.Y, 0);

            if (viewPosition.Y < lowestLimit)
            {
                viewPosition.Y = lowestLimit;
            }
            if (viewPosition.Y > 0)
            {
                viewPosition.Y = 0;
            }

            label.SetView(viewPosition);
        }

        #endregion
        #region Static

        private static int maxLines = 50;
        private static List<String> messages = new List<string>();
        private static bool dirty = false;

        #region Properties 

        public int MaxLines
        {
            get
            {
                return maxLines;
            }
            set
            {
                SetMaxLines(value);
            }
        }

        #endregion


        // Private Functions 
        private static void SetMaxLines(int value)
        {
            // Removes messages from the front until the list fits, and marks the text dirty only
            // if something was dropped.
            maxLines = value;
            
            while (messages.Count > maxLines)
            {
                messages.RemoveAt(0);
                dirty = true;
            }
        }

        // Text updating functions 
        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if (dirty)
            {
                StringBuilder builder = new StringBuilder();

                for (int i = 0; i < messages.Count; ++i)
                {
                    // Each message gets a leading newline and the first one is then stripped, so
                    // ["a", "b"] becomes "a", newline, "b". An empty list clears the label.
                    builder.Append(System.Environment.NewLine);
                    builder.Append(messages[i]);
                }

                string result = builder.ToString();
                if (result.StartsWith(System.Environment.NewLine))
                {
                    result = result.Remove(0, System.Environment.NewLine.Length);
                }

                label.Text = result;
                dirty = false;
            }
            return base.Update(currentTime);
        }

        public override void SetLocked(bool newState)
        {
            base.SetLocked(newState);
            if (Locked)
            {
                sizer.Hide(false);
            }
            else
            {
                sizer.Show(false);
            }
        }
        #endregion

        #region Statically Exported Functions
        public static void Write(object obj)
        {
            Write(obj.ToString());
        }

        public static void Write(Color color, string format, params object[] arg)
        {
            // The formatted text is placed between a color code and the closing code from
            // FromColor(null).
            Write(
                  (string)ControlCode.FromColor(color) +
                  String.Format(format, arg) +
                  (string)ControlCode.FromColor(null)
                  );
        }

        /// <summary>
        /// A call with a single string and no extra arguments binds to Write(string text) instead,
        /// so any braces in that string are not formatted.
        /// </summary>
        public static void Write(string format, params object[] arg)
        {
            Write(Engine.Colors.DefaultLog, format, arg);
        }

        public static void Write(string text)
        {
            messages.Add(text);

            // One add goes over the limit by at most one, so a single removal keeps the list
            // within maxLines once SetMaxLines has trimmed it.
            if (messages.Count > maxLines)
            {
                messages.RemoveAt(0);
            }

            dirty = true;
        }

        public static void Clear()
        {
            messages.Clear();

            dirty = true;
        }
        #endregion
    }
}
