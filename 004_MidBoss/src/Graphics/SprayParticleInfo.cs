/*
 * Picks a random look for one spray particle: horizontal and vertical flips, a texture and a
 * rotation direction. If cratefishTextureIndex is not negative and the chosen index is at or past
 * it, the player's cratefish count and stats both go up by one.
 */
using System;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
	public class SprayParticleInfo
	{
		public SpriteEffects Effects;
		public int RotationDirection;
		public SourceTexture Source;
		public SprayParticleInfo(Random random, SourceTexture[] textures, int cratefishTextureIndex)
		{
			Effects = (random.NextDouble() > 0.5 ? SpriteEffects.FlipHorizontally : SpriteEffects.None)
					  |
					  (random.NextDouble() > 0.5 ? SpriteEffects.FlipVertically : SpriteEffects.None);

			var ind = random.Next(textures.Length);
			if (cratefishTextureIndex >= 0)
			{
				if (ind >= cratefishTextureIndex)
				{
					Engine.Player.Cratefish++;
					Engine.Player.Stats.IncrementCratefish(1);
				}
			}
			Source = textures[ind];
			RotationDirection = random.NextDouble() > 0.5 ? 1 : -1;
		}
	}
}
