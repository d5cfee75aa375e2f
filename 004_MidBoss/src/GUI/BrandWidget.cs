/*
 * An image widget whose click runs the base click handling, then passes its stored string to
 * Process.Start.
 */
using System.Diagnostics;

using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI.Widgets;

namespace MidBoss.GUI
{
	public class BrandWidget : ImageWidget
	{
		private string uri;
		public BrandWidget(SourceTexture texture, int x, int y, string uri) :
			base(texture, x, y)
		{ this.uri = uri; }

		public override void Click()
		{
			base.Click();

			Process.Start(uri);
		}
	}
}
