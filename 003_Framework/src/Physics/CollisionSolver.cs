/*
 * Defines collision solvers for a pair of shape types. The untyped base offers a collision test
 * and a resolution step over IShape. The generic subclass casts the shapes to its two concrete
 * types and sends them to typed overrides. Two solvers are equal when they cover the same pair of
 * types in either order, so one solver can stand for both orders of a pair.
 */
using System;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Physics
{
    public abstract class Solver : IEquatable<Solver>
    {
        public abstract Boolean Collides(IShape lhs, Vector3 lhsPos, IShape rhs, Vector3 rhsPos);
        public abstract Vector3 Solve(IShape source, Vector3 srcPos, IShape target, Vector3 targetPos);

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var solver = obj as Solver;
            if ((object)solver == null)
            {
                return false;
            }

            // Type order is ignored, so a solver for (A, B) equals one for (B, A).
            return (solver.Type1 == this.Type1 && solver.Type2 == this.Type2) || (solver.Type2 == this.Type1 && solver.Type1 == this.Type2);
        }

        public bool Equals(Solver solver)
        {
            if ((object) solver == null)
            {
                return false;
            }

            return (solver.Type1 == this.Type1 && solver.Type2 == this.Type2) || (solver.Type2 == this.Type1 && solver.Type1 == this.Type2);
        }

        public static bool operator ==(Solver a, Solver b) 
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object) a == null) || ((object) b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return (a.Type1 == b.Type1 && a.Type2 == b.Type2) || (a.Type2 == b.Type1 && a.Type1 == b.Type2);
        }

        public static bool operator !=(Solver a, Solver b) 
        {
            return !(a == b);
        }

        /// <summary>
        /// XOR does not depend on order, which matches the unordered equality. When both types are
        /// the same, as in CubeCubeSolver, the result is 0.
        /// </summary>
        public virtual Int32 GetSolverIdentifier()
        {
            return Type1.TypeHandle.Value.ToInt32() ^ Type2.TypeHandle.Value.ToInt32();
        }

        public override int GetHashCode()
        {
            return this.Type1.GetHashCode() ^ this.Type2.GetHashCode();
        }

        /// <summary>
        /// Gives the same value as GetSolverIdentifier, but from two types, so a key can be
        /// computed for a pair of shapes without a solver instance.
        /// </summary>
        public static Int32 SolverIDFrom(Type type1, Type type2)
        {
            return type1.TypeHandle.Value.ToInt32() ^ type2.TypeHandle.Value.ToInt32();
        }

        public abstract Type Type1 { get; }
        public abstract Type Type2 { get; }
    }

    public abstract class Solver<L, R> : Solver where L : class where R : class
    {
        public abstract Boolean Collides(L lhs, Vector3 lhsPos, R rhs, Vector3 rhsPos);
        public abstract Vector3 SolveLR(L source, Vector3 srcPos, R target, Vector3 targetPos);
        public abstract Vector3 SolveRL(R source, Vector3 srcPos, L target, Vector3 targetPos);

        public override Boolean Collides(IShape lhs, Vector3 lhsPos, IShape rhs, Vector3 rhsPos)
        {
            // The given order is kept only when lhs's exact runtime type is Type1. Otherwise the
            // shapes are swapped, so callers may pass a pair in either order.
            if (lhs.GetType() == this.Type1)
            {
                return Collides(lhs as L, lhsPos, rhs as R, rhsPos);
            }

            return Collides(rhs as L, rhsPos, lhs as R, lhsPos);
        }

        public override Vector3 Solve(IShape source, Vector3 srcPos, IShape target, Vector3 targetPos)
        {
            // Resolution only moves a dynamic source out of a non-dynamic target; any other
            // combination throws.
            if (!source.Dynamic || target.Dynamic)
            {
                throw new InvalidOperationException("Cannot resolve collision for " + (source.Dynamic ? "dynamic" : "non-dynamic") + " source with " + (target.Dynamic ? "dynamic" : "non-dynamic") + " target.");
            }
            
            // A source that casts to L goes through SolveLR; otherwise it is treated as an R. When
            // L and R are the same type, SolveLR is always chosen.
            var src = source as L;
            if (src != null)
            {
                return SolveLR(src, srcPos, target as R, targetPos);
            }
            return SolveRL(source as R, srcPos, target as L, targetPos);
        }
    }
}
