/*
 * Yes/no prompt asking whether to read the changelog, using the engine's update text when it
 * returns one. The constructor measures a wrapped label against the tooltip width limit and places
 * two 80-wide buttons 12 below it. It then sizes the window to fit them and centers it on the
 * viewport. Each button raises its event when subscribed and then closes the window. Accept and
 * Cancel run the same handlers.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MidBoss.GUI;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;

namespace MidBoss.GUI
{
    public class GameUpdateDialog : MidBossWindow, IPrompt
    {

        public event Action OnConfirm;
        public event Action OnCancel;

        public GameUpdateDialog(ContentManagerEx content) : base(Color.Black, 0, 0, 1, 1, 0.9f)
        {
            Font = Engine.GUI.DefaultFont;
            FontSize = Font.DefaultSize;
            SetPadding(8);

            string text = Engine.GetUpdateText() ?? "There are new changes to the game. Do you wish to read the changelog?";
            var labelSize = Font.CalcDimensions(text, FontSize, false, false, Engine.GUI.MaxToolTipWidth);
            
            var label = new Label(
                text,
                Font,
                FontSize,
                0, 0, labelSize.X, labelSize.Y, 
                Padding.Zero);
            label.WordWrap = true;
            label.TextAlign = TextAlign.Center;
            label.EnforceClipping = false;
            AddChild(label);

            var okButton = new Galsavel.Framework.Xna.GUI.Widgets.ButtonWidget("Yes", Font, FontSize, 0, label.Bottom + 12, 80, Font.GetLineSize(FontSize * 1.66f, false, false));
            var cancelButton = new Galsavel.Framework.Xna.GUI.Widgets.ButtonWidget("No", Font, FontSize, 0, okButton.Y, 80, Font.GetLineSize(FontSize * 1.66f, false, false));

            AddChild(okButton);
            AddChild(cancelButton);

            // Height minus ClientHeight is the frame and padding overhead, so the window ends just
            // under the buttons.
            SetHeight(okButton.Bottom + (Height - ClientHeight));
            // Width covers whichever is wider: the label, or both buttons plus their 16 gap. Two
            // 80-wide buttons need 176.
            SetWidth(Calc.Max(label.Width, (okButton.Width + cancelButton.Width + 16)) + (Width - ClientWidth));
            // Button positions rely on the final ClientWidth, so they are set only after SetWidth.
            okButton.SetX((this.ClientWidth - (okButton.Width + cancelButton.Width + 16)) / 2);
            cancelButton.SetX(okButton.Right + 16);
            label.SetX((ClientWidth - label.Width) / 2);

            // Centered once, using the size the window has at construction.
            this.SetPosition(
                (Engine.GUI.Viewport.Width - Width) / 2,
                (Engine.GUI.Viewport.Height - Height) / 2);

            okButton.OnClick += okButton_OnClick;
            cancelButton.OnClick += cancelButton_OnClick;

        }
        
        private void cancelButton_OnClick(Widget source)
        {
            if (OnCancel != null)
                OnCancel();

            Close();
        }
        
        private void okButton_OnClick(Widget source)
        {
            if (OnConfirm != null)
                OnConfirm();

            Close();
        }

        public void Accept()
        {
            // Passes the window itself as the source widget; the handler does not read it.
            okButton_OnClick(this);
        }

        public void Cancel()
        {
            cancelButton_OnClick(this);
        }
    }
}
