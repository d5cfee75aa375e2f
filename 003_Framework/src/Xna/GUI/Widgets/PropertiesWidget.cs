/*
 * A dark framed panel that lists groups of key/value pairs, each under a bold heading, with a
 * Close button that unloads the panel. Each group is stacked below the last child, and the Close
 * button is then moved under it. The panel grows to fit its content but never beyond the height
 * given at construction, which serves as a cap. Scrolling moves the view in whole text lines and
 * is clamped so the Close button is the lowest visible point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Reflection;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    public class PropertiesWidget : FrameWidget
    {
        private ButtonWidget closeButton;
        private int maxHeight;
 
        public PropertiesWidget(Font font, float fontSize, int width, int height, IEnumerable<PropertyValues> properties, string name = null)
            : base(name, Color.Black, 0, 0, width, height, 0.66f)
        {
            Font = font;
            this.fontSize = fontSize;
            // The constructor height is kept as the upper limit for later growth in AddProperties.
            maxHeight = height;
 
            SetPadding(10);
 
            //close button
            closeButton = new ButtonWidget("Close", Font, fontSize, 0, 0, new Padding(Calc.Round(fontSize * 2), Calc.Round(fontSize)), true);
            // The button starts at x 0, so its Right equals its width and this places it flush
            // with the right client edge.
            closeButton.SetPosition(
                ClientWidth - closeButton.Right,
                0
            );
            closeButton.OnClick += new ClickEventHandler(closeButton_OnClick);
            AddChild(closeButton);
 
            foreach (PropertyValues p in properties)
            {
                AddProperties(p);
            }
        }

        private void closeButton_OnClick(Widget source)
        {
            Unload();
        }
 
        public void AddProperties(PropertyValues props)
        {
            int lineSize = Font.GetLineSize(fontSize);
            int lineY = 0;

            // If this isn't the first properties set, add a small amount of space before the name
            if(this.Children.Count > 1)
            {
                lineY = this.Children[this.Children.Count - 1].Bottom + lineSize/2;
            }
            
            //Now add labels for properties
            this.Children.Add(new Label(props.FullName, Font, fontSize, 0, lineY, true));
            // Each row starts at the bottom of the previous child, so rows stack without overlap.
            lineY = Children[Children.Count - 1].Bottom;

            foreach (KeyValuePair<string, string> kvp in props)
            {
                this.Children.Add(new KeyValueWidget<string>(Font, kvp.Key, ClientWidth, kvp.Value,
                    0, lineY, new Padding(0), fontSize, HorizontalAlign.Left, false, true, false, false, 0.25f));
                lineY = Children[Children.Count - 1].Bottom;
            }
            closeButton.SetY(Children[Children.Count - 1].Bottom);
            // Content height plus the frame's non-client height (window height minus client
            // height). Close bottom 300 with a 20-pixel frame gives 320, used if below maxHeight.
            if(closeButton.Bottom + this.WindowArea.Height - this.ClientHeight < maxHeight)
            {
                SetHeight(closeButton.Bottom + this.WindowArea.Height - this.ClientHeight);
            }
            else
            {
                SetHeight(maxHeight);
            }
        }

        
 
        //New scroll for properties
        public override void Scroll(ref double? units)
        {
            Point v = View;
            // One unit scrolls one line at the font's default size; positive units move the view
            // up.
            v.Y -= Calc.Round(units.Value * Font.GetLineSize(Font.DefaultSize));
            if (v.Y < 0)
            {
                v.Y = 0;
            }
            // Clamped to the distance by which content overflows the client area, or 0 when it
            // fits.
            if (v.Y > Math.Max(closeButton.Bottom - ClientHeight, 0))
            {
                v.Y = Math.Max(closeButton.Bottom - ClientHeight, 0);
            }
 
            SetView(v);
        }
    }
}
