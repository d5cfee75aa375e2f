/*
 * Asks whether to enter the void portal: the constructor lays out a label and two buttons, then
 * sizes the window around them. Clicks or Accept/Cancel raise OnAccept or OnCancel with this
 * prompt as source.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework;

namespace MidBoss.GUI
{
    public class FinishGamePrompt : MidBossWindow, IPrompt, IPortalPrompt
    {
        ButtonWidget btnYes, btnNo;

        public event ClickEventHandler OnAccept;
        public event ClickEventHandler OnCancel;

        public FinishGamePrompt()
            : base(Color.Black, 0, 0, 1, 1, 0.66f)
        {
            Font = Engine.GUI.DefaultFont;
            FontSize = Font.DefaultSize;

            Padding pad = new Padding(8);
            SetPadding(pad);

            Label label = new Label("Enter the void portal?", Font, 0, 0);
            AddChild(label);

            btnYes = new ButtonWidget("Yes", Font, FontSize, 0, label.Bottom + pad.Y / 2, 50, Font.GetLineSize(FontSize * 1.66f));
            btnYes.OnClick += new ClickEventHandler(btnYes_OnClick);
            AddChild(btnYes);

            btnNo = new ButtonWidget("No", Font, FontSize, 0, btnYes.Y, btnYes.Width, btnYes.Height);
            btnNo.OnClick += new ClickEventHandler(btnNo_OnClick);
            AddChild(btnNo);

            // Content width is the wider of the label and the button row, which is both buttons
            // plus a pad.X/2 gap.
            int width = Calc.Max(
                label.Width,
                btnYes.Width + pad.X / 2 + btnNo.Width
            );
            SetHeight(btnYes.Bottom + pad.Y);
            SetWidth(width + pad.X);

            label.SetX((width - label.Width) / 2);
            // Buttons sit either side of the centre, pad.X/4 each; e.g. width 120 and pad.X 8 put
            // Yes at 8..58 and No at 62..112.
            btnYes.SetX(width / 2 - pad.X / 4 - btnYes.Width);
            btnNo.SetX(width / 2 + pad.X / 4);
        }

        void btnYes_OnClick(Widget source)
        {
            // An event with no subscribers is null, so raising it without this check would throw.
            if (OnAccept != null)
            {
                OnAccept(this);
            }
        }

        void btnNo_OnClick(Widget source)
        {
            if (OnCancel != null)
            {
                OnCancel(this);
            }
        }

        public void Accept()
        {
            // The handlers never read source, so null is passed.
            btnYes_OnClick(null);
        }

        public void Cancel()
        {
            btnNo_OnClick(null);
        }
    }
}
