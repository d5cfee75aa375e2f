/*
 * Base class for collidable shapes. It keeps a position that is either set directly or read from
 * and written back to an IPositionProvider. It also holds dynamic and active flags and a bounding
 * box that subclasses compute. BroadPhase recomputes that box only when the position has moved,
 * comparing against positions recorded by earlier BroadPhase and FinishedCollision calls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Galsavel.Framework.Physics
{
    public abstract class Shape : IShape, IWorldObject
    {
        IPositionProvider positionProvider;
        Vector3? lastPosition;
        Vector3 position;
        Vector3? oldLastPosition;

        bool dynamic;
        bool active = true;
        Box volume;

        public Shape(Vector3 position)
        {
            this.position = position;
        }

        /// <summary>
        /// The provider is read here for the initial position, so passing null throws before the
        /// field is set.
        /// </summary>
        public Shape(IPositionProvider positionProvider) : this(positionProvider.GetShapePosition())
        {
            this.positionProvider = positionProvider;
        }

        public virtual void UpdatePosition()
        {
            if (positionProvider != null)
            {
                position = positionProvider.GetShapePosition();
            }
        }

        public virtual void Activate()
        {
            if (World != null)
            {
                World.ActivateObject(this);
            }
        }

        public virtual void Deactivate()
        {
            if (World != null)
            {
                World.DeactivateObject(this);
            }
        }

        protected abstract void CalculateBoundingVolume();

        public virtual void BroadPhase()
        {
            // The recalculation is skipped only when the current position equals both the one
            // recorded by FinishedCollision and the one seen by the previous BroadPhase. The null
            // checks require both to have been recorded.
            if (oldLastPosition == lastPosition && lastPosition == position && oldLastPosition != null && lastPosition != null)
            {
                return;
            }

            CalculateBoundingVolume();
            // Before any FinishedCollision, the current position seeds lastPosition so that later
            // calls have something to compare against.
            if (lastPosition == null)
            {
                lastPosition = position;
            }
            oldLastPosition = lastPosition;
        }

        public virtual void FinishedCollision()
        {
            // Records the resolved position for the next BroadPhase comparison and pushes it back
            // to the provider.
            this.lastPosition = position;
            if (positionProvider != null)
            {
                positionProvider.SetPosition(position);
            }
        }

        public IPositionProvider PositionProvider
        {
            get
            {
                return positionProvider;
            }
            set
            {
                positionProvider = value;
            }
        }

        public Vector3 LastPosition 
        {
            get
            {
                // Falls back to the current position until a position has been recorded.
                return (lastPosition ?? position);
            }
        }

	    public Vector3 Position {
		    get {
			    return position;
		    }
		    set {
			    position = value;
		    }
	    }

        public Boolean Dynamic
        {
            get
            {
                return dynamic;
            }
            set
            {
                dynamic = value;
            }
        }

        public Boolean Active
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
            }
        }

        public CollisionSystem World
        {
            get;
            set;
        }

        public Box Volume
        {
            get
            {
                return volume;
            }
            protected set
            {
                this.volume = value;
            }
        }
    }
}
