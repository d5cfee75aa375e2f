using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework;
using MidBoss.Combat;
using Galsavel.Framework.IO;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities.StatusEffects;
using MidBoss.Environments;
using MidBoss.Graphics;
using MidBoss.Graphics.Sprites;
using MidBoss.GUI;
using MidBoss.Items;

namespace MidBoss.Entities
{
    /// <summary>
    /// An in-game Entity.
    /// </summary>
    [Saved]
    public abstract class Entity : IEntity, IDescriptor, IXSerializable<Entity>, IXSerializable, IXAutoSerializable<Entity>, IDisposable
    {
        /// <summary>
        /// The name of the sprite resource of this entity.
        /// </summary>
        public abstract string GraphicsResource { get; }
        /// <summary>
        /// Does this entity have a color palette or fogOfWar?
        /// </summary>
        public abstract bool Palettized { get; }
        public abstract bool FogOfWar { get; }

        [Unsaved]
        static Random randomDirectionRandom = new MersenneTwister();

        [Unsaved] private PivotPoint pivot;
        public PivotPoint Pivot { get { return pivot; } set { pivot = value; } }

        [Unsaved] private float rotation;
        public float Rotation { get { return rotation; } set { rotation = value; } }

        /// <summary>
        /// The associated spawn attribute for this entity.
        /// </summary>
        [Unsaved] private SpawnableAttribute spawnable;

        /// <summary>
        /// Whether the next update is the first one.
        /// </summary>
        [Unsaved] private bool firstUpdate;

        /// <summary>
        /// The game time of the last update.
        /// </summary>
        [Unsaved] protected TimeSpan lastGameTime;

        /// <summary>
        /// Entity constructor.
        /// </summary>
        public Entity(long? id = null)
        {
            firstUpdate = true;
            clips = true;
            if (id.HasValue)
                this.id = id;
            color = Palettized ? Engine.Palette.DefaultColor : Color.White;
            meta = new MetaInformation();
        }

#region Overrides

        /// <summary>
        /// Called when this entity has finished loading.
        /// </summary>
        public virtual void OnFinishLoad()
        {
        }

        /// <summary>
        /// Called when this entity sets its ID.
        /// </summary>
        public virtual void OverwriteID(long id)
        {
            this.id = id;
        }

        /// <summary>
        /// Called when the entity gets updated by a level.
        /// </summary>
        public virtual void Update(TimeSpan totalGameTime)
        {
            TimeSpan dif;
            if (!firstUpdate)
                dif = totalGameTime - lastGameTime;
            else
            {
                dif = TimeSpan.FromSeconds(1d / 60d);
                firstUpdate = false;
            }
            lastGameTime = totalGameTime;
            // Update shake.
            if (shake != null)
            {
                shake.Update(dif);
                if (shake.Ended)
                    shake = null;
            }
            // Update animation, if existant.
            if (animation != null)
            {
                animation.Update(totalGameTime);
                if (animation.Ended)
                    AnimationEnded();
            }
        }

        /// <summary>
        /// Called when this entity needs to be rendered, after the map has been rendered.
        /// </summary>
        /// <param name="batch">The spritebatch to render to.</param>
        /// <param name="position">The position of the entity, could be modded by an animation.</param>
        /// <param name="color">The color to render it as.</param>
        /// <param name="occludes">Whether the entity should occlude walls.</param>
        /// <param name="z">The z depth.</param>
        /// <param name="rot">The rotation effect, pixel perfect eh lol.</param>
        public virtual void Render(SpriteBatch batch, Vector2 position, Color color, bool occludes, float z,
            SpriteRot rot)
        {
            if (Sprite != null)
            {
                if (shake != null)
                    // Modify position.
                    position += ShakeOffset;
                // Render.
                bool rotate = Math.Abs(rotation) > 0.001f;
                if (Palettized)
                {
                    color.A = (byte) (color.A*alpha);
                    // Change shader technique.
                    if (rotate && rot != null && Engine.PixelPerfectRotation)
                        rot.Effect.CurrentTechnique = rot.Effect.Techniques["Palettized"];
                }
                else
                {
                    color *= alpha;
                    if (rotate && rot != null && Engine.PixelPerfectRotation)
                        rot.Effect.CurrentTechnique = rot.Effect.Techniques["Default"];
                }
                if (rotate)
                {
                    if (rot != null && Engine.PixelPerfectRotation)
                        Sprite.Render(rot, Pivot, position, Direction, color, rotation, occludes, z);
                    else
                        Sprite.Render(batch, Pivot, position, Direction, color, rotation, occludes, z);
                }
                else
                    Sprite.Render(batch, position, Direction, color, occludes, z);
            }
        }

        /// <summary>
        /// Shakes this entity according to the damage it took.
        /// </summary>
        public void Shake(int dam, bool critical, bool scaleWithAnimationSpeed = true)
        {
            Shake(dam > 0 ? (critical ? 10f : 5f) : 2.5f,
                dam > 0 ? (critical ? TimeSpan.FromSeconds(.9) : TimeSpan.FromSeconds(.5)) : TimeSpan.FromSeconds(.25),
                false, scaleWithAnimationSpeed);
        }

        public void Shake(float amount, TimeSpan duration, bool reversed = false,
            bool scaleWithAnimationSpeed = true)
        {
            shake = new Shake(amount, TimeSpan.FromSeconds(.05),
                duration.Divide(scaleWithAnimationSpeed ? Engine.AttackAnimSpeed : 1), null)
            {Reversed = reversed};
        }

        /// <summary>
        /// Attaches an emitter to the entity.
        /// </summary>
        /// <param name="emitter">The emitter to attach.</param>
        public virtual void AttachEmitter(Emitter emitter)
        {
            if (emitter != null)
                emitter.Tag = this;
        }

        /// <summary>
        /// Has line of sight to x, y, with optional strictness. If world is null, returns false.
        /// </summary>
        public bool HasLineOfSight(int x, int y, bool strict = false, bool ability = false)
        {
            if (world == null)
                return false;
            return world.LineOfSight(new Point(X, Y), new Point(x, y), strict, ability);
        }

        /// <summary>
        /// Called when this entity has been loaded, to apply its position and direction.
        /// </summary>
        protected virtual void SetInitialPosition()
        {
            SetPosition(position, false, false);
            SetDirection(direction);
        }

        /// <summary>
        /// Sets the position of this entity.
        /// </summary>
        /// <param name="pos">The new position.</param>
        /// <param name="validateMove">
        /// True to check whether the move can be made.
        /// </param>
        /// <param name="checkReachable">
        /// True to check whether 'pos' can be reached.
        /// </param>
        public void SetPosition(Point pos, bool validateMove, bool checkReachable)
        {
            StatusEffect.RemoveAuras(this as IAttackable);
            if (OnMove != null)
                OnMove(this, ref pos, validateMove && Clips, checkReachable);
            position = pos;
            if (!(Engine.MoveAnimations && Animation is MoveAnimation))
                displayPos = new Vector2(pos.X + 0.5f, pos.Y + 0.5f);
            StatusEffect.ProcessAuras(this as IAttackable);
        }

        /// <summary>
        /// Puts this entity on a tile without checking the move (spawning, scenes, zoning).
        /// </summary>
        /// <param name="recentre">True to also show it at the middle of the tile at once, ending any move in sight.</param>
        public void SetPosition(Point pos, bool recentre = true)
        {
            SetPosition(pos, false, false);
            if (recentre)
                displayPos = new Vector2(position.X + 0.5f, position.Y + 0.5f);
        }

        /// <summary>
        /// Despawn this entity.
        /// Asks the level to unload this entity.
        /// </summary>
        public virtual void Despawn()
        {
            if (World != null)
                World.MarkForUnload(this);
        }

        /// <summary>
        /// Cancel any performing animation.
        /// </summary>
        public virtual void CancelAnimation()
        {
            if (Animation != null)
                Animation.Cancel();
            AnimationEnded();
            DisplayPosition = Position.ToVector2() + new Vector2(0.5f, 0.5f);
        }

        /// <summary>
        /// Log events to the logger.
        /// </summary>
        public virtual void LogTo(Logger logger)
        {
            logging = true;
            this.logger = logger;
        }

        /// <summary>
        /// ToString override.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}{1}", Name, id.HasValue ? ":" + id.Value : "");
        }
        /// <summary>
        /// Log to the log.
        /// </summary>
        protected void Log(string formatString, params object[] args)
        {
            if (!logging)
                return;
            Log(string.Format(formatString, args));
        }

        /// <summary>
        /// Log to the log.
        /// </summary>
        protected void Log(string text)
        {
            if (!logging)
                return;
            text = string.Format("[{0}] {1}", this, text);
            if (logger == null)
                GameLog.Write(text);
            else
                logger.WriteLine(text);
        }

        /// <summary>
        /// Called when this entity is set to face a direction.
        /// </summary>
        /// <param name="dir">The direction this entity has been set as facing.</param>
        protected virtual void SetDirection(Direction dir)
        {
            if (Sprite == null)
                return;
            // Update sprite.
            if (dir == Direction.DownLeft || dir == Direction.Left || (dir == Direction.UpLeft && Sprite.Mirrored))
                Sprite.Mirrored = false;
            else if (dir == Direction.DownRight || dir == Direction.Right || (dir == Direction.UpRight && !Sprite.Mirrored))
                Sprite.Mirrored = true;
            // Set direction.
            this.direction = dir;
        }

        /// <summary>
        /// Can this entity move to this tile?
        /// </summary>
        /// <param name="to">The position to check for solidness.</param>
        /// <param name="checkReachable">True to run the path algorithm on the location to check for reachability.</param>
        /// <param name="ignoreCutsceneTriggers">True to ignore any cutscene triggers that may be present.</param>
        public virtual bool CanMoveTo(Point to, bool checkReachable = true, bool ignoreCutsceneTriggers = false)
        {
            if (World == null)
                return false;
            return World.CanMoveTo(this, to, checkReachable, ignoreCutsceneTriggers);
        }

        /// <summary>
        /// Can this entity move to this tile? Helper method.
        /// </summary>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <param name="checkReachable">True to run the path algorithm on the location to check for reachability.</param>
        /// <param name="ignoreCutsceneTriggers">True to ignore any cutscene triggers that may be present.</param>
        public virtual bool CanMoveTo(int x, int y, bool checkReachable = true, bool ignoreCutsceneTriggers = false)
        {
            return CanMoveTo(new Point(x, y), checkReachable, ignoreCutsceneTriggers);
        }

        public virtual string GetCauseOfDeath()
        {
            return null;
        }

        /// <summary>
        /// Save this Entity.
        /// </summary>
        /// <returns>An Xml element with all the information of this Entity.</returns>
        public XElement Save()
        {
            return ToXml();
        }

        /// <summary>
        /// Save to an Xml element.
        /// </summary>
        /// <param name="name">The name of the element.</param>
        /// <returns>An Xml element that represents this object.</returns>
        public XElement ToXml(string name = null)
        {
            var xml = this.ToAutoXml();
            SaveToXml(xml);
            return xml;
        }

        /// <summary>
        /// Write additional information to the Xml element.
        /// </summary>
        protected virtual void SaveToXml(XElement xml)
        {
            xml.Add(new XAttribute("type", Name));
            xml.Add(new XAttribute("id", ID));
            if (seed != default(int))
                xml.Add(new XAttribute("seed", Seed));
            if (random != null && usedRng)
                SaveXorshift(xml, this, random);
            if (color != (Palettized ? Engine.Palette.DefaultColor : Color.White))
                xml.Add(color.ToXml("color"));
            if (World != null)
            {
                xml.Add(position.ToXml("position"));
                if (!clips)
                    xml.Add(clips.ToXml("clips"));
                xml.Add(direction.ToXml("direction"));
            }
            if (!customName.IsNullOrEmpty())
                xml.Add(customName.ToXml("customName"));
            if (spawnedBy.Entity != null)
                xml.Add(spawnedBy.ToXml("spawnedBy"));
            // Add meta.
            if (meta != null && meta.Count > 0)
                xml.Add(meta.ToXml("meta"));
            if (DoNotLowerCaseName)
                xml.Add(DoNotLowerCaseName.ToXml("doNotLowerCaseName"));
        }

        /// <summary>
        /// Load from an autogenerated Xml element.
        /// </summary>
        /// <param name="xml">The Xml element to retrieve information from.</param>
        public void Load(XElement xml)
        {
            FromXml(xml);
        }

        /// <summary>
        /// Read from an Xml element.
        /// </summary>
        /// <param name="xml">The Xml element to convert back to an object.</param>
        /// <returns>This.</returns>
        public Entity FromXml(XElement xml)
        {
            this.FromAutoXml(xml);
            // Load from Xml element.
            LoadFromXml(xml);
            // Set position and direction.
            SetInitialPosition();
            // OnLoad.
            if (OnLoad != null)
                OnLoad(this);
            return this;
        }

        /// <summary>
        /// Called to read additional information in the Xml element.
        /// </summary>
        protected virtual void LoadFromXml(XElement xml)
        {
            // Set seed first, then run random. Properties are always loaded in the same order.
            seed = xml.AttributeToInt("seed", 0);
            var seedx = xml.AttributeToInt("seedX");
            var seedy = xml.AttributeToInt("seedY");
            var seedz = xml.AttributeToInt("seedZ");
            var seedw = xml.AttributeToInt("seedW");
            if (seedx != null || seedy != null || seedz != null || seedw != null)
            {
                usedRng = true;
                random = new Xorshift(seed, seedx ?? 0, seedy ?? 0, seedz ?? 0, seedw ?? 0);
            }
            else
            {
                Random = new Xorshift(seed);
                usedRng = false;
            }
            // Set color.
            var _color = xml.ElementByName("color");
            if (_color != null)
                color = (Color) _color.ToColor(Palettized
                    ? Engine.Palette.DefaultColor
                    : Color.White);
            // Set position.
            var _pos = xml.ElementByName("position");
            if (_pos != null)
                position = (Point) _pos.ToPoint(Point.Zero);
            // Set whether this entity should be clipping when moving.
            var _clips = xml.ElementByName("clips");
            if (_clips != null)
                clips = _clips.ToBool();
            // Set direction.
            var _dir = xml.ElementByName("direction");
            if (_dir != null)
                direction = _dir.ToEnum<Direction>(true);
            var _name = xml.ElementByName("customName");
            if (_name != null)
                customName = _name.ToCulturedString();
            // Set tile spawner.
            var _spawner = xml.ElementByName("spawnedBy");
            if (_spawner != null)
                spawnedBy = spawnedBy.FromXml(_spawner);
            // Get meta.
            var _meta = xml.ElementByName("meta");
            if (_meta != null)
            {
                if (meta == null)
                    meta = new MetaInformation();
                meta = meta.FromXml(_meta);
            }
            var _lowerCase = xml.ElementByName("doNotLowerCaseName");
            if (_lowerCase != null)
                DoNotLowerCaseName = _lowerCase.ToBool(false);
        }

        /// <summary>
        /// Fill an object, hopefully without overwriting it.
        /// </summary>
        public object FillFromXml(XElement xml)
        {
            return FromXml(xml);
        }

        /// <summary>
        /// Called when all entities have been loaded from the Xml file.
        /// </summary>
        public virtual void PostLoad()
        {
        }

        /// <summary>
        /// Reinitialize graphics after graphics device has reset.
        /// </summary>
        public virtual void ReloadGraphics()
        {
        }

        /// <summary>
        /// Dispose this entity.
        /// </summary>
        public virtual void Dispose()
        {
            OnLoad = null;
            OnMove = null;
        }

        /// <summary>
        /// Called when an animation ended.
        /// Essentially, Finished()
        /// </summary>
        protected virtual void AnimationEnded()
        {
            if (animation == null)
                return;
            // Finish animation.
            var anim = animation;
            if (!animation.Finished)
                // Make sure it doesn't loop Forever.
                animation.Finish();
            if (animation == anim) // Because the animation reference may have changed.
                animation = null;
        }

        /// <summary>
        /// Write the automatically saved members to an Xml element.
        /// </summary>
        public virtual XElement ToAutoXml(XElement xml = null)
        {
            if (xml == null)
                xml = new XElement("Entity");
            return xml;
        }

        /// <summary>
        /// Read the automatically saved members from an Xml element.
        /// </summary>
        public virtual void FromAutoXml(XElement xml)
        {
            foreach (var element in xml.Elements())
            {
                var name = element.GetNameAttribute();
                if (string.IsNullOrEmpty(name))
                    continue;
            }
        }

#endregion

#region Random

        /// <summary>
        /// Get a trivial random for this entity.
        /// </summary>
        /// <returns>A trivial random.</returns>
        public static Random GetRandom(IEntity entity, bool saveable = false)
        {
            if (entity.Seed == default(int))
            {
                var message = "Entity seed was 0 for entity of type " + entity.GetType().Name;
                if (Engine.Debug)
                    throw new Exception(message);
                MidBoss.Log.WriteLine(LogType.Error, message);
            }
            if (saveable)
                return new Xorshift(entity.Seed);
            return new MersenneTwister(entity.Seed);
        }

        /// <summary>
        /// Get a trivial random for this entity.
        /// </summary>
        public Random GetRandom(bool saveable = false)
        {
            return GetRandom(this, saveable);
        }

        /// <summary>
        /// Save Entity xorshift information to an Xml element.
        /// </summary>
        public static void SaveXorshift(XElement xml, IEntity entity, Random random, string name = null)
        {
            var xorshift = random as Xorshift;
            if (xorshift == null)
            {
                var message = "Could not save xorshift for entity " + entity.GetType().Name +
                              ": rng was not or Xorshift type.";
                if (Engine.Debug)
                    throw new Exception(message);
                MidBoss.Log.WriteLine(LogType.Error, message);
                return;
            }
            if (name == null)
            {
                xml.Add(new XAttribute("seedX", xorshift.Xor.X));
                xml.Add(new XAttribute("seedY", xorshift.Xor.Y));
                xml.Add(new XAttribute("seedZ", xorshift.Xor.Z));
                xml.Add(new XAttribute("seedW", xorshift.Xor.W));
            }
            else
                xml.Add(xorshift.ToXml(name));
        }

        /// <summary>
        /// Retrieves a random 8-way direction.
        /// </summary>
        public static Direction RandomDirection(Random random)
        {
            if (random == null)
                random = randomDirectionRandom;
            return (Direction) random.Next(8);
        }

#endregion

#region Statics

        /// <summary>
        /// Formats the name of an entity for display in messages.
        /// </summary>
        public static string FormatName(IEntity ent, bool lowerCase = false, IEntity src = null, bool possessive = false)
        {
            var en = ent as IMobile;
            if (en != null && en.IsPlayer)
            {
                if (ent == src)
                {
                    if (!possessive)
                        return !lowerCase ? "Yourself" : "yourself";
                    return !lowerCase ? "Your" : "your";
                }
                if (!possessive)
                    return !lowerCase ? "You" : "you";
                return !lowerCase ? "Your" : "your";
            }
            if (src != ent)
            {
                string postfix = null;
                if (en != null && en.IsMinion)
                    postfix = " minion";
                string name;
                if (!lowerCase || ent.DoNotLowerCaseName)
                    name = ent.DisplayName + postfix ?? "";
                else
                    name = ent.DisplayName.ToLowerInvariant();
                return name + (possessive ? "'s" : "");
            }
            if (!possessive)
                return !lowerCase ? "Self" : "self";
            return !lowerCase ? "Their" : "their";
        }

        /// <summary>
        /// Whether 'target' is within 'range' of 'source'.
        /// </summary>
        /// <param name="source">The position of the attacker.</param>
        /// <param name="target">The position of the attackee.</param>
        /// <param name="range">The maximum distance.</param>
        public static bool InRange(Point source, Point target, int range)
        {
            return Calc.Round((new Vector2(source.X, source.Y) - new Vector2(target.X, target.Y)).Length()) <= range;
        }

        /// <summary>
        /// returns 2 directions combined
        /// </summary>
        public static Direction CombineDirections(Direction dir1, Direction dir2)
        {
            if ((dir1 == Direction.Left && dir2 == Direction.Up) || (dir2 == Direction.Left && dir1 == Direction.Up))
                return Direction.UpLeft;
            if ((dir1 == Direction.Right && dir2 == Direction.Up) || (dir2 == Direction.Right && dir1 == Direction.Up))
                return Direction.UpRight;
            if ((dir1 == Direction.Left && dir2 == Direction.Down) || (dir2 == Direction.Left && dir1 == Direction.Down))
                return Direction.DownLeft;
            if ((dir1 == Direction.Right && dir2 == Direction.Down) ||
                (dir2 == Direction.Right && dir1 == Direction.Down))
                return Direction.DownRight;
            if ((dir1 == Direction.UpRight && dir2 == Direction.DownRight) ||
                (dir2 == Direction.UpRight && dir1 == Direction.DownRight))
                return Direction.Right;
            if ((dir1 == Direction.UpLeft && dir2 == Direction.DownLeft) ||
                (dir2 == Direction.UpLeft && dir1 == Direction.DownLeft))
                return Direction.Left;
            if ((dir1 == Direction.DownRight && dir2 == Direction.DownLeft) ||
                (dir2 == Direction.DownRight && dir1 == Direction.DownLeft))
                return Direction.Down;
            if ((dir1 == Direction.UpRight && dir2 == Direction.UpLeft) ||
                (dir2 == Direction.UpRight && dir1 == Direction.UpLeft))
                return Direction.Up;
            return Direction.None;
        }

        /// <summary>
        /// Does the opposite of a direction.
        /// </summary>
        public static Direction ReverseDirection(Direction dir)
        {
            switch (dir)
            {
                case Direction.Down:
                    return Direction.Up;
                case Direction.Up:
                    return Direction.Down;
                case Direction.Left:
                    return Direction.Right;
                case Direction.Right:
                    return Direction.Left;
                case Direction.UpLeft:
                    return Direction.DownRight;
                case Direction.DownRight:
                    return Direction.UpLeft;
                case Direction.UpRight:
                    return Direction.DownLeft;
                case Direction.DownLeft:
                    return Direction.UpRight;
                default:
                    return Direction.None;
            }
        }

        /// <summary>
        /// Retrieves the damage direction from 2 entities.
        /// </summary>
        public static Vector2 GetDamageDirection(IEntity victim, IEntity attacker)
        {
            if (victim == null || attacker == null)
                return RandomVector.Vector2();
            var diff = victim.DisplayPosition - attacker.DisplayPosition;
            if (diff != Vector2.Zero)
                diff.Normalize();
            else
                diff = RandomVector.Vector2();
            return diff;
        }

        /// <summary>
        /// Retrieves the direction 'from' is away from 'to'.
        /// </summary>
        public static Direction GetDirection(Point from, Point to)
        {
            return GetDirection(new Vector2(from.X, from.Y), new Vector2(to.X, to.Y));
        }

        /// <summary>
        /// Retrieves the direction 'from' is away from 'to'.
        /// </summary>
        public static Direction GetDirection(Vector2 from, Vector2 to)
        {
            var dif = new Vector2(to.X - from.X, to.Y - from.Y);
            if (Math.Abs(dif.X) > Math.Abs(dif.Y))
            {
                if (dif.X > 0)
                    return Direction.DownRight;
                return Direction.UpLeft;
            }
            if (Math.Abs(dif.Y) > Math.Abs(dif.X))
            {
                if (dif.Y > 0)
                    return Direction.DownLeft;
                return Direction.UpRight;
            }
            if (dif.X != 0)
            {
                if (dif.X > 0 && dif.Y > 0)
                    return Direction.Down;
                if (dif.X > 0 && dif.Y < 0)
                    return Direction.Right;
                if (dif.X < 0 && dif.Y > 0)
                    return Direction.Left;
                return Direction.Up;
            }
            return Direction.None;
        }

        /// <summary>
        /// Is at least 1 of these entities a player?
        /// </summary>
        public static bool IsPlayerSource(IEntity source, IEnumerable<IEntity> allSources, bool includeMinions)
        {
            if (source != null)
            {
                var te = source as ITileEntity;
                if (te != null)
                {
                    while (te.SpawnedBy != null && te.SpawnedBy is ITileEntity)
                        te = (ITileEntity) te.SpawnedBy;
                    var sourceEntMob = te as IMobile;
                    if (sourceEntMob != null &&
                        (sourceEntMob.IsPlayer || (includeMinions && sourceEntMob.IsMinion)))
                        return true;
                }
                var attackerEnt = source as IMobile;
                if (attackerEnt != null &&
                    (attackerEnt.IsPlayer || (includeMinions && attackerEnt.IsMinion))) return
                        true;
            }
            if (allSources != null)
            {
                foreach (var ent in allSources)
                {
                    var attackerEnt = ent as IMobile;
                    if (attackerEnt != null &&
                        (attackerEnt.IsPlayer || (includeMinions && attackerEnt.IsMinion)))
                        return true;
                }
            }
            return false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The position of the entity onscreen.
        /// </summary>
        [Unsaved] private Vector2 displayPos;
        public Vector2 DisplayPosition { get { return displayPos; } set { displayPos = value; } }

        [Unsaved] Animation animation;
        /// <summary>
        /// The current animation the entity is performing.
        /// </summary>
        public Animation Animation { get { return animation; } set { if (animation != null && animation != value) AnimationEnded(); animation = value; } }

        [Unsaved] float alpha = 1;
        public float Alpha { get { return alpha; } set { alpha = value; } }

        public int Height { get; set; }

        [Unsaved] EntityReference spawnedBy = default(EntityReference);
        /// <summary>
        /// The spawn enitity using the EntityReference struct.
        /// </summary>
        public IEntity SpawnedBy { get { return spawnedBy.Entity; } set { spawnedBy.Entity = value; } }

        [Unsaved] private int seed;
        // Seed.
        public virtual int Seed { get { return seed; } set { seed = value; random = new Xorshift(seed); usedRng = false; } }

        /// <summary>
        /// The ID of this entity, ideally unique.
        /// </summary>
        [Unsaved] long? id = null;
        public long ID { get { return id.HasValue ? id.Value : -1; } }

        /// <summary>
        /// The spawn attribute of this entity's type.
        /// </summary>
        public SpawnableAttribute Spawnable
        {
            get
            {
                if (spawnable == null)
                    spawnable =
                        (SpawnableAttribute) GetType().GetCustomAttribute(typeof (SpawnableAttribute));
                return spawnable;
            }
        }

        /// <summary>
        /// The name of this Entity.
        /// </summary>
        public string Name
        {
            get
            {
                if (spawnable == null)
                    spawnable =
                        (SpawnableAttribute) GetType().GetCustomAttribute(typeof (SpawnableAttribute));
                if (spawnable != null)
                    return spawnable.Name;
                return null;
            }
        }

        public virtual string DisplayName
        {
            get
            {
                if (!CustomName.IsNullOrEmpty())
                    return CustomName;
                if (spawnable == null)
                    spawnable =
                        (SpawnableAttribute) GetType().GetCustomAttribute(typeof (SpawnableAttribute));
                if (spawnable != null && !string.IsNullOrEmpty(spawnable.DisplayName))
                    return spawnable.DisplayName;
                return Name;
            }
        }

        [Unsaved] string customName;
        public virtual string CustomName { get { return customName; } set { customName = value; } }

        public Vector2 ShakeOffset
        {
            get
            {
                if (shake == null)
                    return Vector2.Zero;
                return new Vector2((float) Calc.Round(shake.Vector.X), (float) Calc.Round(shake.Vector.Y));
            }
        }

        /// <summary>
        /// The current shake, if any.
        /// </summary>
        [Unsaved] Shake shake;

        /// <summary>
        /// The tile position.
        /// </summary>
        [Unsaved] private Point position;

        /// <summary>
        /// The tile position.
        /// </summary>
        public Point Position { get { return position; } }

        /// <summary>
        /// The x position.
        /// </summary>
        public int X { get { return position.X; } }

        /// <summary>
        /// The y position.
        /// </summary>
        public int Y { get { return position.Y; } }

        /// <summary>
        /// Whether this entity clips with other objects.
        /// </summary>
        [Unsaved] private bool clips;
        /// <summary>
        /// Whether this entity clips with other objects.
        /// </summary>
        public bool Clips { get { return clips; } set { clips = value; } }

        /// <summary>
        /// The sprite of this entity. Typically stored in the Resources dictionary.
        /// Can be null.
        /// </summary>
        [Unsaved] protected ISprite sprite;
        public virtual ISprite Sprite
        {
            get
            {
                if (sprite == null && !string.IsNullOrEmpty(GraphicsResource))
                    sprite = Resources.GetSprite(GraphicsResource);
                return sprite;
            }
            set { sprite = value; }
        }

        /// <summary>
        /// Custom color.
        /// </summary>
        [Unsaved] private Color color;
        /// <summary>
        /// The color of this entity.
        /// </summary>
        public Color Color { get { return color; } set { color = value; } }

        /// <summary>
        /// Entity is being logged. Custom logger can be used.
        /// </summary>
        [Unsaved] private bool logging;
        public bool Logging { get { return logging; } set { logging = value; } }

        /// <summary>
        /// The logger to write to, if logging is true.
        /// </summary>
        [Unsaved] private Logger logger;
        public Logger Logger { get { return logger; } set { logger = value; } }

        /// <summary>
        /// Backing field for Direction.
        /// </summary>
        [Unsaved] Direction direction;
        /// <summary>
        /// The direction this entity is facing.
        /// </summary>
        public Direction Direction { get { return direction; } set { SetDirection(value); } }

        /// <summary>
        /// The world this entity is in. World is only set on added to world.
        /// </summary>
        [Unsaved] Level world;
        public Level World { get { return world; } set { world = value; } }

        // Rng.
        [Unsaved] private Random random;
        public Random Random
        {
            get
            {
                usedRng = true;
                return random;
            }
            set
            {
                random = value;
                usedRng = false;
            }
        }

        public bool Moving { get { return Animation != null && Animation.Started && Animation.Type == AnimationType.Movement; } }

        /// <summary>
        /// A generic flag that is recorded when using the getter Random property. Used to
        /// determine in saving to XML whether we need to store random information.
        /// </summary>
        [Unsaved] bool usedRng = false;

        /// <summary>
        /// Whether this entity can save.
        /// </summary>
        public virtual bool CanSave { get { return true; } }

        /// <summary>
        /// Entity metadata (useful for common categorization and indexing).
        /// </summary>
        [Unsaved] MetaInformation meta;
        public MetaInformation Meta { get { return meta; } }

        public bool DoNotLowerCaseName { get; set; }
#endregion

#region Events

        /// <summary>
        /// Called when this entity moves.
        /// </summary>
        public event MoveHandler OnMove;
        /// <summary>
        /// Called when this entity has loaded.
        /// </summary>
        public event LoadHandler OnLoad;
#endregion
    }
}
