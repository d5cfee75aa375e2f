/*
 * Combinable creature category flags, each named category on one bit.
 */
using System;

namespace MidBoss.Entities
{
    [Flags]
    public enum CreatureType
    {
        None      = 0,
        Undead    = (1 << 0),
        Magical   = (1 << 1),
        Beast     = (1 << 2),
        Humanoid  = (1 << 3),
        Mechanical  = (1 << 4),

        /// <summary>
        /// -1 sets all bits, so Any contains every category flag.
        /// </summary>
        Any       = -1,
    }

}
