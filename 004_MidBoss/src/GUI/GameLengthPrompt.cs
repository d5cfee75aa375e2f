/*
 * Builds a dark window that asks for a game length: a wrapped prompt label sits above Quick,
 * Standard, Extended and Cancel buttons, all made the same width and centred. Choosing a length
 * raises OnChoice with the matching GameStyle and removes the window. Cancel, by click or through
 * Cancel(), raises OnCancel when it has handlers and removes the window as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Xna.GUI;
using Microsoft.Xna.Framework;
using Galsavel.Framework;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna;

namespace MidBoss.GUI
{
    public class GameLengthPrompt : MidBossWindow
    {
        public event ClickEventHandler OnCancel;
        public event Action<GameStyle> OnChoice;

        /// <summary>
        /// The window starts at 1x1, and its real size is computed once all children exist.
        /// </summary>
        public GameLengthPrompt()
            : base(Color.Black, 0, 0, 1, 1, 0.9f)
        {
            this.Font = Engine.GUI.DefaultFont;
            this.FontSize = this.Font.DefaultSize;
            AlwaysOnTop = true;

            Padding padding = new Padding(8);
            SetPadding(padding);

            string text = "Choose your game length:";
            // Measures the prompt wrapped at MaxToolTipWidth, so the label has a width and height
            // before layout.
            var size = this.Font.CalcDimensions(text, this.FontSize, false, false, Engine.GUI.MaxToolTipWidth);

            var label = new Label(text, this.Font, this.FontSize, 0, 0, size.X, size.Y);
            label.WordWrap = true;
            label.EnforceClipping = false;
            this.AddChild(label);

            // Each button is placed below the last child added: 15 pixels under the label, 5
            // between the length buttons and 15 again before Cancel. Its width is the text width
            // plus 20 and its height is one and a half lines.
            var quickButton = new ButtonWidget("Quick", this.Font, 0, this.Children.Last().Bottom + 15,
                this.Font.CalcWidth("Quick", this.Font.DefaultSize) + 20, Calc.Round(this.Font.GetLineSize() * 1.5));
            this.AddChild(quickButton);

            var normalButton = new ButtonWidget("Standard", this.Font, 0, this.Children.Last().Bottom + 5,
                this.Font.CalcWidth("Standard", this.Font.DefaultSize) + 20, Calc.Round(this.Font.GetLineSize() * 1.5));
            this.AddChild(normalButton);

            var fullButton = new ButtonWidget("Extended", this.Font, 0, this.Children.Last().Bottom + 5,
                this.Font.CalcWidth("Extended", this.Font.DefaultSize) + 20, Calc.Round(this.Font.GetLineSize() * 1.5));
            this.AddChild(fullButton);

            var cancelButton = new ButtonWidget("Cancel", this.Font, 0, this.Children.Last().Bottom + 15,
                this.Font.CalcWidth("Cancel", this.Font.DefaultSize) + 20, Calc.Round(this.Font.GetLineSize() * 1.5));
            this.AddChild(cancelButton);
            cancelButton.OnClick += new ClickEventHandler(cancelButton_OnClick);

            // All four buttons take the widest width, and RecalculatePadding runs after each
            // SetWidth so their content follows the new size.
            var possibleWidth = Calc.Max(quickButton.Width, normalButton.Width, fullButton.Width, cancelButton.Width);
            quickButton.SetWidth(possibleWidth);
            quickButton.RecalculatePadding();
            normalButton.SetWidth(possibleWidth);
            normalButton.RecalculatePadding();
            fullButton.SetWidth(possibleWidth);
            fullButton.RecalculatePadding();
            cancelButton.SetWidth(possibleWidth);
            cancelButton.RecalculatePadding();

            quickButton.OnClick += s =>
                {
                    OnChoice(GameStyle.Quick);
                    GuiManager.Remove(this, true);
                };
            normalButton.OnClick += s =>
            {
                OnChoice(GameStyle.Standard);
                GuiManager.Remove(this, true);
            };
            fullButton.OnClick += s =>
            {
                OnChoice(GameStyle.Extended);
                GuiManager.Remove(this, true);
            };

            // Width covers the wider of the buttons and the label, plus horizontal padding and 10
            // more; height reaches the lowest child bottom plus padding.Y.
            this.SetSize(Calc.Max(possibleWidth, label.Width) + padding.X + 10, 
                this.Children.Select(c => c.Bottom + padding.Y).Max());
            // Children are centred only after the window size is final, because ClientWidth
            // depends on it.
            foreach (var c in Children)
            {
                c.SetX((this.ClientWidth - c.Width) / 2);
            }

            // The first centring uses the GUI viewport; Shown centres the window again against the
            // screen size.
            this.SetPosition((Engine.GUI.Viewport.Width - Width) / 2, (Engine.GUI.Viewport.Height - Height) / 2);
        }

        void cancelButton_OnClick(Widget source)
        {
            if(OnCancel != null) OnCancel(this);

            GuiManager.Remove(this, true);
        }

        /// <summary>
        /// Goes through the click handler with a null source, so a cancel from code raises OnCancel
        /// and removes the window the same way a click does.
        /// </summary>
        public void Cancel()
        {
            cancelButton_OnClick(null);
        }

        protected override void Shown(ref bool cancel)
        {
            base.Shown(ref cancel);
            Center();
        }

        public void Center()
        {
            this.SetPosition((Engine.GUI.ScreenWidth - Width) / 2, (Engine.GUI.ScreenHeight - Height) / 2);
        }
    }
}
