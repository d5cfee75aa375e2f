/*
 * Checks the cuboid against a heightmap by sampling terrain height under the center of the
 * cuboid's bottom face, then pushes the cuboid straight up when the terrain is higher; the
 * reversed pairing returns the negated push.
 */
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Physics {
	[CollisionSolver]
	public class HeightmapCubeCollision : Solver<Cuboid, Heightmap> {

		public override bool Collides(Cuboid lhs, Vector3 lhsPos, Heightmap rhs, Vector3 rhsPos) {
			// Only this single bottom-center point is tested, so corners resting over higher
			// terrain are not detected.
			Vector3 pos = new Vector3(lhsPos.X, lhsPos.Y - lhs.HalfHeight, lhsPos.Z);
			float height;

			if(!Heightmap.HeightAt(rhs, rhsPos, pos, out height)) {
				return false;
			}
			return height > pos.Y;
		}

		/// <summary>
		/// Example: a bottom at Y 2 over terrain height 3 gives an upward push of 1 plus the error
		/// correction.
		/// </summary>
		public override Vector3 SolveLR(Cuboid source, Vector3 srcPos, Heightmap target, Vector3 targetPos) {
			Vector3 pos = new Vector3(srcPos.X, srcPos.Y - source.HalfHeight, srcPos.Z);
			float height;

			// Find the height at that location
			if(!Heightmap.HeightAt(target, targetPos, pos, out height)) {
				return Vector3.Zero;
			}

			// Check if the cube is above the ground
			if(height <= pos.Y) {
				return Vector3.Zero;
			}

			// Return the correction
			return new Vector3(0, height - pos.Y + CollisionSystem.ErrorCorrection, 0);
		}

		public override Vector3 SolveRL(Heightmap source, Vector3 srcPos, Cuboid target, Vector3 targetPos) {
			return -SolveLR(target, targetPos, source, srcPos);
		}

		public override System.Type Type1 {
			get {
				return typeof(Cuboid);
			}
		}

		public override System.Type Type2 {
			get {
				return typeof(Heightmap);
			}
		}
	}
}
