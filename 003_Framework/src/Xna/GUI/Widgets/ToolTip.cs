/*
 * Draws a ToolTip as a frame holding a title label stacked above a text label. Each label is sized
 * to its measured text, and the frame adds the tooltip's padding. It is placed below the mouse
 * cursor and moved left or above the cursor when it would leave the viewport. The labels are
 * rebuilt every time the widget is shown, and on Update while it is visible and the ToolTip is
 * dirty. The dirty flag is then cleared on the shared ToolTip object. The position is recomputed
 * on every Update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    public class ToolTipWidget : FrameWidget
    {
        private ToolTip toolTip;
        public ToolTipWidget(ToolTip toolTip, int x, int y) : base(toolTip.Color, x, y, 0, 0, toolTip.Opacity)
        {
            this.toolTip = toolTip;
            ClickThrough = true;
            EnforceClipping = false;
            canFocus = false;
        }

        /// <summary>
        /// Clearing Children first makes each call a full rebuild rather than adding labels. A null
        /// or empty title or text gets no label. Each part is measured with MaxWidth as the wrap
        /// limit. The width is the wider of the two parts and the height is their sum. Padding.X
        /// and Padding.Y are then added once each. Example: title 80x16, text 120x32, padding X 16
        /// and Y 16 give 136x64.
        /// </summary>
        public virtual void SetToolTipProperties()
        {
            Children.Clear();
            Color = toolTip.Color;
            Font = toolTip.Font;
            FontSize = toolTip.FontSize;
            int width = 0;
            int height = 0;
            Point size;
            Label titleLabel = null;
            Label textLabel = null;
            if (!string.IsNullOrEmpty(toolTip.Title))
            {
                size = Font.CalcDimensions(toolTip.Title, FontSize, toolTip.TitleBold, toolTip.TitleItalic, toolTip.MaxWidth);
                if (titleLabel == null)
                {
                    titleLabel = new Label(toolTip.Title, Font, FontSize, 0, 0, size.X, size.Y, Padding.Zero, false,
                                           toolTip.TitleBold, toolTip.TitleItalic, false, false);
                    titleLabel.StripControlCodes = false;
                    titleLabel.EnforceClipping = false;
                    titleLabel.WordWrap = true;
                    titleLabel.ClickThrough = true;
                    AddChild(titleLabel);
                }
                else
                {
                    titleLabel.SetSize(size.X, size.Y);
                    titleLabel.Text = toolTip.Title;
                    titleLabel.Bold = toolTip.TitleBold;
                    titleLabel.Italic = toolTip.TitleItalic;
                }
                width = titleLabel.TextSize.X;
                height = titleLabel.TextSize.Y;
            }
            if (!string.IsNullOrEmpty(toolTip.Text))
            {
                size = Font.CalcDimensions(toolTip.Text, FontSize, toolTip.TextBold, toolTip.TextItalic, toolTip.MaxWidth);
                if (textLabel == null)
                {
                    // Places the text directly under the title label when there is one, otherwise
                    // at the top.
                    textLabel = new Label(toolTip.Text, Font, FontSize, 0, titleLabel == null ? 0 : titleLabel.Bottom, size.X, size.Y, Padding.Zero, false,
                                          toolTip.TextBold, toolTip.TextItalic, false, false);
                    textLabel.StripControlCodes = false;
                    textLabel.EnforceClipping = false;
                    textLabel.WordWrap = true;
                    textLabel.ClickThrough = true;
                    AddChild(textLabel);
                }
                else
                {
                    textLabel.SetSize(size.X, size.Y);
                    textLabel.Text = toolTip.Text;
                    textLabel.Bold = toolTip.TextBold;
                    textLabel.Italic = toolTip.TextItalic;
                }

                width = Math.Max(width, textLabel.TextSize.X);
                height += textLabel.TextSize.Y;
            }
            BackgroundOpacity = toolTip.Opacity;
            width += toolTip.Padding.X;
            height += toolTip.Padding.Y;
            SetSize(width, height);
            SetPadding(toolTip.Padding);
            UpdateToolTipPosition();
        }

        protected virtual void UpdateToolTipPosition()
        {
            // GuiManager is read only when visible, so a hidden widget doesn't touch it.
            if (!Visible) return;
            var mouseState = GuiManager.Mouse;
            var cursorSize = GuiManager.CursorSize;
            var viewport = GuiManager.Viewport;
            // The box starts below the cursor by the cursor's height. If its right edge reaches
            // the viewport width, it is shifted left so that edge lines up with the viewport's. If
            // its bottom reaches the viewport height, it is placed above the cursor instead.
            // Example: viewport 800x600, mouse (780, 590), cursor height 32, size 136x64 gives X
            // 664, Y 526.
            var window = new Rectangle(mouseState.X, mouseState.Y + cursorSize.Y, Width, Height);
            if (viewport.Width <= window.Right) window.X = viewport.Width - window.Width;
            if (viewport.Height <= window.Bottom) window.Y = mouseState.Y - window.Height;
            SetPosition(window.X, window.Y);
        }

        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            // The rebuild runs only while visible, and the flag is cleared afterwards, so a
            // ToolTip that changes while its widget is hidden stays dirty.
            if (Visible && toolTip.IsDirty)
            {
                SetToolTipProperties();
                toolTip.IsDirty = false;
            }
            UpdateToolTipPosition();
            return base.Update(currentTime);
        }

        protected override void Shown(ref bool cancel)
        {
            base.Shown(ref cancel);
            // Rebuilds on every show, whether or not the ToolTip is dirty.
            if (!cancel)
                SetToolTipProperties();
        }

        public ToolTip GetToolTip() { return toolTip; }
    }
}
