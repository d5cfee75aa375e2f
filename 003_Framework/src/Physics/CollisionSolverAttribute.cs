/*
 * Marker attribute with no data that tags a class as a collision solver.
 */
using System;

namespace Galsavel.Framework.Physics
{
    [AttributeUsage(AttributeTargets.Class, Inherited=true)]
    public class CollisionSolverAttribute : Attribute
    {
    }
}
