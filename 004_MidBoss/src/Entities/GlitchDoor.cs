/*
 * A door with its own blocking rules: it blocks the player only while closed, lets other mobiles
 * through only when its tile is lit, and blocks entities that are not mobiles. When the player
 * steps onto it while it is open, the player is sent to a floor chosen from Engine.Seed. While it
 * is closed, its sprite is mirrored to match the facing direction.
 */
using System;
using System.Linq;
using MidBoss.Audio;
using MidBoss.Convo;

namespace MidBoss.Entities
{
    [Spawnable("d0$R")]
    public class GlitchDoor : Door, IEntityBlocker
    {
        public override string ClosedGraphic => "glitch_door";

        public GlitchDoor(long? id = null)
            : this(true, id)
        { }

        public GlitchDoor(bool closed, long? id = null)
            : base(id)
        { }

        public bool BlocksEntity(IEntity entity)
        {
            if (entity is IMobile mobile)
            {
                if (mobile.IsPlayer)
                {
                    return Closed;
                }
                else if (mobile.World != null && 
                         mobile.World.LitTiles.Contains(this.Position))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return true;
        }

        public override void OnMoveOnto(IEntity entity)
        {
            IMobile mobile = entity as IMobile;

            bool player = mobile != null && mobile.IsPlayer;

            if (!player)
            { // call base
                // Players skip the base door handling; an open door sends them to another floor
                // instead.
                base.OnMoveOnto(entity);
            }

            if (player && !Closed)
            {
                int random = Engine.Seed;
                int max = Math.Max(14, World.Floor+1);
                int min = 14;
                int diff = (min + 1) - max;
                // For World.Floor 3, max is 14, diff is 1 and the seed modulo 1 is 0, so the floor
                // is 14. For World.Floor 20 with a non-negative seed, max is 21 and diff is -6, so
                // the floor lands in 21 to 26.
                int floor = max + (random % diff);

                Conversation.Game.GlitchToFloor(floor);
            }
        }

        public override Graphics.Sprites.ISprite Sprite
        {
            get
            {
                var sprite = base.Sprite;
                // DownLeft and Left set the mirror, and DownRight and Right clear it. UpLeft and
                // UpRight only reassign the value the sprite already has, so they leave it as it
                // is.
                if (Closed)
                {
                    // is it leaning left?
                    if (Direction == Direction.DownLeft ||
                        Direction == Direction.Left ||
                        (Direction == Direction.UpLeft && sprite.Mirrored))
                    {
                        sprite.Mirrored= true;
                    }
                    else if (Direction == Direction.DownRight ||
                             Direction == Direction.Right ||
                             (Direction == Direction.UpRight && !sprite.Mirrored))
                    {
                        sprite.Mirrored = false;
                    }
                }
                return sprite;
            }
            set
            {
                base.Sprite = value;
            }
        }
    }
}
