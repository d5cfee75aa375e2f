/*
 * Lets the PNG encoder read and write a game texture through its bitmap interface. Lock copies
 * every pixel into an array and puts a cursor at the start. Seek, ReadPixel and WritePixel then
 * move that cursor row by row through the copy, converting between the texture's RGBA colours and
 * the encoder's ARGB colours. Unlock copies the array back into the texture's source region only
 * if write access was asked for. Seek, ReadPixel and WritePixel throw unless Lock has been called
 * first.
 */
using System;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using PngColor = PNGBinEncoder.Color;
using PngPoint = PNGBinEncoder.Point;

namespace MidBoss.Graphics.DeathCard
{
	public class EncoderBitmapData : PNGBinEncoder.BitmapByteData, IDisposable
	{
		private SourceTexture texture;
		private bool isLocked, isWrite;
		private Color[] pixels;
		private int index;

		public EncoderBitmapData(SourceTexture texture)
		{
			if (texture == null)
				throw new ArgumentNullException("texture", "Texture can not be a null value.");

			this.texture = texture;
		}

		public void Lock(bool read, bool write)
		{
			this.isLocked = true;
			this.isWrite = write;

			this.pixels = new Color[this.texture.Width * this.texture.Height];
			this.texture.GetData<Color>(null, this.pixels, 0, this.pixels.Length);
			this.index = 0;
		}

		public bool Seek(PngPoint position)
		{
			if (!this.isLocked)
				throw new Exception("Cannot seek EncoderBitmapData, texture was not locked.");

			// The cursor is row-major: in a texture 64 pixels wide, position (3, 2) maps to index
			// 2 * 64 + 3 = 131.
			this.index = (position.Y * this.Width) + position.X;

			if (position.X < 0 || position.Y < 0 || position.X >= this.Width || position.Y >= this.Height)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Returns null once the cursor has passed the last pixel, which marks the end of the data.
		/// </summary>
		public PngColor? ReadPixel()
		{
			if (!this.isLocked)
				throw new Exception("Cannot read pixel from EncoderBitmapData, texture was not locked.");
			else if (this.index >= this.pixels.Length)
				return null;

			var xna = this.pixels[this.index];
			this.NextPixel();
			return PngColor.FromArgb(xna.A, xna.R, xna.G, xna.B);
		}

		public void WritePixel(PngColor color)
		{
			if (!this.isLocked)
				throw new Exception("Cannot write pixel to EncoderBitmapData, texture was not locked.");
			else if (!this.isWrite)
				throw new Exception("Cannot write pixel to EncoderBitmapData, texture was not locked with write access.");
			else if (this.index >= this.pixels.Length)
				return;
			
			this.pixels[this.index] = new Color(color.R, color.G, color.B, color.A);
			this.NextPixel();
		}

		private void NextPixel()
		{
            this.index++;
		}

		public int Width
		{
			get { return this.texture.Width; }
		}

		public int Height
		{
			get { return this.texture.Height; }
		}

		public void Unlock()
		{
			this.index = 0;

			if (!this.isLocked)
				return;
			
			// Only data locked for writing is copied back, so a read-only lock leaves the texture
			// unchanged.
			if (this.isWrite)
				this.texture.Texture.SetData<Color>(0, this.texture.Source, this.pixels, 0, this.pixels.Length);

			this.isLocked = false;
			this.isWrite = false;
		}

		public void Dispose()
		{
			this.Unlock();
		}
	}
}
