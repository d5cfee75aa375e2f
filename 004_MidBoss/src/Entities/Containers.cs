/*
 * Defines chests and bookshelves as breakable map objects that hand out loot. On a chest, the
 * first hit opens it instead of hurting it. Opening drops loot beside the chest, plays a sound,
 * updates the player's stats and may grant an extra life. Later hits go through normal damage, and
 * the chest's later death drops nothing more. The opened flag is saved and loaded with the object,
 * and the sprite reads it so the lid shows the right state. Each chest tier only sets its drop
 * odds, loot tables, sounds and debris, while the bookshelf drops its loot only when destroyed.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework.Xml;
using MidBoss.Graphics.Sprites;
using System.Xml.Linq;
using MidBoss.Items;
using Microsoft.Xna.Framework;
using MidBoss.Entities.StatusEffects;
using MidBoss.Items.LootTables;
using MidBoss.Graphics;

namespace MidBoss.Entities
{
    public abstract class Container : DestructibleObject
    {
        /// <summary>
        /// Set once by Open() and never cleared; it splits TakeDamage into the "open" path and the
        /// "break" path.
        /// </summary>
        private bool opened;
        public virtual string OpenSoundAsset { get { return null; } }

        public Container(long? id = null) : base(id) { }

        /// <summary>
        /// The hit that opens a chest deals no damage: dam and the other damage details are ignored
        /// until opened is true, so a chest always needs at least two hits to destroy.
        /// </summary>
        public override void TakeDamage(int dam, bool critical, bool isProc, Combat.DamageType dmgType, Vector2 dmgDirection, IMobile source, IEnumerable<IEntity> allSources = null, bool canCancelDeath = true)
        {
            if (!opened)
            {
                if (!Fixed)
                {
                    // Only chests that are not Fixed shake; the damage event and the opening still
                    // happen for fixed ones.
                    Shake(10, TimeSpan.FromSeconds(0.5), false, true);
                }

                // Raised by hand because base.TakeDamage is skipped here, so listeners still see
                // the opening hit.
                CallDamageEvent(source, allSources);
                Open();
            }
            else
            {
                base.TakeDamage(dam, critical, isProc, dmgType, dmgDirection, source, allSources, canCancelDeath: canCancelDeath);
            }
        }

        protected virtual void Open()
        {
            if (World != null)
            {
                // Loot goes to the tile in front, then the tile behind, then the chest's own tile,
                // taking the first that CanDrop accepts and the own tile if neither does.
                var candidatePos = Position.Translate(Direction);
                if (!CanDrop(candidatePos))
                {
                    candidatePos = Position.Translate(ReverseDirection(Direction));
                    if (!CanDrop(candidatePos))
                    {
                        candidatePos = Position;
                    }
                }

                DropLoot(candidatePos.X, candidatePos.Y);
            }
            // Set whether or not World is present, so a chest with no world still counts as opened
            // but drops nothing.
            opened = true;
            if (OpenSoundAsset != null)
            {
                var snd = Resources.GetSound(OpenSoundAsset);
                if (snd != null)
                {
                    snd.Play();
                }
            }

            if (Engine.Player != null && Engine.Player.Stats != null)
            {
                Engine.Player.Stats.IncrementContainersOpened(1);
                // Counts are kept both in total and per container Name, so every chest tier is
                // tallied apart.
                Engine.Player.Stats.IncrementContainerTypesOpened(Name, 1);
            }

            // The extra life is given only when the player can respawn and has a non-negative life
            // count.
            if (Engine.Player != null && Engine.Player.CanRespawn && Engine.Player.Lives >= 0)
            {
                // Equals(object, object) compares the stored value with a boxed true, so only a
                // bool true in the "has1UP" entry counts; a missing key gives false.
                dynamic has1up = Meta.ContainsKey("has1UP") && Equals(Meta["has1UP"], true);
                if (has1up)
                {
                    Engine.Player.Add1UP(this);
                }
            }
        }

        /// <summary>
        /// dropLoot is ignored and false is always passed, because a chest's loot was already
        /// handed out by Open() and breaking it must not drop a second batch.
        /// </summary>
        protected override void Died(bool dropLoot = true)
        {
            base.Died(false);
        }

        protected override void SaveToXml(XElement xml)
        {
            xml.Add(opened.ToXml("opened"));
            base.SaveToXml(xml);
        }

        protected override void LoadFromXml(XElement xml)
        {
            // The opened element is read without a default, unlike in Bookshelf.
            opened = xml.ElementByName("opened").ToBool();
            base.LoadFromXml(xml);
        }

        public override ISprite Sprite
        {
            get
            {
                var spr = base.Sprite;
                // The open state is pushed into the sprite on every read, so a sprite created
                // after loading or after opening still matches opened.
                if (spr is ContainerSprite)
                {
                    (spr as ContainerSprite).Open = opened;
                }

                return spr;
            }
            set
            {
                base.Sprite = value;
            }
        }
    }

    [Spawnable("Plain chest")]
    public class CopperChest : Container
    {
        public override string GraphicsResource { get { return "copper_chest"; } }
        public override double DropChance { get { return 0.15; } }
        public override int MaxDrops { get { return 3; } }
        public override int GuaranteedDrops { get { return 1; } }
        public override double MinHazardScale { get { return 0.5; } }
        public override bool MustBeReachable { get { return true; } }
        public override double CurrencyDropChance { get { return 0.33f; } }
        public override double LuckyDropChance { get { return base.LuckyDropChance; } }
        public override double MaxCurrencyMultiplier { get { return 2.0; } }
        public override string BreakSoundAsset { get { return "sound_break_chest"; } }
        public override string OpenSoundAsset { get { return "sound_chest_open"; } }

        public CopperChest(long? id = null) : base(id)
        {
            LootTable = new CopperChestRandomTable();
            GuaranteedLootTable = new CopperChestFixedTable();
        }

        protected override IEmitter CreateDestructionEmitter()
        {
            return new SequentialSprayEmitter(Resources.GetTexture("particle_chest_copper_lid"),
                    Resources.GetTexture("particle_chest_copper_box"));
        }
    }

    [Spawnable("Ornate chest")]
    public class SilverChest : Container
    {
        public override string GraphicsResource { get { return "silver_chest"; } }
        public override double DropChance { get { return 0.25; } }
        public override int MaxDrops { get { return 3; } }
        public override int GuaranteedDrops { get { return 1; } }
        public override double MinHazardScale { get { return 0.7; } }
        public override bool MustBeReachable { get { return true; } }
        public override double CurrencyDropChance { get { return 0.5; } }
        /// <summary>
        /// Scales the base lucky chance: copper uses it as is, silver by 1.5 and gold by 2, so a
        /// base of 0.1 gives 0.1, 0.15 and 0.2.
        /// </summary>
        public override double LuckyDropChance { get { return base.LuckyDropChance * 1.5; } }
        public override double MaxCurrencyMultiplier { get { return 3.0; } }
        public override string BreakSoundAsset { get { return "sound_break_chest"; } }
        public override string OpenSoundAsset { get { return "sound_chest_open"; } }

        public SilverChest(long? id = null) : base(id)
        {
            LootTable = new SilverChestRandomTable();
            GuaranteedLootTable = new SilverChestFixedTable();
        }

        protected override IEmitter CreateDestructionEmitter()
        {
            return new SequentialSprayEmitter(Resources.GetTexture("particle_chest_silver_lid"),
                    Resources.GetTexture("particle_chest_silver_box"));
        }
    }

    [Spawnable("Royal chest")]
    public class GoldChest : Container
    {
        public override string GraphicsResource { get { return "gold_chest"; } }
        public override double DropChance { get { return 0.35; } }
        /// <summary>
        /// Gold chests allow one fewer random drop than the other tiers but have the highest drop,
        /// currency and lucky chances.
        /// </summary>
        public override int MaxDrops { get { return 2; } }
        public override int GuaranteedDrops { get { return 1; } }
        public override double MinHazardScale { get { return 0.9; } }
        public override bool MustBeReachable { get { return true; } }
        public override double CurrencyDropChance { get { return 0.7f; } }
        public override double LuckyDropChance { get { return base.LuckyDropChance * 2; } }
        public override double MaxCurrencyMultiplier { get { return 4.0; } }
        public override string BreakSoundAsset { get { return "sound_break_chest"; } }
        public override string OpenSoundAsset { get { return "sound_chest_open"; } }

        public GoldChest(long? id = null) : base(id)
        {
            LootTable = new GoldChestRandomTable();
            GuaranteedLootTable = new GoldChestFixedTable();
        }

        protected override IEmitter CreateDestructionEmitter()
        {
            return new SequentialSprayEmitter(Resources.GetTexture("particle_chest_gold_lid"),
                    Resources.GetTexture("particle_chest_gold_box"));
        }
    }

    [Spawnable("Bookshelf")]
    public class Bookshelf : DestructibleObject
    {
        private bool hasTome;
        private bool opened;

        public override string GraphicsResource
        {
            get
            {
                // A shelf with a tome always uses "bookshelf1"; without one, a roll below 0.35
                // picks "bookshelf2". A roll of 0.2 gives "bookshelf2", and 0.6 gives
                // "bookshelf1".
                return (HasTome || !(GetRandom().NextDouble() < 0.35)? "bookshelf1" : "bookshelf2");
            }
        }
        /// <summary>
        /// With a tome: up to two drops, one guaranteed from TomeTable. Without one: at most one
        /// random drop.
        /// </summary>
        public override int MaxDrops { get { return (HasTome? 2 : 1); } }
        public override int GuaranteedDrops { get { return (HasTome ? 1 : 0); } }
        public override double DropChance { get { return 0.2; } }
        public override bool MustBeReachable { get { return true; } }
        public override double MinHazardScale { get { return 1.0; } }
        public override string BreakSoundAsset { get { return "sound_break_wood"; } }

        public Bookshelf(long? id = null) : base(id)
        {
            LootTable = new BookshelfLoot();
            GuaranteedLootTable = new TomeTable();
        }

        protected override IEmitter CreateDestructionEmitter()
        {
            return new SprayEmitter(Resources.GetTexture("particle_shelves0"),
                    Resources.GetTexture("particle_shelves1"),
                    Resources.GetTexture("particle_shelves2"),
                    Resources.GetTexture("particle_shelves3"),
                    Resources.GetTexture("particle_shelves4"),
                    Resources.GetTexture("particle_shelves5"),
                    Resources.GetTexture("particle_shelves6"),
                    Resources.GetTexture("particle_shelves7"),
                    Resources.GetTexture("particle_shelves8"),
                    Resources.GetTexture("particle_shelves9")
                    );
        }

        protected override void SaveToXml(XElement xml)
        {
            xml.Add(new XAttribute("hasTome", hasTome));
            // The opened element is written only when true; loading then falls back to false when
            // it is absent.
            if (opened)
            {
                xml.Add(opened.ToXml("opened"));
            }
            base.SaveToXml(xml);
        }

        protected override void LoadFromXml(XElement xml)
        {
            hasTome = xml.AttributeToBool("hasTome") ?? false;
            opened = xml.ElementByName("opened").ToBool(false);
            base.LoadFromXml(xml);
        }

        protected override void Died(bool dropLoot = true)
        {
            // An opened shelf drops no loot on death; otherwise the caller's choice goes through.
            base.Died(opened ? false : dropLoot);
        }

        public override IEnumerable<IItem> GenerateLoot()
        {
            foreach (var item in base.GenerateLoot())
            {
                yield return item;
            }

            // A torn page may follow the normal loot; SpawnLore returning null means no page this
            // time.
            var torn = TornPage.SpawnLore(this);
            if (torn != null)
            {
                yield return torn;
            }
        }

        /// <summary>
        /// Sprite is cleared because GraphicsResource depends on HasTome.
        /// </summary>
        public bool HasTome { get { return hasTome; } set { hasTome = value; Sprite = null; } }
        public override int Seed
        {
            get
            {
                return base.Seed;
            }
            set
            {
                base.Seed = value;
                // Sprite is cleared because the random graphics choice depends on the seed.
                Sprite = null;
            }
        }
    }
}
