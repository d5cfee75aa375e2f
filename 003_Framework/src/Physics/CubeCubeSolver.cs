/*
 * Handles collisions between two Cuboid shapes. Each shape is turned into a box at its position,
 * and the boxes are tested for overlap. For resolution, the code returns the shortest axis-aligned
 * push that moves the source out of the target. Both solve directions share one routine because
 * the two types are the same.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Galsavel.Framework.Physics
{
    [CollisionSolver]
    public class CubeCubeSolver : Solver<Cuboid, Cuboid>
    {
        public override bool Collides(Cuboid lhs, Vector3 lhsPos, Cuboid rhs, Vector3 rhsPos)
        {
            return DetectCollision(lhs, lhsPos, rhs, rhsPos);
        }

        public static bool DetectCollision(Cuboid lhs, Vector3 lhsPos, Cuboid rhs, Vector3 rhsPos)
        {
            var lbox = Cuboid.ToShape(lhs, lhsPos);
            var rbox = Cuboid.ToShape(rhs, rhsPos);

            // This uses the default exclusive test, so boxes that only touch on a face do not
            // collide.
            return lbox.Intersects(rbox);
        }

        public override Vector3 SolveLR(Cuboid source, Vector3 srcPos, Cuboid target, Vector3 targetPos)
        {
            return SolveCollision(source, srcPos, target, targetPos);
        }

        public override Vector3 SolveRL(Cuboid source, Vector3 srcPos, Cuboid target, Vector3 targetPos)
        {
            return SolveCollision(source, srcPos, target, targetPos);
        }

        public static Vector3 SolveCollision(Cuboid source, Vector3 srcPos, Cuboid target, Vector3 targetPos)
        {
            var lbox = Cuboid.ToShape(source, srcPos);
            var rbox = Cuboid.ToShape(target, targetPos);

            if (!lbox.Intersects(rbox))
            {
                return Vector3.Zero;
            }

            // Each pair of entries holds the overlap along one axis. The even entry is how far the
            // source's far side passes the target's near side, which means pushing the source
            // negative. The odd entry is the reverse, which means pushing it positive. For
            // example, source X 0..2 and target X 1.5..4 give 0.5 and 4.
            float[] seams = new float[6]
            {
                (lbox.X2 > rbox.X) ? Math.Max(lbox.X2 - rbox.X, 0) : 0,
                (rbox.X2 > lbox.X) ? Math.Max(rbox.X2 - lbox.X, 0) : 0,
                (lbox.Y2 > rbox.Y) ? Math.Max(lbox.Y2 - rbox.Y, 0) : 0,
                (rbox.Y2 > lbox.Y) ? Math.Max(rbox.Y2 - lbox.Y, 0) : 0,
                (lbox.Z2 > rbox.Z) ? Math.Max(lbox.Z2 - rbox.Z, 0) : 0,
                (rbox.Z2 > lbox.Z) ? Math.Max(rbox.Z2 - lbox.Z, 0) : 0,
            };

            var result = float.MaxValue;
            int which = -1;

            for (int i = 0; i < seams.Length; i++)
            {
                // Picks the smallest non-zero overlap. Because the test is a strict <, a tie keeps
                // the lower index.
                if (seams[i] != 0 && seams[i] < result) {
                    // This appears to be the axis we should resolve against
                    result = seams[i];
                    which = i;
                }
            }

            // The result is the source's displacement plus CollisionSystem.ErrorCorrection. In the
            // example above, if the Y and Z overlaps are larger, index 0 wins and gives (-(0.5 +
            // ErrorCorrection), 0, 0).
            switch (which)
            {
                case 0: return -new Vector3(result + CollisionSystem.ErrorCorrection, 0, 0);
                case 1: return new Vector3(result + CollisionSystem.ErrorCorrection, 0, 0);
                case 2: return -new Vector3(0, result + CollisionSystem.ErrorCorrection, 0);
                case 3: return new Vector3(0, result + CollisionSystem.ErrorCorrection, 0);
                case 4: return -new Vector3(0, 0, result + CollisionSystem.ErrorCorrection);
                case 5: return new Vector3(0, 0, result + CollisionSystem.ErrorCorrection);
                default: return Vector3.Zero;
            }
        }

        public override Type Type1
        {
            get { return typeof(Cuboid); }
        }

        public override Type Type2
        {
            get { return typeof(Cuboid); }
        }
    }
}
