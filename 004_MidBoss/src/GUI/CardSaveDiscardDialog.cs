/*
 * Shows a centered message with OK and Cancel buttons, sized around the wrapped text. Either
 * button, or the IPrompt Accept and Cancel methods, raises the matching event with the dialog as
 * argument and then closes it. Type is stored but not read here.
 */
using System;

using Microsoft.Xna.Framework;

using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;

namespace MidBoss.GUI
{
	public class CardSaveDiscardDialog : MidBossWindow, IPrompt
	{
		public event Action<CardSaveDiscardDialog> OnConfirm, OnCancel;

		public readonly DialogType Type;

		public enum DialogType
		{
			Save = 0, Discard
		}

		/// <summary>
		/// The 1x1 size given to the base is replaced after the children are laid out.
		/// </summary>
		public CardSaveDiscardDialog(string text, DialogType type) :
			base(Color.Black, 0, 0, 1, 1, 0.9f)
		{
			Type = type;
			this.Font = Engine.GUI.DefaultFont;
			this.FontSize = Font.DefaultSize;
			this.SetPadding(8);

			var textSize = Font.CalcDimensions(text, FontSize, false, false, Engine.GUI.MaxToolTipWidth);
			Label msgLabel = new Label(text, Font, FontSize, 0, 0, textSize.X, textSize.Y, Padding.Zero, false, false, false, false, false);
			msgLabel.WordWrap = true;
			this.AddChild(msgLabel);

			var okButton = new ButtonWidget("OK", Font, FontSize, 0, msgLabel.Bottom + 12, 80, Font.GetLineSize(FontSize * 1.66f));
			var cancelButton = new ButtonWidget("Cancel", Font, FontSize, 0, okButton.Y, 80, Font.GetLineSize(FontSize * 1.66f));
			this.AddChild(okButton);
			this.AddChild(cancelButton);

			// Width minus ClientWidth is the frame and padding overhead, added back around the
			// wider of the label and the button pair.
			this.SetWidth(Galsavel.Framework.Calc.Max(msgLabel.Width, okButton.Width + cancelButton.Width + 16) + (Width - ClientWidth));
			this.SetHeight(okButton.Bottom + (Height - ClientHeight));
			// Centers the pair: client width 300 gives OK at (300-176)/2 = 62 and Cancel at 158.
			okButton.SetX((ClientWidth - (okButton.Width + cancelButton.Width + 16)) / 2);
			cancelButton.SetX(okButton.Right + 16);
			this.SetPosition((Engine.GUI.Viewport.Width - Width) / 2, (Engine.GUI.Viewport.Height - Height) / 2);

			okButton.OnClick += okButton_OnClick;
			cancelButton.OnClick += cancelButton_OnClick;
		}

		private void cancelButton_OnClick(Widget source)
		{
			if (OnCancel != null)
			{ OnCancel(this); }
			this.Close();
		}

		private void okButton_OnClick(Widget source)
		{
			if (OnConfirm != null)
			{ OnConfirm(this); }
			this.Close();
		}

		#region IPrompt Members
		public void Accept()
		{
			okButton_OnClick(this);
		}

		public void Cancel()
		{
			cancelButton_OnClick(this);
		}
		#endregion

	}
}
