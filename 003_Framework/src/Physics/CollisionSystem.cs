/*
 * Detects and resolves collisions between moving ("dynamic") shapes and non-dynamic shapes in a
 * world that can optionally wrap at its width and height. A static constructor registers solvers
 * by scanning loaded assemblies for types marked with CollisionSolverAttribute. Each Update
 * refreshes every active shape, gathers for each dynamic shape a list of Colliders whose bounding
 * volumes intersect it, including copies shifted across the wrap seams. It then asks the matching
 * solvers to push the shape out, and reverts the shape to its last position if any overlap
 * remains. Shapes must implement IWorldObject, and AddObject, RemoveObject, ActivateObject and
 * DeactivateObject keep the active and inactive lists in step with the shape's World and Active
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Galsavel.Framework.Reflection;
using Galsavel.Framework.Time;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Physics
{
    public class CollisionSystem
    {
        public static Single ErrorCorrection = 0.0000001f;

        /// <summary>
        /// Null until the first Update; that first call only records the time and returns, so
        /// collision work starts on the second call.
        /// </summary>
        TimeSpan? lastTime;

        /// <summary>
        /// Only shapes in activeObjects are moved, refreshed and collided by Update;
        /// inactiveObjects keeps the rest registered so ActivateObject can move them back.
        /// </summary>
        List<IShape> activeObjects;
        List<IShape> inactiveObjects;

        /// <summary>
        /// Rebuilt on every Update: maps each dynamic shape to the non-dynamic shapes whose volumes
        /// overlapped it, each with the position to test against, which is shifted for wrapped
        /// copies.
        /// </summary>
        Dictionary<IShape, List<Collider>> colliders;

        /// <summary>
        /// When wraps is true the world repeats every worldWidth along X and every worldHeight
        /// along Z, and OnSeam and DetectVolumeIntersection then test shifted copies.
        /// </summary>
        bool wraps;
        float worldWidth, worldHeight;

        /// <summary>
        /// Keyed by Solver.GetSolverIdentifier and looked up by GetSolver through
        /// Solver.SolverIDFrom for a pair of shape types; the dictionary is static, so every
        /// CollisionSystem shares it.
        /// </summary>
        static Dictionary<long, Solver> solvers;

        static List<PerfMon> perf;
        public static Dictionary<string, double> msCounts = new Dictionary<string, double>() {{"Prephase", 0}, {"Broadphase", 0}, {"Narrowphase", 0}, {"Postphase", 0}};

        /// <summary>
        /// Runs once before the class is first used, so solvers are registered before any Update. A
        /// marked type needs a public parameterless constructor for Activator.CreateInstance, and a
        /// marked type that is not a Solver is skipped.
        /// </summary>
        static CollisionSystem()
        {
            solvers = new Dictionary<long, Solver>();
            
            var list = AssemblyList.GetRealAssemblyList();
            foreach (var a in list)
            {
                foreach (var type in a.GetTypes())
                {
                    var attr = type.GetCustomAttribute(typeof(CollisionSolverAttribute));
                    if (attr != null)
                    {
                        var obj = Activator.CreateInstance(type);
                        var solver = obj as Solver;
                        if (solver != null)
                        {
                            // Register solver...
                            AddSolver(solver);
                        }
                    }
                }
            }

            perf = new List<PerfMon>();
            for (int i = 0; i < 20; i++)
            {
                perf.Add(new PerfMon());
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if a solver with the same identifier is already
        /// registered, so two solvers with one identifier cannot both be added.
        /// </summary>
        public static void AddSolver(Solver solver)
        {
            var id = solver.GetSolverIdentifier();
            solvers.Add(id, solver);
        }

        public CollisionSystem(bool wraps, float width, float height)
        {
            this.wraps = wraps;
            this.worldWidth = width;
            this.worldHeight = height;

            activeObjects = new List<IShape>();
            inactiveObjects = new List<IShape>();
            colliders = new Dictionary<IShape, List<Collider>>();
        }

        /// <summary>
        /// Non-wrapping world, so the zero width and height never come into play: OnSeam always
        /// returns false.
        /// </summary>
        public CollisionSystem() : this(false, 0, 0)
        {
        }

        public void Update(TimeSpan totalGameTime)
        {
            if (lastTime == null) 
            {
                lastTime = totalGameTime;
                return;
            }

            lastTime = totalGameTime;

            // Positions and broad-phase state are refreshed for all active shapes before any pair
            // is tested.
            foreach (var shape in activeObjects)
            {
                shape.UpdatePosition();

                shape.BroadPhase();
            }

            // Colliders from the previous Update are dropped, so only this frame's overlaps are
            // resolved.
            colliders.Clear();

            // Only dynamic-versus-non-dynamic pairs are tested, so two dynamic shapes never
            // collide with each other here. The inner Where runs again for each dynamic shape, so
            // the cost grows with the dynamic count times the non-dynamic count.
            foreach (var dynamicObj in activeObjects.Where((obj) => obj.Dynamic))
            {
                foreach (var nondynObj in activeObjects.Where((obj) => !obj.Dynamic))
                {
                    if (nondynObj != dynamicObj)
                    {
                        DetectVolumeIntersection(dynamicObj, nondynObj);
                    }
                }
            }

            foreach (var kvp in colliders)
            {
                var dynamicShape = kvp.Key;
                var colliderList = kvp.Value;

                ResolveCollisions(dynamicShape, colliderList);
            }

            // FinishedCollision runs on every active shape after all resolution is done, including
            // shapes that had no collisions.
            foreach (var shape in activeObjects)
            {
                shape.FinishedCollision();
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException if no solver was registered for this pair of types.
        /// </summary>
        public Solver GetSolver(Type type1, Type type2)
        {
            var id = Solver.SolverIDFrom(type1, type2);
            return solvers[id];
        }

        /// <summary>
        /// Narrow phase for one dynamic shape. It first drops colliders whose solver reports no
        /// real contact at the current position and attaches the solver to each one that remains.
        /// It then orders them, applies each solver's correction in turn, and undoes all
        /// corrections if any contact remains.
        /// </summary>
        void ResolveCollisions(IShape dynamicShape, List<Collider> colliders)
        {
            // Walks backwards so that RemoveAt does not shift entries that have not been visited
            // yet.
            for (var i = colliders.Count - 1; i >= 0; i--)
            {
                var collider = colliders[i];
                var nonDynamicShape = collider.Shape;
                var shapePosition = collider.Position;

                var solver = GetSolver(dynamicShape.GetType(), nonDynamicShape.GetType());
                if (!solver.Collides(dynamicShape, dynamicShape.Position, nonDynamicShape, shapePosition))
                {
                    colliders.RemoveAt(i);
                    continue;
                }

                collider.Solver = solver;
            }

            // Bubble sort colliders in order of which resolutions are most likely to be performed first.
            int p = 0;
            // The sort restarts from the front after every swap, so the number of steps is capped
            // at count squared; with 3 colliders at most 9 comparisons are made.
            int maxIter = colliders.Count * colliders.Count;
            int iter = 0;
            float lastLength = 0f;
            while (p < colliders.Count - 1 && iter < maxIter)
            {
                var firstRes = GetResolutionLength(dynamicShape, colliders[p], colliders[p + 1]);
                var secondRes = GetResolutionLength(dynamicShape, colliders[p + 1], colliders[p]);

                // Swaps when resolving p first and then p+1 would push the shape further in total
                // than the reverse order, so earlier pairs give the smaller combined push.
                if (lastLength + firstRes > lastLength + secondRes)
                {
                    colliders.Swap(p, p + 1);
                    p = 0;
                    lastLength = 0f;
                }
                else
                {
                    p++;
                }

                iter++;
            }

            // The fallback is LastPosition, not the Position held before resolution began.
            var originalPosition = dynamicShape.LastPosition;
            foreach (var collider in colliders)
            {
                // Each correction is computed from the position already adjusted by earlier
                // colliders, which is why the order chosen above matters.
                dynamicShape.Position += collider.Solver.Solve(dynamicShape, dynamicShape.Position, collider.Shape, collider.Position);
            }

            foreach (var collider in colliders)
            {
                // Any overlap left with any collider resets the shape to originalPosition and
                // stops; otherwise the accumulated corrections stand.
                if (collider.Solver.Collides(dynamicShape, dynamicShape.Position, collider.Shape, collider.Position))
                {
                    dynamicShape.Position = originalPosition;
                    return;
                }
            }
        }

        /// <summary>
        /// Total distance the source would be pushed by resolving colA and then colB from its
        /// current position, where colB's push is computed from the position after colA's push.
        /// Example: pushes of length 2 and then 1 give 3.
        /// </summary>
        float GetResolutionLength(IShape source, Collider colA, Collider colB)
        {
            float length = 0f;

            var vector = Vector3.Zero;

            var position = source.Position;

            vector = colA.Solver.Solve(source, position, colA.Shape, colA.Position);
            position += vector;
            length += vector.Length();

            vector = colB.Solver.Solve(source, position, colB.Shape, colB.Position);
            length += vector.Length();

            return length;
        }

        /// <summary>
        /// Records a Collider when the two volumes overlap. In a wrapping world where either volume
        /// crosses an edge, it also tests the dynamic volume shifted by one world size in each of
        /// the eight neighbouring directions.
        /// </summary>
        void DetectVolumeIntersection(IShape source, IShape target)
        {
            // An equal Dynamic flag means there is no dynamic-versus-non-dynamic pair to record.
            if (target.Dynamic == source.Dynamic) 
            {
                return;
            }

            IShape dynamicShape;
            IShape nonDynamicShape;
            if (source.Dynamic)
            {
                dynamicShape = source;
                nonDynamicShape = target;
            }
            else
            {
                dynamicShape = target;
                nonDynamicShape = source;
            }

            // First, check for any collisions when the world doesn't matter
            // otherwise, we'd have to add too many special cases here.
            CheckIntersection(dynamicShape, dynamicShape.Volume, nonDynamicShape, nonDynamicShape.Volume);

            bool srcSeam = OnSeam(dynamicShape.Volume);
            bool tgtSeam = OnSeam(nonDynamicShape.Volume);

            if (!srcSeam && !tgtSeam)
            {
                return;
            }

            // There are cases where the source/target is not intersecting assuming a normal world, 
            // but is when we are using an infinite world where the boundaries dissolve
            // and could in that case suddenly be interpreted as collided.
            for (var i = -1; i < 2; i++)
            {
                for (var j = -1; j < 2; j++)
                {
                    if (i == 0 && j == 0)
                    {
                        continue;
                    }

                    // Example: with width 100 and height 80, i = 1 and j = -1 give the offset
                    // (100, 0, -80). Y is never shifted, so wrapping only happens across X and Z.
                    var offsetVector = new Vector3(worldWidth * i, 0, worldHeight * j);

                    // Offset the dynamic shape's volume by the world width and height, and re-check
                    // the intersection.
                    var srcSectVolume = dynamicShape.Volume.Translate(offsetVector);
                    // The non-dynamic position is shifted by the opposite offset, so the solver
                    // later sees that shape where it appears relative to the dynamic shape's
                    // unshifted position.
                    CheckIntersection(dynamicShape, srcSectVolume, nonDynamicShape, nonDynamicShape.Volume, nonDynamicShape.Position - offsetVector);
                }
            }
        }

        /// <summary>
        /// Adds target to the source's collider list when the boxes intersect, creating the list on
        /// the first hit. The position defaults to the target's own Position. Contains uses
        /// Collider equality to decide whether an entry is already listed.
        /// </summary>
        Collider CheckIntersection(IShape source, Box srcVolume, IShape target, Box targetVolume, Vector3? position = default(Vector3?)) 
        {
            if (srcVolume.Intersects(targetVolume)) 
            {
                List<Collider> colliders;
                if (!this.colliders.TryGetValue(source, out colliders)) 
                {
                    colliders = new List<Collider>();
                    this.colliders.Add(source, colliders);
                }

                var collider = new Collider(target, position ?? target.Position);

                if (!colliders.Contains(collider))
                {
                    colliders.Add(collider);
                }
                
                return collider;
            }

            return null;
        }

        /// <summary>
        /// True only in a wrapping world, when the volume extends below 0 or beyond worldWidth on
        /// X, or below 0 or beyond worldHeight on Z. Example: with width 100, a box from X 95 to X2
        /// 105 is on the seam.
        /// </summary>
        public bool OnSeam(Box volume)
        {
            if (!wraps)
            {
                return false;
            }

            return (volume.X < 0) || (volume.Z < 0) || (volume.X2 > worldWidth) || (volume.Z2 > worldHeight);
        }

        /// <summary>
        /// Lists the shape by its current Active flag and sets its World to this system. If the
        /// shape does not implement IWorldObject, InvalidCastException is thrown after the shape
        /// has been listed.
        /// </summary>
        public void AddObject(IShape shape)
        {
            if (shape.Active)
            {
                this.activeObjects.Add(shape);
            }
            else
            {
                this.inactiveObjects.Add(shape);
            }

            var obj = shape as IWorldObject;
            if (obj == null)
            {
                throw new InvalidCastException("IShape '" + shape.ToStringInvariant() + "' does not implement IWorldObject.");
            }

            obj.World = this;
        }

        /// <summary>
        /// Removes the shape from both lists, so it works whichever list held it, and then clears
        /// its World.
        /// </summary>
        public void RemoveObject(IShape shape)
        {
            this.activeObjects.Remove(shape);
            this.inactiveObjects.Remove(shape);

            var obj = shape as IWorldObject;
            if (obj == null)
            {
                throw new InvalidCastException("IShape '" + shape.ToStringInvariant() + "' does not implement IWorldObject.");
            }

            obj.World = null;
        }

        /// <summary>
        /// Acts only if the shape was in the inactive list; otherwise nothing changes, so a second
        /// call has no effect.
        /// </summary>
        public void ActivateObject(IShape shape)
        {
            if (this.inactiveObjects.Remove(shape))
            {
                this.activeObjects.Add(shape);

                var obj = shape as IWorldObject;
                if (obj == null)
                {
                    throw new InvalidCastException("IShape '" + shape.ToStringInvariant() + "' does not implement IWorldObject.");
                }

                obj.Active = true;
            }
        }

        /// <summary>
        /// Mirror of ActivateObject: moves the shape from the active list to the inactive list and
        /// sets Active to false, and does nothing for a shape that is not currently active.
        /// </summary>
        public void DeactivateObject(IShape shape)
        {
            if (this.activeObjects.Remove(shape))
            {
                this.inactiveObjects.Add(shape);

                var obj = shape as IWorldObject;
                if (obj == null)
                {
                    throw new InvalidCastException("IShape '" + shape.ToStringInvariant() + "' does not implement IWorldObject.");
                }

                obj.Active = false;
            }
        }
    }
}
