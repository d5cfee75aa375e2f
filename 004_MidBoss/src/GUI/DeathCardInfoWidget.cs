/*
 * An info icon drawn full white under the mouse and at 60% otherwise; clicking it shows the
 * death-card tutorial message with its tutorial flag cleared.
 */
using System.IO;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.GUI
{
	public class DeathCardInfoWidget : ImageWidget
	{
		public DeathCardInfoWidget(ContentManager content, int x, int y) : base(content.LoadTexture(Path.Combine("widgets", "info")), x, y) { }

		protected override void Render(SpriteBatch batch, int x, int y)
		{
			// Set again on every frame, so any Color assigned elsewhere is replaced before
			// drawing.
			Color = (isMouseOver ? Color.White : Color.White * 0.6f);
			base.Render(batch, x, y);
		}

		public override void Click()
		{
			base.Click();

			var message = Tutorial.GetMessage<GUI.TutorialMessages.DeathCardMessage>();

			message.IsTutorial = false;
			Tutorial.ShowMessage(message);
		}
	}
}
