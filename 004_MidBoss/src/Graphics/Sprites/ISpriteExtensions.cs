/*
 * Sets the mouth position only on sprites that implement IHumanoidSprite. For any other sprite it
 * logs a warning and changes nothing.
 */
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Microsoft.Xna.Framework;

namespace MidBoss.Graphics.Sprites
{
	public static class ISpriteExtensions
	{
		public static void SetMouthPosition(this ISprite sprite, Point? pos)
		{
			var humanSprite = sprite as IHumanoidSprite;

			if (humanSprite != null)
			{
				humanSprite.MouthPosition = pos;
				return;
			}

			Log.WriteLine(LogType.Warning, "Tried to set mouth position on non IHumanoidSprite " + sprite + ".");
		}
	}
}
