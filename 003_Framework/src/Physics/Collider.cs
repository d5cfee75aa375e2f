/*
 * Pairs a physics shape with a world position and an optional solver. Two colliders are equal when
 * they hold the same shape reference at the same position; the solver takes no part in equality or
 * hashing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Galsavel.Framework.Physics
{
    public class Collider : IEquatable<Collider>
    {
        IShape shape;
        Solver solver;
        Vector3 position;

        public Collider(IShape shape, Vector3 position)
        {
            this.shape = shape;
            this.position = position;
        }

        /// <summary>
        /// Only another Collider can match; null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var collider = obj as Collider;
            if ((object)collider == null)
            {
                return false;
            }

            // The shape is compared by reference, since == on an interface type is reference
            // equality. The position is compared by exact float components.
            return shape == collider.shape && position == collider.position;
        }

        public bool Equals(Collider collider)
        {
            if ((object) collider == null)
            {
                return false;
            }

            return shape == collider.shape && position == collider.position;
        }

        public static bool operator ==(Collider a, Collider b)
        {
            // This covers both the same instance and the case where both sides are null.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object) a == null) || ((object) b == null))
            {
                return false;
            }

            return a.shape == b.shape && a.position == b.position;
        }

        public static bool operator !=(Collider a, Collider b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Only the shape is hashed. Colliders that are equal share a shape, so equal colliders
        /// always get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return this.shape.GetHashCode();
        }

        public IShape Shape
        {
            get
            {
                return shape;
            }
        }

        public Solver Solver
        {
            get
            {
                return solver;
            }
            set
            {
                solver = value;
            }
        }

        public Vector3 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }
    }
}
