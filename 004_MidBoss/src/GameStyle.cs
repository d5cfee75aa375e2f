/*
 * Bit flags for game modes; each member holds its own bit, so modes combine with OR.
 */
using System;

namespace MidBoss
{
    [Flags]
    public enum GameStyle
    {
        /// <summary>
        /// Default is 1 rather than 0, so an empty combination has no name.
        /// </summary>
        Default = 1 << 0,
        QuickPlay = 1 << 1,
        Event = 1<<2,
        Custom = 1 << 3,
        Hardcore = 1 << 4,
        OneUP = 1 << 5,
        Narrative = 1 << 6,
        Standard = 1<<7,
        Quick = 1 << 8,
        Extended = 1 << 9,
    }
}
