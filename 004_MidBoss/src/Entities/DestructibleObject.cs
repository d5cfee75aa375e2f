/*
 * Base for breakable world objects that can be hit like attackable entities. Damage lowers health,
 * and at zero or below Destroy runs once. It plays the break sound, starts the debris emitter and
 * calls Died, which drops loot and currency by default. It then breaks each linked object without
 * that object's sound and despawns. GenerateLoot rolls guaranteed drops and then chance drops at a
 * hazard level scaled from the world's. Health, links and the destroyed flag are written to XML
 * and read back by hand alongside the [Unsaved] fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;
using MidBoss.Items;

namespace MidBoss.Entities
{
    /// <summary>
    /// Furniture and containers that can be hit and broken (crates, chests, shelves, racks, forges, candlesticks...).
    /// Broken, it plays its break sound and debris, drops its loot and currency, breaks what it is linked to and goes away.
    /// </summary>
    public abstract class DestructibleObject : StaticObject, IDestructibleObject
    {
        [Unsaved] protected Health health;
        [Unsaved] protected Toughness toughness;
        [Unsaved] protected Resistance resistance;
        [Unsaved] protected Evasion evasion;
        [Unsaved] private Buffs buffs;
        /// <summary>
        /// Once destroyed is set it stays true, and TakeDamage and Destroy then do nothing; dying
        /// is true only while Destroy runs, from the flag being set until just before Despawn.
        /// </summary>
        [Unsaved] private bool destroyed;
        [Unsaved] private bool dying;
        [Unsaved] private AggressionType aggroType = AggressionType.Neutral;
        /// <summary>
        /// Other objects that break together with this one; Link adds neither duplicates nor this
        /// object.
        /// </summary>
        [Unsaved] private List<EntityReference> links = new List<EntityReference>();

        public event Action<IDestructibleObject, IMobile, IEnumerable<IEntity>> OnDamaged;

        public DestructibleObject(long? id = null)
            : base(id)
        {
            // One hit breaks it unless a subclass gives it more health.
            health = new Health(null, null);
            var adamancy = new Adamancy(0);
            toughness = new Toughness(adamancy, 1d);
            resistance = new Resistance(adamancy, 1d);
            evasion = new Evasion();
            buffs = new Buffs(null);
        }

        #region Loot settings

        /// <summary>
        /// Defaults a subclass may override: the chance passed for each chance drop, the most items
        /// dropped in all, and how many come from the guaranteed table.
        /// </summary>
        public virtual double DropChance { get { return 0.25; } }
        public virtual int MaxDrops { get { return 1; } }
        public virtual int GuaranteedDrops { get { return 0; } }
        /// <summary>
        /// MinHazardScale and MaxHazardScale bound the random factor applied to the world's hazard
        /// in GenerateLoot.
        /// </summary>
        public virtual double MinHazardScale { get { return 0.5; } }
        public virtual double MaxHazardScale { get { return 1.0; } }
        public virtual double CurrencyDropChance { get { return Loot.DefaultCurrencyDropChance; } }
        public virtual double LuckyDropChance { get { return Loot.DefaultLuckyDropChance; } }
        public virtual double MaxCurrencyMultiplier { get { return 2.0; } }
        public virtual int MinCurrency { get { return 0; } }
        public virtual int MinCurrencyDropped { get { return 0; } }
        public virtual bool Fixed { get { return false; } }
        public virtual bool Trapped { get; set; }
        public virtual string BreakSoundAsset { get { return null; } }

        public LootTable LootTable { get; set; }
        public LootTable GuaranteedLootTable { get; set; }

        #endregion

        #region Damage

        public virtual void TakeDamage(int dam, bool critical, bool isProc, DamageType dmgType, Vector2 dmgDirection, IMobile source,
            IEnumerable<IEntity> allSources = null, bool canCancelDeath = true)
        {
            if (destroyed)
                return;
            // Negative damage is clamped to 0, so a hit never heals the object.
            dam = Math.Max(0, dam);
            health.Current -= dam;
            if (!Fixed)
                Shake(dam, critical);
            // OnDamaged fires on every hit, including the one that breaks the object, before
            // Destroy runs.
            CallDamageEvent(source, allSources);
            if (health.Current <= 0)
                Destroy();
        }

        protected void CallDamageEvent(IMobile source, IEnumerable<IEntity> allSources)
        {
            if (OnDamaged != null)
                OnDamaged(this, source, allSources);
        }

        /// <summary>
        /// Breaks this object and the objects linked to it.
        /// </summary>
        public void Destroy(bool playBreakSound = true)
        {
            if (destroyed)
                return;
            // The flag is set first, so a linked object that links back here, or another hit
            // during the break, stops at the check above.
            destroyed = true;
            dying = true;
            health.Current = 0;
            if (playBreakSound && BreakSoundAsset != null)
            {
                var sound = Resources.GetSound(BreakSoundAsset);
                if (sound != null)
                    sound.Play();
            }
            IEmitter emitter = CreateDestructionEmitter();
            if (emitter != null)
            {
                // The debris starts from the centre of the object's tile.
                emitter.Position = Renderer.PositionToWorld(new Vector2D(X + 0.5, Y + 0.5), 0);
                emitter.Start();
            }
            Died(true);
            // The links are copied before the loop, and each linked object breaks with
            // playBreakSound false, so a linked group plays at most one break sound.
            foreach (var link in links.ToList())
            {
                var other = link.Entity as IDestructibleObject;
                if (other != null && other != this && !other.Destroyed)
                    other.Destroy(false);
            }
            dying = false;
            Despawn();
        }

        /// <summary>
        /// Called as the object breaks; drops the loot when asked.
        /// </summary>
        protected virtual void Died(bool dropLoot = true)
        {
            if (dropLoot)
                DropLoot();
        }

        /// <summary>
        /// The debris thrown when the object breaks; none by default.
        /// </summary>
        protected virtual IEmitter CreateDestructionEmitter()
        {
            return null;
        }

        #endregion

        #region Loot

        /// <summary>
        /// The items this object holds: its guaranteed drops, then the chance drops.
        /// </summary>
        public virtual IEnumerable<IItem> GenerateLoot()
        {
            if (World == null)
                yield break;
            var random = Entity.GetRandom(this, false);
            // Example: with scales 0.5 and 1.0 and a roll of 0.4, the scale is 0.7, and on a world
            // of base hazard 8 the loot hazard is round(10 * 0.7) = 7, never below 1. If
            // MaxHazardScale is below MinHazardScale, the scale stays at the minimum.
            double scale = MinHazardScale + random.NextDouble() * Math.Max(0, MaxHazardScale - MinHazardScale);
            int hazard = Math.Max(1, Calc.Round((World.BaseHazard + 2) * scale));
            int dropped = 0;
            // Guaranteed items roll at a chance of 1.0 and count toward MaxDrops, so chance drops
            // fill only the slots left; with MaxDrops 1 and one guaranteed item, no chance drop is
            // rolled.
            if (GuaranteedLootTable != null && GuaranteedDrops > 0)
            {
                foreach (IItem item in Loot.Generate(random, GuaranteedLootTable, 1.0, hazard, GuaranteedDrops, 1.0))
                {
                    dropped++;
                    yield return item;
                }
            }
            if (LootTable != null && MaxDrops > dropped)
            {
                foreach (IItem item in Loot.Generate(random, LootTable, DropChance, hazard, MaxDrops - dropped))
                    yield return item;
            }
        }

        protected virtual void DropLoot()
        {
            DropLoot(X, Y);
        }

        /// <summary>
        /// Drops the loot on a tile and rolls the currency.
        /// </summary>
        protected void DropLoot(int x, int y)
        {
            if (World == null)
                return;
            // ToList builds the whole lazy sequence before any item goes into the world, and
            // currency is rolled even when no item drops.
            foreach (IItem item in GenerateLoot().ToList())
                Loot.Drop(item, World, x, y);
            DropCurrency();
        }

        /// <summary>
        /// Drops the loot spread over the free tiles of an area (on this object's tile when none is free).
        /// </summary>
        protected void DropLoot(Rectangle area)
        {
            if (World == null)
                return;
            var random = Entity.GetRandom(this, false);
            var free = new List<Point>();
            // Each tile with Left <= x < Right and Top <= y < Bottom is tried once. Each item then
            // picks its own random free tile, so several items can land on the same tile.
            for (int y = area.Top; y < area.Bottom; y++)
                for (int x = area.Left; x < area.Right; x++)
                    if (CanDrop(new Point(x, y)))
                        free.Add(new Point(x, y));
            foreach (IItem item in GenerateLoot().ToList())
            {
                Point p = free.Count > 0 ? free[random.Next(free.Count)] : Position;
                Loot.Drop(item, World, p.X, p.Y);
            }
            DropCurrency();
        }

        private void DropCurrency()
        {
            // This is called only after the callers have checked World for null. Example: at base
            // hazard 4 with the default multiplier 2.0, max is round(5 * 2.0) = 10, raised to
            // MinCurrency if that is higher. When the rolled amount is below MinCurrencyDropped,
            // the shortfall is passed to Loot.DropCurrency.
            int max = Math.Max(MinCurrency, Calc.Round((World.BaseHazard + 1) * MaxCurrencyMultiplier));
            int amount = Loot.RollCurrency(this, MinCurrency, max, CurrencyDropChance, LuckyDropChance);
            if (amount < MinCurrencyDropped)
                Loot.DropCurrency(this, MinCurrencyDropped - amount);
        }

        /// <summary>
        /// Whether loot can land on a tile: it can be walked on and nothing stands in the way.
        /// </summary>
        protected bool CanDrop(Point position)
        {
            return World != null && World[position.X, position.Y].IsWalkable
                && !World.HasBlockers(position.X, position.Y, 1, 1, false, true, true);
        }

        #endregion

        #region Links

        /// <summary>
        /// Links objects so that breaking one breaks the others.
        /// </summary>
        public void Link(IEnumerable<IDestructibleObject> objects)
        {
            foreach (var obj in objects)
            {
                // Null entries, this object itself and objects already linked are skipped.
                if (obj != null && obj != this && !links.Any(l => l.Entity == obj))
                    links.Add(new EntityReference(obj));
            }
        }

        public static void LinkObjects(params IDestructibleObject[] objects)
        {
            foreach (var obj in objects)
            {
                // Each object in the array is linked to all the others, because Link skips the
                // object itself.
                if (obj != null)
                    obj.Link(objects);
            }
        }

        #endregion

        #region Attackable

        public bool Paused { get { return false; } }
        public Buffs Buffs { get { return buffs; } }
        public bool Destroyed { get { return destroyed; } }
        /// <summary>
        /// IsDead also holds for an object at zero health that is not destroyed yet, as inside
        /// TakeDamage before Destroy runs.
        /// </summary>
        public bool IsDead { get { return destroyed || health.Current <= 0; } }
        public bool IsDying { get { return dying; } }
        public AggressionType AggroType { get { return aggroType; } set { aggroType = value; } }
        public Health Health { get { return health; } }
        public Evasion Evasion { get { return evasion; } }
        public Toughness Toughness { get { return toughness; } }
        public Resistance Resistance { get { return resistance; } }
        public bool IsPlayer { get { return false; } }
        public double PhysDmgReduction { get { return 0; } }
        public double MagDmgReduction { get { return 0; } }

        #endregion

        #region Serialization

        protected override void SaveToXml(XElement xml)
        {
            // Health is written only when it is below its maximum, and links only when there are
            // any.
            if (destroyed)
                xml.Add(new XAttribute("destroyed", true));
            if (health.Current < health.Max)
                xml.Add(new XAttribute("health", health.Current));
            if (links.Count > 0)
                xml.Add(new XElement("links", links.Select(l => l.ToXml())));
            base.SaveToXml(xml);
        }

        protected override void LoadFromXml(XElement xml)
        {
            destroyed = xml.AttributeToBool("destroyed", false);
            var hp = xml.Attribute("health");
            // Without this attribute the object keeps the health it was built with; XAttribute
            // writes numbers in invariant format, which matches this parse.
            if (hp != null)
                health.Current = float.Parse(hp.Value, System.Globalization.CultureInfo.InvariantCulture);
            // Links are cleared first, so loading does not add to the links already held.
            links.Clear();
            var linkElement = xml.Element("links");
            if (linkElement != null)
                links.AddRange(linkElement.Elements().Select(e => new EntityReference().FromXml(e)));
            base.LoadFromXml(xml);
        }

        #endregion
    }
}
