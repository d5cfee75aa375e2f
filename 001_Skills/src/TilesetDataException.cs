/*
 * Signals tileset data that cannot be read or holds no tileset; the two-argument form keeps the
 * underlying XML or IO error as its inner exception.
 */
using System;

namespace MidBossClassic
{
    public class TilesetDataException : Exception
    {
        public TilesetDataException()
        {
            
        }

        public TilesetDataException(string message) : base(message)
        {
        }

        public TilesetDataException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
