/*
 * Lists four compass directions, North, South, East and West, valued 0 to 3.
 */
using System;
using Galsavel.Framework.Integration;

namespace Galsavel.Framework.Random
{
    public enum CellConnection
    {
        North,
        South,
        East,
        West
    }
}
