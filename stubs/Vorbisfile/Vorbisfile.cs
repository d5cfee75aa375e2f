// Binding to libvorbisfile (Debian's libvorbisfile3, libvorbisfile.so.3), in place of FNA's Vorbisfile class:
// the calls VorbisStream (004_MidBoss/src/Source/Audio/VorbisStream.cs) makes to stream the game's music.
// C 'long' is 8 bytes on 64-bit Linux (x86_64 and arm64 alike), so it is marshalled as IntPtr.
using System;
using System.Runtime.InteropServices;

public static class Vorbisfile
{
	private const string nativeLibName = "libvorbisfile.so.3";

	/// <summary>
	/// Bytes set aside for an OggVorbis_File, which the caller of ov_fopen allocates
	/// (944 bytes on 64-bit Linux; rounded up so no build of the library can overrun it).
	/// </summary>
	private const int OggVorbisFileSize = 2048;

	[StructLayout(LayoutKind.Sequential)]
	public struct vorbis_info
	{
		public int version;
		public int channels;
		public IntPtr rate;
		public IntPtr bitrate_upper;
		public IntPtr bitrate_nominal;
		public IntPtr bitrate_lower;
		public IntPtr bitrate_window;
		public IntPtr codec_setup;
	}

	[DllImport(nativeLibName, EntryPoint = "ov_fopen", CallingConvention = CallingConvention.Cdecl)]
	private static extern int INTERNAL_ov_fopen([MarshalAs(UnmanagedType.LPUTF8Str)] string path, IntPtr vf);

	[DllImport(nativeLibName, EntryPoint = "ov_info", CallingConvention = CallingConvention.Cdecl)]
	private static extern IntPtr INTERNAL_ov_info(IntPtr vf, int link);

	[DllImport(nativeLibName, EntryPoint = "ov_clear", CallingConvention = CallingConvention.Cdecl)]
	private static extern int INTERNAL_ov_clear(IntPtr vf);

	[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr ov_read(IntPtr vf, IntPtr buffer, int length, int bigendianp, int word, int sgned, out int current_section);

	[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
	public static extern int ov_time_seek(IntPtr vf, double s);

	/// <summary>
	/// Opens an Ogg Vorbis file. vf receives the decoder state, to be released with ov_clear; it is
	/// IntPtr.Zero when the file could not be opened, and the return value is libvorbisfile's error code.
	/// </summary>
	public static int ov_fopen(string path, out IntPtr vf)
	{
		vf = Marshal.AllocHGlobal(OggVorbisFileSize);
		int result = INTERNAL_ov_fopen(path, vf);
		if (result != 0)
		{
			Marshal.FreeHGlobal(vf);
			vf = IntPtr.Zero;
		}
		return result;
	}

	public static vorbis_info ov_info(IntPtr vf, int link)
	{
		IntPtr info = vf == IntPtr.Zero ? IntPtr.Zero : INTERNAL_ov_info(vf, link);
		if (info == IntPtr.Zero)
		{
			throw new InvalidOperationException("ov_info: no stream information (file not open or bad link)");
		}
		return Marshal.PtrToStructure<vorbis_info>(info);
	}

	public static int ov_clear(ref IntPtr vf)
	{
		int result = INTERNAL_ov_clear(vf);
		Marshal.FreeHGlobal(vf);
		vf = IntPtr.Zero;
		return result;
	}
}
