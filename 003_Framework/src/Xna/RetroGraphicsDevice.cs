/*
 * Lists the retro display modes, numbered from 0 in declaration order, so Custom is 11 only while
 * no member is inserted above it.
 */
using Galsavel.Framework.Collections;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;

namespace Galsavel.Framework.Xna
{
    public enum RetroMode
    {
        CGAM4Palette1HighIntensity,
        CGAM4Palette1LowIntensity,
        CGAM4Palette2HighIntensity,
        CGAM4Palette2LowIntensity,
        CGAM5HighIntensity,
        CGAM5LowIntensity,
        EGA,
        C64,
        Vic20,
        Apple2,
        GB,
        Custom
    }
}
