/*
 * Pairs a tile position with a horizontal flag to describe a door spot. Equality, both operators
 * and the hash code use Position alone, so two locations on the same tile with different
 * Horizontal values count as equal and collapse to one entry in a hash set.
 */
using System;
using Microsoft.Xna.Framework;

namespace MidBoss.Environments
{
    public struct DoorLocation : IEquatable<DoorLocation>
    {
        public bool Horizontal;
        public Point Position;

        public DoorLocation(Point pos, bool horizontal)
        {
            this.Position = pos;
            this.Horizontal = horizontal;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // The as-cast to a nullable yields null for any object that is not a boxed
            // DoorLocation, so other types compare unequal.
            DoorLocation? d = obj as DoorLocation?;
            if (d == null)
                return false;
            return d.Value.Position == this.Position;
        }

        public bool Equals(DoorLocation b)
        {
            return b.Position == this.Position;
        }

        public override int GetHashCode()
        {
            return this.Position.GetHashCode();
        }

        public static bool operator ==(DoorLocation lhs, DoorLocation rhs)
        {
            return lhs.Equals(rhs);
        }
        public static bool operator !=(DoorLocation lhs, DoorLocation rhs)
        {
            return !lhs.Equals(rhs);
        }
    }
}
