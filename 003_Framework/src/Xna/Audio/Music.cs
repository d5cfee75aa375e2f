/*
 * Declares a void callback type that takes one Music argument.
 */
using Microsoft.Xna.Framework.Audio;

namespace Galsavel.Framework.Xna.Audio
{
	public delegate void MusicLoadedDelegate(Music music);
}
