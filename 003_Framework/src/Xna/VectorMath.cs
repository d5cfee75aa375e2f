using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna
{
    public static class VectorMath
    {
        static float piFloat = (float)Math.PI;

        static float ninetyDegrees = MathHelper.PiOver2;
        static float oneEightyDegrees = MathHelper.Pi;
        static float twoSeventyDegrees = MathHelper.Pi + MathHelper.PiOver2;

        /// <summary>
        /// Get the rotation of a vector.
        /// </summary>
        /// <param name="vector">The direction to get the rotation of.</param>
        /// <returns>A float rotation value.</returns>
        public static float GetRotation(Vector2 vector, RotationOrigin origin)
        {
            switch (origin)
            {
                default:
                    return (float)Math.Atan2(vector.Y, vector.X);
                case RotationOrigin.Bottom:
                    return (float)Calc.Wrap(Math.Atan2(vector.Y, vector.X) + ninetyDegrees, -Math.PI, Math.PI);

                case RotationOrigin.Right:
                    return (float)Calc.Wrap(Math.Atan2(vector.Y, vector.X) + oneEightyDegrees, -Math.PI, Math.PI);

                case RotationOrigin.Top:
                    return (float)Calc.Wrap(Math.Atan2(vector.Y, vector.X) + twoSeventyDegrees, -Math.PI, Math.PI);
            }
        }

        /// <summary>
        /// Get the rotation of a vector.
        /// </summary>
        /// <param name="vector">The direction to get the rotation of.</param>
        /// <returns>A double rotation value.</returns>
        public static double GetRotation(Vector2D vector, RotationOrigin origin)
        {
            switch (origin)
            {
                default:
                    return Math.Atan2(vector.Y, vector.X);
                case RotationOrigin.Bottom:
                    return Calc.Wrap(Math.Atan2(vector.Y, vector.X) + ninetyDegrees, -Math.PI, Math.PI);

                case RotationOrigin.Right:
                    return Calc.Wrap(Math.Atan2(vector.Y, vector.X) + oneEightyDegrees, -Math.PI, Math.PI);

                case RotationOrigin.Top:
                    return Calc.Wrap(Math.Atan2(vector.Y, vector.X) + twoSeventyDegrees, -Math.PI, Math.PI);
            }
        }

        /// <summary>
        /// Get the rotation of a vector.
        /// </summary>
        /// <param name="vector">The direction to get the rotation of.</param>
        /// <returns>A float rotation value.</returns>
        [Obsolete("Call GetRotation(Vector2, RotationOrigin) instead.")]
        public static float GetRotation(Vector2 vector)
        {
            return (float)Math.Atan2(vector.Y, vector.X) + ninetyDegrees;
        }

        /// <summary>
        /// Get the rotation of a vector.
        /// </summary>
        /// <param name="vector">The direction to get the rotation of.</param>
        /// <returns>A float rotation value.</returns>
        [Obsolete("Call GetRotation(Vector2, RotationOrigin) instead.")]
        public static float GetRotation(Vector2D vector)
        {
            return (float)Math.Atan2(vector.Y, vector.X) + ninetyDegrees;
        }

        public static Vector2 RotateVector(Vector2 vector, float angle)
        {
            return Vector2.Transform(vector, Matrix.CreateRotationZ(angle));
        }

        /// <summary>
        /// Get the angle between two vectors, returns a value between 0 and PI (180 degrees)
        /// </summary>
        /// <param name="v1">First Vector</param>
        /// <param name="v2">Second Vector</param>
        public static float AbsAngleBetween(Vector2 v1, Vector2 v2)
        {
            return (float)Math.Acos((double)(Vector2.Dot(v1, v2) / (v1.Length() * v2.Length())));
        }

        /// <summary>
        /// Get the angle between two vectors, returns a value between 0 and PI (180 degrees)
        /// Only use with normalized vectors.
        /// </summary>
        /// <param name="v1">First Vector</param>
        /// <param name="v2">Second Vector</param>
        public static float AbsAngleBetweenUnit(Vector2 v1, Vector2 v2)
        {
            return (float)Math.Acos((double)Vector2.Dot(v1, v2));
        }

        /// <summary>
        /// Get the angle between two vectors, returns a value between 0 and PI (180 degrees)
        /// </summary>
        /// <param name="v1">First Vector</param>
        /// <param name="v2">Second Vector</param>
        public static double AbsAngleBetween(Vector2D v1, Vector2D v2)
        {
            return Math.Acos(Vector2D.Dot(v1, v2) / (v1.Length() * v2.Length()));
        }

        /// <summary>
        /// Get the angle between two vectors, returns a value between 0 and PI (180 degrees)
        /// Only use with normalized vectors.
        /// </summary>
        /// <param name="v1">First Vector</param>
        /// <param name="v2">Second Vector</param>
        public static double AbsAngleBetweenUnit(Vector2D v1, Vector2D v2)
        {
            return Math.Acos(Vector2D.Dot(v1, v2));
        }

        /// <summary>
        /// Get the angle between two vectors.
        /// </summary>
        /// <param name="v1">First Vector</param>
        /// <param name="v2">Second Vector</param>
        public static float AngleBetween(Vector2 v1, Vector2 v2)
        {
            float a = v1.GetRotation(RotationOrigin.Left);
            float b = v2.GetRotation(RotationOrigin.Left);

            return Calc.Wrap(a - b, -piFloat, piFloat);
        }

        /// <summary>
        /// Get the angle between two vectors.
        /// </summary>
        /// <param name="v1">First Vector</param>
        /// <param name="v2">Second Vector</param>
        public static double AngleBetween(Vector2D v1, Vector2D v2)
        {
            double a = v1.GetRotation(RotationOrigin.Left);
            double b = v2.GetRotation(RotationOrigin.Left);

            return Calc.Wrap(a - b, -Math.PI, Math.PI);
        }

        /// <summary>
        /// Get a matrix rotation from a forward vector and the assumed up vector.
        /// </summary>
        /// <param name="vector">The forward vector.</param>
        /// <param name="up">The assumed up vector.</param>
        public static Matrix MatrixFromVector(Vector3 vector, Vector3 up)
        {
            Vector3 axis;
            float angle;

            if (vector != -up)
            {
                axis = Vector3.Cross(up, vector);
                if (axis != Vector3.Zero)
                    axis.Normalize();
                angle = (float)Math.Acos(Vector3.Dot(up, vector));
            }
            else
            {
                axis = Vector3.Cross(up, Vector3.UnitX);
                if (axis == Vector3.Zero)
                    axis = Vector3.Cross(up, Vector3.UnitY);
                axis.Normalize();
                angle = MathHelper.Pi;
            }

            return Matrix.CreateFromAxisAngle(axis, angle);
        }

        /// <summary>
        /// Get a matrix rotation from a forward vector and the assumed up vector.
        /// </summary>
        /// <param name="vector">The forward vector.</param>
        /// <param name="up">The assumed up vector.</param>
        public static Matrix MatrixFromVector(Vector3D vector, Vector3D up)
        {
            Vector3D axis;
            double angle;

            if (vector != -up)
            {
                axis = Vector3D.Cross(up, vector);
                if (axis != Vector3D.Zero)
                    axis.Normalize();
                angle = Math.Acos(Vector3D.Dot(up, vector));
            }
            else
            {
                return MatrixFromVector((Vector3)vector, (Vector3)up);
            }

            return Matrix.CreateFromAxisAngle((Vector3)axis, (float)angle);
        }
    }
}
