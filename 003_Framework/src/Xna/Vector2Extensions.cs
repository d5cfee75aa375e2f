/*
 * Adds extension methods on Vector2 that hand rotation and distance work to VectorMath and
 * Vector2.Distance, plus a conversion from Point to Vector2D.
 */
using Microsoft.Xna.Framework;
using System;

namespace Galsavel.Framework.Xna {
    /// <summary>
    /// This class provides helpful extensions related to vectors.
    /// </summary>
    public static class Vector2Extensions {

        /// <summary>
        /// Always measures from RotationOrigin.Bottom, so callers moving to the other overload
        /// should pass Bottom to keep the same results.
        /// </summary>
        [Obsolete("Call GetRotation(RotationOrigin) instead.")]
        public static float GetRotation(this Vector2 vector) {
            return VectorMath.GetRotation(vector, RotationOrigin.Bottom);
        }

        public static float GetRotation(this Vector2 vector, RotationOrigin origin) {
            return VectorMath.GetRotation(vector, origin);
        }

        public static Vector2 Rotate(this Vector2 vector, float angle) {
            return VectorMath.RotateVector(vector, angle);
        }

        public static float Distance(this Vector2 vector, Vector2 other) {
            return Vector2.Distance(vector, other);
        }

        /// <summary>
        /// The integer X and Y of the point become the Vector2D components.
        /// </summary>
        public static Vector2D ToVector2D(this Point point) {
            return new Vector2D(point.X, point.Y);
        }

    }
}
