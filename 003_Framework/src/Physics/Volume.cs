/*
 * Axis-aligned box stored as a minimum corner plus width, height and depth. It provides value
 * equality, translation, and tests for overlap and point containment that can count boundaries as
 * inside or outside. The solvers build these boxes to measure overlap along each axis, and Shape
 * keeps one as its bounding volume.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Galsavel.Framework.Physics
{
    /// <summary>
    /// Box is a mutable struct, so it is copied on assignment and setters change only the copy they
    /// are called on.
    /// </summary>
    public struct Box : IEquatable<Box>
    {
        float x, y, z, width, height, depth;

        public Box(float x, float y, float z, float width, float height, float depth)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public Box(Vector3 position, Vector3 size)
        {
            x = position.X;
            y = position.Y;
            z = position.Z;

            width = size.X;
            height = size.Y;
            depth = size.Z;
        }

        public float X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }

        public float Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }

        public float Z
        {
            get
            {
                return z;
            }
            set
            {
                z = value;
            }
        }

        public float Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        public float Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }

        public float Depth
        {
            get
            {
                return depth;
            }
            set
            {
                depth = value;
            }
        }

        /// <summary>
        /// Far edge on the X axis; for example, x = 1 and width = 3 give X2 = 4. Y2 and Z2 follow
        /// the same rule.
        /// </summary>
        public float X2 
        {
            get
            {
                return x + width;
            }
        }

        public float Y2 {
            get
            {
                return y + height;
            }
        }

        public float Z2 {
            get
            {
                return z + depth;
            }
        }

        public Vector3 Location
        {
            get
            {
                return new Vector3(X, Y, Z);
            }
            set
            {
                x = value.X;
                y = value.Y;
                z = value.Z;
            }
        }

        public Vector3 Size
        {
            get
            {
                return new Vector3(Width, Height, Depth);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The nullable cast unboxes only a boxed Box; any other type yields null and so false.
            var volume = obj as Box?;
            if (volume == null)
            {
                return false;
            }

            // Corner and size vectors are compared component by component with exact float
            // equality.
            return volume.Value.Location == this.Location && volume.Value.Size == this.Size;
        }

        public bool Equals(Box p)
        {
            return p.Location == this.Location && p.Size == this.Size;
        }

        public override int GetHashCode()
        {
            // Equal boxes have equal location and size vectors, so their hashes match.
            return this.Location.GetHashCode() ^ this.Size.GetHashCode();
        }

        public static bool operator ==(Box lhs, Box rhs) 
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(Box lhs, Box rhs) 
        {
            return !(lhs.Equals(rhs));
        }

        public Box Translate(Vector3 vec)
        {
            // Works on a copy, so the original box stays where it was.
            Box v = this;
            v.Location += vec;
            return v;
        }

        public Boolean Intersects(Box box, Boolean inclusive = false)
        {
            if (!inclusive)
            {
                // In exclusive mode, boxes are disjoint if either lies on or past the other's edge
                // on any axis, so sharing a face does not count. For example, X ranges 0..2 and
                // 2..5 do not intersect here, but they do in inclusive mode.
                return !(this.x >= box.X2 || this.X2 <= box.X || this.y >= box.Y2 || this.Y2 <= box.Y || this.z >= box.Z2 || this.Z2 <= box.Z);
            }

            return !(this.x > box.X2 || this.X2 < box.X || this.y > box.Y2 || this.Y2 < box.Y || this.z > box.Z2 || this.Z2 < box.Z);
        }

        public Boolean Contains(Vector3 v, Boolean inclusive = false)
        {
            if (!inclusive)
            {
                // Exclusive mode treats each axis as half-open, with the minimum inside and the
                // maximum outside, so a point at X2 is not contained. Inclusive mode closes the
                // range.
                return v.X >= this.X && v.X < this.X2 && v.Y >= this.Y && v.Y < this.Y2 && v.Z >= this.Z && v.Z < Z2;
            }

            return v.X >= this.X && v.X <= this.X2 && v.Y >= this.Y && v.Y <= this.Y2 && v.Z >= this.Z && v.Z <= Z2;
        }

        public override string ToString()
        {
            return "{X=" + this.x + ",Y=" + this.y + ",Z=" + this.z + ",Width=" + this.width + ",Height=" + this.height + ",Depth=" + this.depth + "}";
        }
    }
}
