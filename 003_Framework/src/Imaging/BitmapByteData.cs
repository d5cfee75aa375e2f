/*
 * Copies a bitmap's locked pixels into a managed byte array, lets callers walk that array pixel by
 * pixel with a cursor, and copies it back when unlocked. Lock, or the three-argument constructor,
 * must run first, because every BitmapData-backed member and the cursor math read the locked data.
 * Seek places the cursor, and ReadPixel and WritePixel each act at the cursor and then advance it
 * through NextPixel. Unlock, also reached through Dispose, writes the array back when the lock
 * mode allows it and then releases the lock.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Galsavel.Framework.Imaging
{
	public class BitmapByteData : IDisposable
	{
		/// <summary>
		/// Source image; its Width and Height bound the cursor, not the BitmapData values.
		/// </summary>
		private Bitmap bitmap;
		private BitmapData data;
		private byte[] bytes;
		private int bitsPerPixel;
		private int bytesPerPixel;
		private bool locked;
		private ImageLockMode lockMode;

		/// <summary>
		/// Offset into bytes of the cursor pixel, kept in step with pixelLocation.
		/// </summary>
		private int byteLocation;
		private Point pixelLocation;

		public int BitsPerPixel {
			get { return bitsPerPixel; }
		}

		public ImageLockMode LockMode {
			get { return lockMode; }
		}

		public bool Locked {
			get { return locked; }
		}

		public byte[] Bytes {
			get { return bytes; }
		}

		public int ByteLocation {
			get { return byteLocation; }
		}

		// GETTERS & SETTERS TO BITMAPDATA


		public int Height {
			// data is null until Lock runs, so these pass-through members throw before locking.
			get { return data.Height; }
			set { data.Height = value; }
		}

		public int Width {
			get { return data.Width; }
			set { data.Width = value; }
		}

		public System.Drawing.Imaging.PixelFormat PixelFormat {
			get { return data.PixelFormat; }
			set { data.PixelFormat = value; }
		}

		public int Reserved {
			get { return data.Reserved; }
			set { data.Reserved = value; }
		}

		public IntPtr Scan0 {
			get { return data.Scan0; }
			set { data.Scan0 = value; }
		}

		public int Stride {
			get { return data.Stride; }
			set { data.Stride = value; }
		}

		// CONSTRUCTORS

		public BitmapByteData(Bitmap bitmap)
		{
			this.bitmap = bitmap;
		}

		public BitmapByteData(Bitmap bitmap, ImageLockMode flags, PixelFormat format) : this(bitmap)
		{
			Lock(flags, format);
		}

		// Lock / Unlock

		/// <summary>
		/// Locks the bitmap
		/// </summary>
		public virtual void Lock(ImageLockMode flags, PixelFormat format)
		{
			this.lockMode = flags;
			this.data = bitmap.LockBits(
				new Rectangle(Point.Empty, bitmap.Size),
				this.lockMode, format);

			locked = true;
			bitsPerPixel = Image.GetPixelFormatSize(data.PixelFormat);
			bytesPerPixel = ImageHelper.BytesPerPixel(data.PixelFormat);

			// The array holds whole rows including padding, so a stride of 40 and a height of 5
			// give 200 bytes.
			bytes = new byte[data.Height * data.Stride];

			// With WriteOnly the pixels are not copied in, so the array starts zeroed.
			if (this.lockMode == ImageLockMode.ReadOnly || this.lockMode == ImageLockMode.ReadWrite)
				GetData();
		}

		protected virtual void GetData()
		{
			Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Unlock the bitmap
		/// </summary>
		public virtual void Unlock()
		{
			if (!locked) return;

			// With ReadOnly nothing is copied back, so edits to Bytes are discarded.
			if (lockMode == ImageLockMode.WriteOnly || lockMode == ImageLockMode.ReadWrite)
				SetData();

			bitmap.UnlockBits(data);
			locked = false;
		}

		protected virtual void SetData()
		{
			Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
		}

		/// <summary>
		/// Only the upper bounds are checked; for example, (3,2) with stride 40 and 4 bytes per
		/// pixel gives 2*40+3*4 = 92.
		/// </summary>
		public bool Seek(Point pos)
		{
			if (pos.X >= bitmap.Width ||
				pos.Y >= bitmap.Height)
				return false;

			pixelLocation.X = pos.X;
			pixelLocation.Y = pos.Y;
			byteLocation = pos.Y * (Stride) + pos.X * bytesPerPixel;

			return true;
		}

		public void NextPixel()
		{
			pixelLocation.X += 1;
			byteLocation += bytesPerPixel;

			// At the row end the offset restarts from Y*Stride, which skips any padding bytes at
			// the end of the row.
			if (pixelLocation.X >= bitmap.Width)
			{
				pixelLocation.X = 0;
				pixelLocation.Y += 1;
				byteLocation = pixelLocation.Y * (Stride);
			}
		}

		public Color? ReadPixel()
		{
			// A null result means the cursor has passed the last row.
			if (pixelLocation.Y >= bitmap.Height)
				return null;

			Color color;

			switch (data.PixelFormat)
			{
				case PixelFormat.Format32bppArgb:
					color = ReadPixel32bppArgb();
					break;
				default:
					throw new NotImplementedException("Only supported for PixelFormat.Format32bppArgb");
			}

			NextPixel();

			return color;
		}

		private Color ReadPixel32bppArgb()
		{
			Color color;

			// On little-endian machines the ARGB value sits in memory as B,G,R,A, so the alpha
			// value is at offset +3.
			if (BitConverter.IsLittleEndian)
				color = Color.FromArgb(bytes[byteLocation + 3], bytes[byteLocation + 2], bytes[byteLocation + 1], bytes[byteLocation]);
			else
				color = Color.FromArgb(bytes[byteLocation], bytes[byteLocation + 1], bytes[byteLocation + 2], bytes[byteLocation + 3]);

			return color;
		}


		/// <returns>True if write one pixel beyond seek before write</returns>
		public bool WritePixel(Color c)
		{
			// True is returned both when the cursor was already past the end and when this write
			// moved it past the last pixel.
			if (pixelLocation.Y >= bitmap.Height)
				return true;

			switch (data.PixelFormat)
			{
				case PixelFormat.Format32bppArgb:
					WritePixel32bppArgb(c);
					break;
				default:
					throw new NotImplementedException("Only supported for PixelFormat.Format32bppArgb");
			}

			NextPixel();

			if (pixelLocation.Y >= bitmap.Height)
				return true;

			return false;
		}

		private void WritePixel32bppArgb(Color c)
		{
			// Format32bppArgb -> ARGB
			if (BitConverter.IsLittleEndian)
			{
				// LittleEndian -> BGRA
				bytes[byteLocation] = c.B;
				bytes[byteLocation + 1] = c.G;
				bytes[byteLocation + 2] = c.R;
				bytes[byteLocation + 3] = c.A;
			}
			else
			{
				bytes[byteLocation] = c.A;
				bytes[byteLocation + 1] = c.R;
				bytes[byteLocation + 2] = c.G;
				bytes[byteLocation + 3] = c.B;
			}
		}

		/// <summary>
		/// Unlock returns early when not locked, so disposing twice does nothing more.
		/// </summary>
		public virtual void Dispose()
		{
			Unlock();
		}

		public Point GetPixelLocation()
		{
			return pixelLocation;
		}
	}
}
