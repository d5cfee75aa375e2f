/*
 * Draws a shader-animated flame over a tile in two methods, each drawing two flame textures
 * stretched to the tile width and upward by the texture's aspect ratio. The two textures scroll at
 * different speeds and opposite directions, and their alpha power pulses a quarter cycle apart.
 * DrawBack draws at half alpha with the vertical scale flipped and offset; DrawFront draws at full
 * alpha. Redness is set once on construction, while every other shader value is set again on each
 * call, so the methods can be called in any order.
 */
using System;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
	public class TargetFlame
	{
		Effect2D flame;
		SourceTexture flame1, flame2;
		SpriteBatch batch;
		int tileWidth, tileHeight;

		public TargetFlame(ContentManager content, int tileWidth, int tileHeight, float redness = 3)
		{
			flame1 = content.LoadTexture("textures/flame1");
			flame2 = content.LoadTexture("textures/flame2");
			flame = content.LoadEffect2D("shaders/flame");
			batch = new SpriteBatch(flame.GraphicsDevice);
			this.tileWidth = tileWidth;
			this.tileHeight = tileHeight;
			flame.Parameters["RedPower"].SetValue(redness);
		}

		public void DrawBack(int x, int y, TimeSpan totalGameTime, bool drawWhite = false, int scale = 1)
		{
			flame.Scale = scale;
			float alpha = 1;
			// Scroll time grows by 1 every 1.5 s; aPhase completes a cycle every 4 s.
			float time = (float)(totalGameTime.TotalSeconds / 1.5);
			float aPhase = (float)(totalGameTime.TotalSeconds * Math.PI / 2.0);
			// Linear filtering, clamped vertically but wrapping horizontally.
			SamplerState samplerState = new SamplerState();
			samplerState.CopyFrom(SamplerState.LinearClamp);
			samplerState.AddressU = TextureAddressMode.Wrap;
			float ratio = (float)flame1.Height / (float)flame1.Width;
			int width = tileWidth;
			// Example: a 32-wide tile with a 64x128 texture gives ratio 2, height 64 and
			// drawHeight 64 + tileHeight.
			int height = Calc.Round((double)(width * ratio));
			int drawHeight = height + tileHeight;
			alpha /= 2;
			flame.Parameters["White"].SetValue(drawWhite ? 1f : 0f);
			flame.Parameters["Time"].SetValue(-time);
			// tileWidth / 2 and tileWidth / tileHeight are integer divisions; 32x16 tiles give
			// XScale 1/16 and a divisor of 2.
			flame.Parameters["XScale"].SetValue(1f / (tileWidth / 2));
			flame.Parameters["YScale"].SetValue(-1f / drawHeight / (tileWidth / tileHeight) * ratio);
			flame.Parameters["YOffset"].SetValue(1f / drawHeight / (tileWidth / tileHeight) * ratio * tileHeight);
			// AlphaPower swings between 4 and 6; the second texture uses cosine, a quarter cycle
			// apart.
			flame.Parameters["AlphaPower"].SetValue(4 + (float)(Math.Sin(aPhase) / 2 + 0.5) * 2);
			// Immediate mode applies the effect's current parameters to each draw, so they must be
			// changed between the two Begin/End pairs.
			batch.Begin(SpriteSortMode.Immediate, null, samplerState, null, null, flame);
			// The rectangle's top is height - 2 above y, and its bottom is tileHeight + 2 below y.
			batch.Draw(flame1, new Rectangle(x, y - height + 2, width, drawHeight), Color.White * alpha);
			batch.End();
			// The second texture scrolls the other way at half speed.
			flame.Parameters["Time"].SetValue(time / 2f);
			flame.Parameters["AlphaPower"].SetValue(4 + (float)(Math.Cos(aPhase) / 2 + 0.5) * 2);
			batch.Begin(SpriteSortMode.Immediate, null, samplerState, null, null, flame);
			batch.Draw(flame2, new Rectangle(x, y - height + 2, width, drawHeight), Color.White * alpha);
			batch.End();
		}
		public void DrawFront(int x, int y, TimeSpan totalGameTime, bool drawWhite = false, int scale = 1)
		{
			flame.Scale = scale;
			float alpha = 1;
			float time = (float)(totalGameTime.TotalSeconds / 1.5);
			float aPhase = (float)(totalGameTime.TotalSeconds * Math.PI / 2.0);
			SamplerState samplerState = new SamplerState();
			samplerState.CopyFrom(SamplerState.LinearClamp);
			samplerState.AddressU = TextureAddressMode.Wrap;
			float ratio = (float)flame1.Height / (float)flame1.Width;
			int width = tileWidth;
			int height = Calc.Round((double)(width * ratio));
			int drawHeight = height + tileHeight;
			flame.Parameters["White"].SetValue(drawWhite ? 1f : 0f);
			// Positive time here, against negative time in DrawBack, scrolls the front pass the
			// opposite way.
			flame.Parameters["Time"].SetValue(time);
			flame.Parameters["XScale"].SetValue(1f / (tileWidth / 2));
			flame.Parameters["YScale"].SetValue(1f / drawHeight / (tileWidth / tileHeight) * ratio);
			// No vertical offset here, unlike the flipped back pass.
			flame.Parameters["YOffset"].SetValue(0f);
			flame.Parameters["AlphaPower"].SetValue(4 + (float)(Math.Sin(aPhase) / 2 + 0.5) * 2);
			batch.Begin(SpriteSortMode.Immediate, null, samplerState, null, null, flame);
			batch.Draw(flame1, new Rectangle(x, y - height + 2, width, drawHeight), Color.White * alpha);
			batch.End();
			flame.Parameters["Time"].SetValue(-time / 2f);
			flame.Parameters["AlphaPower"].SetValue(4 + (float)(Math.Cos(aPhase) / 2 + 0.5) * 2);
			batch.Begin(SpriteSortMode.Immediate, null, samplerState, null, null, flame);
			batch.Draw(flame2, new Rectangle(x, y - height + 2, width, drawHeight), Color.White * alpha);
			batch.End();
		}
	}
}
