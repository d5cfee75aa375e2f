/*
 * Adds Bitmap extension methods that pass saving on to ImageHelper and wrap pixel access in
 * BitmapByteData. Also declares enums holding the numeric codes and bit flags used for GIF data.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Galsavel.Framework.Imaging
{
	public static class BitmapExtensionMethods
	{
		public static void SaveAsJpeg(this Bitmap bitmap, string fileName, int quality = 75)
		{
			ImageHelper.SaveAsJpeg(bitmap, fileName, quality);
		}

		public static void SaveAsPng(this Bitmap bitmap, string fileName)
		{
			ImageHelper.SaveAsPng(bitmap, fileName);
		}

		public static void SaveAsGif(this Bitmap bitmap, string fileName)
		{
			ImageHelper.SaveAsGif(bitmap, fileName);
		}

		/// <summary>
		/// The data comes back already locked, so the caller must dispose it to write back and
		/// release the bitmap.
		/// </summary>
		public static BitmapByteData GetData(this Bitmap bitmap, ImageLockMode lockMode, PixelFormat pixelFormat)
		{
			return new BitmapByteData(bitmap, lockMode, pixelFormat);
		}

		
	}

	public enum GifDisposalMethod
	{
		None = 0,
		DoNotDispose = 1,
		RestoreBackground = 2,
		RestorePrevious = 3,
		DontCare = 65535,
	}
	internal enum GifVersion
	{
		GIF89a = 0,
		GIF87a = 1,
	}

	/// <summary>
	/// The values are single-bit masks to test against a flags byte.
	/// </summary>
	internal enum GifScreenFlags
	{
		GlobalColorTable = 128,
		Sorted = 8,
	}

	internal enum GifImageFlags
	{
		LocalColorTable = 128,
		Interlaced = 64,
		Sorted = 32,
	}

	internal enum GifGraphicsControlFlags
	{
		TransparentColor = 1,
		UserInput = 2,
	}

	internal enum GifExtensionType
	{
		Graphics = 0xF9,
		PlainText = 0x01,
		Application = 0xFF,
		Comment = 0xFE,
	}
}
