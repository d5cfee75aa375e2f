/*
 * Models a door tile entity that opens when something moves onto it. When something steps off, it
 * closes again unless a player has been involved. The Closed setter keeps the world tile type and
 * the cached sprite in step with the state. The closed and playerOpened flags are written to and
 * read from XML by hand, while the sprite cache is left unsaved and rebuilt on demand.
 */
using System;
using Galsavel.Framework.Xml;
using MidBoss.Environments;
using MidBoss.Graphics.Sprites;
using System.Xml.Linq;

namespace MidBoss.Entities
{
    [Saved]
    [Spawnable("Door")]
    public class Door : TileEntity
    {
        /// <summary>
        /// Backing field for Closed. The constructor and FromAutoXml assign it directly, which
        /// skips the tile and sprite updates that the property setter does.
        /// </summary>
        private bool closed;
        /// <summary>
        /// Once this is true, OnMoveOff no longer closes the door. It becomes true when a player
        /// opens the door or a player steps off it, and in this class only loading from XML can set
        /// it back to false.
        /// </summary>
        private bool playerOpened;

        /// <summary>
        /// Cached sprite, not saved; Sprite rebuilds it from the closed state whenever it is null.
        /// </summary>
        [Unsaved]
        private ISprite _sprite;

        public override String GraphicsResource { get { return null; } }
        public virtual string OpenGraphic { get { return "door_open"; } }
        public virtual string ClosedGraphic { get { return "door_closed"; } }

        /// <summary>
        /// A door built with only an id starts closed.
        /// </summary>
        public Door(long? id = null) : this(true, id: id) { }
        public Door(bool closed, long? id = null) : base(id: id)
        {
            this.closed = closed;
        }

        public override void OnMoveOnto(IEntity entity)
        {
            if (entity == null)
            {
                return;
            }

            if (Closed)
            {
                Closed = false;
                // Only while no player has opened the door yet: a non-player opener leaves the
                // flag false, and the first player opener sets it to true. As a result, the
                // doors-opened stat is counted at most once per door.
                if (!playerOpened)
                {
                    var mob = entity as IMobile;
                    if (mob != null)
                    {
                        playerOpened = mob.IsPlayer;
                        if (playerOpened && Engine.Player != null && Engine.Player.Stats != null)
                        {
                            Engine.Player.Stats.IncrementDoorsOpened(1);
                        }
                    }
                }
                // The sound plays only when this move actually opened a closed door.
                Resources.GetSound("sound_door_open").Play();
            }
        }

        public override void OnMoveOff(IEntity entity)
        {
            if (entity == null)
            {
                return;
            }

            // A player stepping off marks the door as player-opened, even if a monster opened it,
            // so it stays open from then on.
            if (Engine.Player != null && entity == Engine.Player.Mobile)
            {
                playerOpened = true;
            }

            if (!playerOpened)
            {
                Closed = true;
                Resources.GetSound("sound_door_close").Play();
            }
        }

        public override ISprite Sprite
        {
            get
            {
                // The sprite is chosen from the current state on the first read after the cache is
                // cleared, for example closed to door_closed.
                if (_sprite == null)
                {
                    if (closed)
                    {
                        _sprite = Resources.GetSprite(ClosedGraphic);
                    }
                    else
                    {
                        _sprite = Resources.GetSprite(OpenGraphic);
                    }
                }
                return _sprite;
            }

            set
            {
                _sprite = value;
            }
        }

        public bool Closed
        {
            get { return closed; }
            set
            {
                closed = value;
                // Clearing the cache makes the next Sprite read load the graphic that matches the
                // new state.
                _sprite = null;
                if (World != null)
                {
                    // The tile is read, changed and assigned back, so the new ClosedDoor or
                    // OpenDoor type is stored even if the indexer returns a copy.
                    var t = World[X, Y];
                    t.Type = closed ? TileType.ClosedDoor : TileType.OpenDoor;
                    World[X, Y] = t;
                }
            }
        }

        public override XElement ToAutoXml(XElement xml = null)
        {
            if (xml == null)
            {
                xml = new XElement("Door");
            }
            
            if (closed != null)
            {
                xml.Add(closed.ToXml("closed"));
            }
            else
            {
                xml.Add(new XElement("Null", new XAttribute("name", "closed")));
            }

            if (playerOpened != null)
            {
                xml.Add(playerOpened.ToXml("playerOpened"));
            }
            else
            {
                xml.Add(new XElement("Null", new XAttribute("name", "playerOpened")));
            }

            // The base fields are appended to the same element after the door's own two flags.
            base.ToAutoXml(xml);
            return xml;
        }

        /// <summary>
        /// Elements are matched by their name attribute. A "Null" element resets a flag to false,
        /// and unknown names are ignored, as are elements with no name. A flag that is absent keeps
        /// its current value. Because the fields are set directly, the tile and sprite are not
        /// updated here.
        /// </summary>
        public override void FromAutoXml(XElement xml)
        {
            foreach (var elem in xml.Elements())
            {
                var name = (string)elem.GetNameAttribute();
                if (!String.IsNullOrEmpty(name))
                {
                    switch(name)
                    {
                        case "closed":
                            if (elem.Name.ToString().ToLowerInvariant() == "null")
                            {
                                closed = false;
                            }
                            else
                            {
                                closed = XElementToIntegral.FromXml(false, elem);
                            }
                            break;
                        case "playerOpened":
                            if (elem.Name.ToString().ToLowerInvariant() == "null")
                            {
                                playerOpened = false;
                            }
                            else
                            {
                                playerOpened = XElementToIntegral.FromXml(false, elem);
                            }
                            break;
                    }
                }
            }

            base.FromAutoXml(xml);
        }
    }
}
