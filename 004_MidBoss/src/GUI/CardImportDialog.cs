/*
 * Shows a card image above a prompt and OK/Cancel buttons, then sizes the window around them and
 * centres it on the viewport. OK, or Accept, unlocks the card-import achievement, raises OnConfirm
 * and closes the dialog. Cancel, by button or method, raises OnCancel and closes. Handlers can
 * read the texture back through Card.
 */
using System;
using System.Linq;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework;

using Microsoft.Xna.Framework;
using MidBoss.Steam;

namespace MidBoss.GUI
{
	public class CardImportDialog : MidBossWindow, IPrompt
	{
		SourceTexture card;
		
		public event Action<CardImportDialog> OnConfirm;
		public event Action<CardImportDialog> OnCancel;
		
		public CardImportDialog (SourceTexture card, bool returnToTitle = true) : base (Color.Black, 0, 0, 1, 1, 0.8f)
		{
			Font = Engine.GUI.DefaultFont;
			FontSize = Font.DefaultSize;
			SetPadding (8);
			
			this.card = card;
			ImageWidget image = new ImageWidget (card, 0, 0);
			AddChild (image);
			
			string message = "Save card to gallery and inspect?";
			if (returnToTitle)
			{
				message += " This will return you to the title screen.";
			}

			// Wrapping is measured against the card's width, so the text block is never wider than
			// the unscaled image.
			Point size = Font.CalcDimensions (message, FontSize, false, false, card.Width);
			Label label = new Label (message, Font, FontSize, 0, image.Bottom + 6, size.X, size.Y, Padding.Zero, false, false, false);
			label.WordWrap = true;
			label.TextAlign = TextAlign.Center;
			label.EnforceClipping = false;
			AddChild (label);
			
			ButtonWidget ok = new ButtonWidget ("OK", Font, FontSize, 0, label.Bottom + 12, 80, this.Font.GetLineSize (FontSize * 1.66f, false, false), true), cancel = new ButtonWidget ("Cancel", Font, FontSize, 0, ok.Y, 80, this.Font.GetLineSize (FontSize * 1.66f, false, false), true);

			AddChild (ok);
			AddChild (cancel);
			
			// Set height now
			SetHeight (ok.Bottom + (Height - ClientHeight));
			
			// Resize card if necessary
			if (Height > Engine.GUI.ScreenHeight - 30 - Engine.GuiMargin * 2)
			{
				// The cap is the screen height minus 30 and two GUI margins. Controls are then
				// stacked again from the bottom up, and the image takes whatever height is left.
				// Its width is scaled to keep the card's aspect ratio: a 200x300 card squeezed to
				// height 150 gets width 200/300*150 = 100.
				int newHeight = Engine.GUI.ScreenHeight - 30 - Engine.GuiMargin * 2;
				SetHeight (newHeight);
				
				ok.SetY (ClientHeight - ok.Height);
				cancel.SetY (ok.Y);
				label.SetY (ok.Y - 12 - label.Height);
				
				image.SetHeight (label.Y - 6);
				image.SetWidth (((double) (card.Width / (float) card.Height * image.Height)).Round ());
			}
			
			// The width is the widest of the image, the label, or both buttons with their 16px
			// gap, plus the frame and padding. Each row is then centred in the client area.
			SetWidth (Calc.Max (image.Width, label.Width, ok.Width + cancel.Width + 16) + (Width - ClientWidth));
			ok.SetX ((ClientWidth - (ok.Width + cancel.Width + 16)) / 2);
			cancel.SetX (ok.Right + 16);
			label.SetX ((ClientWidth - label.Width) / 2);
			image.SetX ((ClientWidth - image.Width) / 2);
			
			SetPosition ((Engine.GUI.Viewport.Width - Width) / 2, (Engine.GUI.Viewport.Height - Height) / 2);
			
			// handlers
			ok.OnClick += okButton_OnClick;
			cancel.OnClick += cancelButton_OnClick;
		}
		
		void cancelButton_OnClick (Widget source)
		{
			if (OnCancel != null)
			{
				OnCancel (this);
			}

			Close ();
		}
		
		void okButton_OnClick (Widget source)
		{
			Engine.Steam.Stats.Unlock (MidBossSteam.Achievements [AchievementType.ACH_IMPORT_CARD]);

			if (OnConfirm != null)
			{
				OnConfirm (this);
			}

			Close ();
		}
		
		/// <summary>
		/// Accept and Cancel let IPrompt callers run the same path as the buttons, passing the
		/// dialog itself as the source.
		/// </summary>
		public void Accept ()
		{
			okButton_OnClick (this);
		}
		
		public void Cancel ()
		{
			cancelButton_OnClick (this);
		}
		
		public SourceTexture Card
		{
			get
			{
				return card;
			}
		}
	}
}
