/*
 * Defines an axis-aligned box shape with separate sizes on each axis, whose half sizes every
 * constructor and setter keeps in step with the full sizes. Its bounding volume spans both the
 * last and the current position, so a move is bounded along its whole path. ToShape builds the box
 * the cuboid would occupy at any given position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Galsavel.Framework.Physics
{
    public class Cuboid : Shape, ICube
    {  
        /// <summary>
        /// halfSizes must always equal sizes / 2; any code that changes sizes must update halfSizes
        /// too, as the setters do.
        /// </summary>
        Vector3 sizes, halfSizes;
        
        /// <summary>
        /// The single-size constructors make all three sides equal.
        /// </summary>
        public Cuboid(Vector3 position, float size) : base(position) 
        {
            sizes = new Vector3(size);
            halfSizes = sizes / 2;
        }

        public Cuboid(IPositionProvider positionProvider, float size) : base(positionProvider)
        {
            sizes = new Vector3(size);
            halfSizes = sizes / 2;
        }

        public Cuboid(Vector3 position, float width, float height, float depth) : base(position) 
        {
            sizes = new Vector3(width, height, depth);
            halfSizes = sizes / 2;
        }

        public Cuboid(IPositionProvider positionProvider, float width, float height, float depth) : base(positionProvider)
        {
            sizes = new Vector3(width, height, depth);
            halfSizes = sizes / 2;
        }

        /// <summary>
        /// Example: half sizes of 1 on each axis, LastPosition (0,0,0) and Position (3,0,0) give
        /// min (-1,-1,-1) and max (4,1,1), so the Box starts at min with size (5,2,2).
        /// </summary>
        protected override void CalculateBoundingVolume()
        {
            var min = new Vector3(
                Math.Min(this.Position.X, this.LastPosition.X) - halfSizes.X, 
                Math.Min(this.Position.Y, this.LastPosition.Y) - halfSizes.Y, 
                Math.Min(this.Position.Z, this.LastPosition.Z) - halfSizes.Z
            );
            var max = new Vector3(
                Math.Max(this.Position.X, this.LastPosition.X) + halfSizes.X, 
                Math.Max(this.Position.Y, this.LastPosition.Y) + halfSizes.Y, 
                Math.Max(this.Position.Z, this.LastPosition.Z) + halfSizes.Z
            );

            this.Volume = new Box(min, (max - min));
        }

        public virtual float Width
        {
            get 
            { 
                return sizes.X;
            }
            set 
            {
                sizes.X = value;
                halfSizes.X = sizes.X / 2;
            }
        }

        public virtual float Height
        {
            get 
            { 
                return sizes.Y;
            }
            set 
            {
                sizes.Y = value;
                halfSizes.Y = sizes.Y / 2;
            }
        }

        public virtual float Depth
        {
            get 
            { 
                return sizes.Z;
            }
            set 
            {
                sizes.Z = value;
                halfSizes.Z = sizes.Z / 2;
            }
        }

        public float HalfWidth 
        {
            get 
            {
                return halfSizes.X;
            }
        }

        public float HalfHeight 
        {
            get 
            {
                return halfSizes.Y;
            }
        }

        public float HalfDepth 
        {
            get 
            {
                return halfSizes.Z;
            }
        }

        /// <summary>
        /// HalfSize and Size read only the X axis, so for a cuboid whose sides differ they report
        /// the width.
        /// </summary>
        public float HalfSize
        {
            get
            {
                return halfSizes.X;
            }
        }

        public float Size
        {
            get
            {
                return sizes.X;
            }
            // Setting Size makes all three sides equal and resets every half size.
            set
            {
                sizes = new Vector3(value);
                halfSizes = sizes / 2;
            }
        }

        /// <summary>
        /// The Box corner is the given position minus the half sizes and its extent is the full
        /// sizes; the given position is used, not the cuboid's own Position.
        /// </summary>
        public static Box ToShape(Cuboid cube, Vector3 position)
        {
            return new Box(position.X - cube.halfSizes.X, position.Y - cube.halfSizes.Y, position.Z - cube.halfSizes.Z, cube.sizes.X, cube.sizes.Y, cube.sizes.Z);
        }
    }
}
