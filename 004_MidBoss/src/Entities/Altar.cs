/*
 * Implements a god's altar that the player can use once to sacrifice an item, and that reacts when
 * the player damages its shrine items. A sacrifice scores the offering, consumes the item, then
 * curses or blesses the player on a four-band scale. After that it marks the altar used, relights
 * its candle particles and ends the player's turn. After loading, handlers are hooked to each
 * shrine item's damage event. The first player-caused damage marks the altar vandalized, updates
 * player stats and may queue a champion spawn on a free visible tile. The used, benificent and
 * vandalized flags, the influence area, the god's name and the shrine item references are saved to
 * and restored from XML.
 */
namespace MidBoss.Entities
{
    using MidBoss.Combat;
    using MidBoss.Environments.Gods;
    using MidBoss.GUI;
    using MidBoss.Graphics;
    using MidBoss.Graphics.Sprites;
    using MidBoss.Items;
    using MidBoss.Items.Icons;
    using MidBoss.Items.Potions;
    using Galsavel.Framework.Xml;
    using Galsavel.Framework.Xna.Audio;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Microsoft.Xna.Framework;
    using Galsavel.Framework.Xna;
    using Galsavel.Framework.Random;

    [Spawnable("Altar")]
    public class Altar : StaticObject, IInteractible
    {
        public override string GraphicsResource { get { return "altar"; } }
        /// <summary>
        /// Tiles scanned first when choosing a champion spawn point; when null the search goes
        /// straight to the world's lit tiles.
        /// </summary>
        public Rectangle? AreaOfInfluence { get; set; }
        public List<EntityReference> ShrineItems { get { return shrineItems; } set { shrineItems = value; } }
        /// <summary>
        /// Projects each reference to its Entity lazily, so the result is re-evaluated every time
        /// it is enumerated.
        /// </summary>
        public IEnumerable<IEntity> ShrineItemEntities { get { return ShrineItems.Select(i => i.Entity); } }
        public bool Vandalized { get { return vandalized; } set { vandalized = value; } }
        public God God { get { return god; } set { god = value; } }
        /// <summary>
        /// Only SacrificeItem sets used, so the altar accepts exactly one offering.
        /// </summary>
        public bool CanInteract { get { return !used; } }
        /// <summary>
        /// When false, the base score drops by 0.25 and cursed gear or harm potions raise the score
        /// instead of lowering it. It also selects which sobriquet appears in messages. Loading
        /// defaults it to true.
        /// </summary>
        public bool Benificent { get; set; }
        public bool Used { get { return used; } }
        private List<EntityReference> shrineItems;
        private bool vandalized;
        private God god;
        private bool used;
        /// <summary>
        /// Syncs ContainerSprite.Open with the used flag on every read, so a used altar is drawn
        /// open; other sprite types are returned untouched.
        /// </summary>
        public override ISprite Sprite
        {
            get
            {
                ISprite sprite = base.Sprite;
                var s = sprite as ContainerSprite;
                if (s != null)
                {
                    s.Open = used;
                }
                return sprite;
            }
            set
            {
                base.Sprite = value;
            }
        }

        public Altar(long? id = null)
            : base(id)
        {
            // Starts empty so a freshly built altar can enumerate and save its shrine items;
            // LoadFromXml replaces this list.
            ShrineItems = new List<EntityReference>();
        }

        /// <summary>
        /// Does not sacrifice anything itself; it hands the altar to World.Shrine and does nothing
        /// outside a world.
        /// </summary>
        public void Interact()
        {
            if (World != null)
            {
                World.Shrine(this);
            }
        }

        public override void PostLoad()
        {
            base.PostLoad();
            // Hooked after base loading so the shrine references can resolve to live entities.
            AttachShrineItemEventHandlers();
        }

        /// <summary>
        /// Every non-null shrine entity must implement IDestructibleObject, or Cast throws; null
        /// entities cast to null and are skipped.
        /// </summary>
        private void AttachShrineItemEventHandlers()
        {
            foreach (IDestructibleObject item in ShrineItemEntities.Cast<IDestructibleObject>())
            {
                if (item != null)
                {
                    item.OnDamaged += ShrineItemDamaged;
                }
            }
        }

        /// <summary>
        /// Damage counts as the player's when the direct source is the player or any entry in
        /// allSources is a player mobile. The vandalism penalty runs once per altar, but the lore
        /// check runs on every player-caused hit.
        /// </summary>
        protected void ShrineItemDamaged(IDestructibleObject item, IMobile source, IEnumerable<IEntity> allSources)
        {
            if ((source != null && source.IsPlayer) ||
                ((allSources != null) && (allSources.Where(s => { return (s is IMobile) && ((IMobile)s).IsPlayer; }).Take(1).Count() > 0)))
            {
                if (!Vandalized)
                {
                    Vandalized = true;
                    GameLog.Write(Engine.Colors.DetrimentalLog, "A chill envelops you.");
                    var sound = Resources.GetSound("sound_evil_whisper");
                    if (sound != null)
                    {
                        sound.Play();
                    }
                    // Read before the increment below, so count is the number of earlier
                    // vandalisms recorded for this god, keyed "Other" when there is no god.
                    int count = 0;
                    if (Engine.Player != null && Engine.Player.Stats != null)
                    {
                        if (Engine.Player.Stats.GodVandalCount != null)
                        {
                            Engine.Player.Stats.GodVandalCount.TryGetValue(god != null ? god.Name : "Other", out count);
                        }
                        Engine.Player.Stats.IncrementShrinesVandalized(1);
                        Engine.Player.Stats.IncrementGodVandalCount(god != null ? god.Name : null, 1);
                    }
                    // Cycles on count mod 3: 0 spawns nothing, 1 spawns a champion, 2 spawns with
                    // isChampion false. For example, 4 earlier vandalisms give 4 % 3 = 1, which
                    // spawns a champion.
                    if ((count % 3) >= 1 && Engine.Player.Mobile != null)
                    {
                        bool isChampion = (count % 3) == 1;
                        var pos = GetChampionSpawnPos();
                        // A negative coordinate is GetChampionSpawnPos's signal that no free tile
                        // exists, so nothing spawns.
                        if (pos.X >= 0 && pos.Y >= 0)
                        {
                            var mobile = God.SpawnChampion(god, World, pos.X, pos.Y, Seed, isChampion);
                            if (mobile != null)
                            {
                                // The spawned mobile is registered, set on the player, announced
                                // and animated only when this queued action runs. It then chains
                                // the spawn animation through action.Next.
                                var callbackAction = new CallbackAction(mobile, (s, action, extra) =>
                                {
                                    World.RegisterEntity(mobile, true);
                                    mobile.AggroTarget(Engine.Player.Mobile);
                                    var marching = Resources.GetSound("sound_marching");
                                    if (marching != null)
                                    {
                                        marching.Play();
                                    }
                                    GameLog.Write(Engine.Colors.DetrimentalLog, String.Format("{0} sends one of their champions to punish you for vandalizing their shrines!", god.Name));
                                    action.Next = new AnimationAction(mobile, new ConscriptSpawnAnimation(mobile, new List<IMobile>() { mobile }));
                                });
                                ActiveActions.AddToQueue(callbackAction);
                            }
                        }
                    }
                }
                // Lore drops only when the hit killed a Container. Copper, silver and gold chests
                // use eight times the default chance, other containers twice.
                if (item.IsDead)
                {
                    bool largeChest = (item is CopperChest || item is SilverChest || item is GoldChest);
                    var container = item as Container;
                    if (container != null)
                    {
                        double chance = largeChest ? TornPage.DefaultLoreDropChance * 8.0 : TornPage.DefaultLoreDropChance * 2.0;
                        var lore = TornPage.SpawnLore(this, chance, 0, 13);
                        if (lore != null)
                        {
                            Loot.Drop(lore, World, X, Y, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prefers visible, unblocked tiles inside the influence area, falls back to unblocked lit
        /// tiles, and picks one with the altar's random source. It returns (-1, -1) when there is
        /// no world or no candidate.
        /// </summary>
        public Point GetChampionSpawnPos()
        {
            if (World == null)
            {
                return new Point(-1, -1);
            }
            List<Point> inFov = new List<Point>();
            var area = AreaOfInfluence;
            if (area.HasValue)
            {
                // Bottom and Right are exclusive, so a 3x2 area at (10, 5) scans x 10–12 and y
                // 5–6.
                for (int y = AreaOfInfluence.Value.Y; y < AreaOfInfluence.Value.Bottom; y++)
                {
                    for (int x = AreaOfInfluence.Value.X; x < AreaOfInfluence.Value.Right; x++)
                    {
                        var pos = new Point(x, y);
                        if (World.IsVisible(pos))
                        {
                            if (!World.HasBlockers(x, y, 1, 1, false, true, true))
                            {
                                inFov.Add(pos);
                            }
                        }
                    }
                }
            }
            if (inFov.Count == 0)
            {
                foreach (var pos in World.LitTiles)
                {
                    if (!World.HasBlockers(pos.X, pos.Y, 1, 1, false, true, true))
                    {
                        inFov.Add(pos);
                    }
                }
            }
            if (inFov.Count == 0)
            {
                return new Point(-1, -1);
            }
            var rand = Entity.GetRandom(this, false);
            return inFov[rand.Next(inFov.Count)];
        }

        /// <summary>
        /// The final score is a = random [0, 0.5) + delta. Below 0.33 curses, below 0.67 blesses,
        /// below 1.0 gives a minor blessing, otherwise a major one. Example: a beneficent altar
        /// (0), a player matching God.Type (+0.25) and a non-preferred item worth 200 (+0.2) give
        /// delta 0.45. A roll of 0.3 then makes a = 0.75, a minor blessing.
        /// </summary>
        public virtual void SacrificeItem(IItem item)
        {
            double delta = Benificent ? 0.0d : -0.25d;
            delta += Vandalized ? -0.25d : 0.0d;
            if (Engine.Player.Mobile != null)
            {
                if (Engine.Player.Mobile.Type.HasFlag(God.Type))
                {
                    delta += 0.25d;
                }
                if (Engine.Player.Mobile.Type.HasFlag(God.HatedType))
                {
                    delta -= 0.25d;
                }
            }
            bool preferred = false;
            var itemType = item.GetType();
            // Preferred when the item's type is, or derives from, any of the god's preferred
            // types. This adds 0.25 and doubles the value used below.
            if (God.PreferredItems.Where(t => { return t.IsAssignableFrom(itemType); }).FirstOrDefault() != null)
            {
                delta += 0.25d;
                preferred = true;
            }
            var equippable = item as IEquippable;
            var potion = item as BasePotion;
            if (item.RarityCategory == ItemRarity.Epic)
            {
                delta += 0.05d;
            }
            else if (item.RarityCategory == ItemRarity.Unique || item.RarityCategory == ItemRarity.Legendary)
            {
                delta += 0.10d;
            }
            if (equippable != null)
            {
                if (Benificent)
                {
                    if (equippable.IsCursed(false))
                    {
                        delta -= 0.25;
                    }
                }
                else
                {
                    if (equippable.IsCursed(false))
                    {
                        delta += 0.25;
                    }
                }
            }
            else if (potion != null)
            {
                if (Benificent)
                {
                    if (potion.PotionType.HasFlag(PotionType.Harm))
                    {
                        delta -= 0.25;
                    }
                }
                else
                {
                    if (potion.PotionType.HasFlag(PotionType.Harm))
                    {
                        delta += 0.25;
                    }
                }
            }
            // Capping at 500 limits this term to 0.5. A preferred item costing 300 doubles to 600,
            // is capped to 500 and adds 0.5.
            int value = Math.Min(500, item.CalculateNonCursedCost(false) * (preferred ? 2 : 1));
            delta += (value / 1000.0d); // max 0.5
            var rand = Entity.GetRandom(this, false);
            double c = (rand.NextDouble() * 0.5d);
            double a = c + delta;
            
            Sound sound = null;

            bool blessAll = false;
            bool god_champion_minor = false;
            bool god_champion_major = false;
            // A same-god icon later overrides the score entirely: a minor icon forces 0.9 (minor
            // blessing) and a major one forces 1.5 (major blessing). An icon of a hated god only
            // subtracts 0.25.
            var icon = item as BaseIcon;
            if (icon != null)
            {
                if (icon.God == God)
                {
                    if (icon.IsMinor)
                    {
                        blessAll = true;
                        god_champion_minor = true;
                    }
                    else
                    {
                        blessAll = true;
                        god_champion_major = true;
                    }
                }
                else if (God.HatesGod(icon.God))
                {
                    a -= 0.25d;
                }
            }
            // The item is consumed before the outcome is decided. A stack with more than one
            // charge loses a single charge; anything else is unequipped or removed from the
            // inventory, then despawned.
            var consumable = item as Consumable;
            if (consumable != null && consumable.IsStack && consumable.Charges > 1)
            {
                consumable.Charges -= 1;
            }
            else
            {
                if (Engine.Player.Equipment.Contains(item))
                {
                    Engine.Player.Equipment.Unequip(item);
                }
                else
                {
                    Engine.Player.Inventory.Remove(item);
                }
                item.Despawn();
            }

            // These fixed values discard the random roll and every other adjustment.
            if (blessAll)
            {
                if (god_champion_minor)
                {
                    a = 0.9d;
                }
                else if (god_champion_major)
                {
                    a = 1.5d;
                }
            }
            if (a < 0.33d)
            {
                // Item2 of the sobriquets is used on beneficent altars and Item1 otherwise, in
                // every outcome message.
                GameLog.Write(Engine.Colors.DetrimentalLog, String.Format("Your offering to {0} {1} is an insult, a curse is cast upon you!", God.Name, Benificent ? God.Sobriquets.Item2 : God.Sobriquets.Item1));
                God.Curse(Engine.Player.Mobile);
                sound = Resources.GetSound("sound_evil_whisper");
                if (Engine.Player != null && Engine.Player.Stats != null)
                {
                    Engine.Player.Stats.IncrementCursesCount(1);
                }
            }
            else if (a < 0.67d)
            {
                GameLog.Write(Engine.Colors.BeneficialLog, String.Format("Your offering to {0} {1} is acceptable.", God.Name, Benificent ? God.Sobriquets.Item2 : God.Sobriquets.Item1));
                God.Bless(Engine.Player.Mobile);
                sound = Resources.GetSound("sound_blessing");
                if (Engine.Player != null && Engine.Player.Stats != null)
                {
                    Engine.Player.Stats.IncrementFavorsCount(1);
                }
            }
            else if (a < 1.0d)
            {
                if (blessAll)
                {
                    GameLog.Write(Engine.Colors.BeneficialLog, String.Format("{0} {1} is impressed you defeated their champion, you gain a minor blessing.", God.Name, Benificent ? God.Sobriquets.Item2 : God.Sobriquets.Item1));
                }
                else
                {
                    GameLog.Write(Engine.Colors.BeneficialLog, String.Format("{0} {1} is gladdened by your sacrifice, you gain a minor blessing.", God.Name, Benificent ? God.Sobriquets.Item2 : God.Sobriquets.Item1));
                }
                God.Minor(Engine.Player.Mobile);
                sound = Resources.GetSound("sound_blessing");
                if (Engine.Player != null && Engine.Player.Stats != null)
                {
                    Engine.Player.Stats.IncrementMinorBlessingCount(1);
                }
            }
            else
            {
                if (blessAll)
                {
                    GameLog.Write(Engine.Colors.BeneficialLog, String.Format("{0} {1} is impressed you defeated their champion, you gain a major blessing.", God.Name, Benificent ? God.Sobriquets.Item2 : God.Sobriquets.Item1));
                }
                else
                {
                    GameLog.Write(Engine.Colors.BeneficialLog, String.Format("{0} {1} is overjoyed by your sacrifice, you gain a major blessing.", God.Name, Benificent ? God.Sobriquets.Item2 : God.Sobriquets.Item1));
                }
                God.Major(Engine.Player.Mobile);
                sound = Resources.GetSound("sound_blessing");
                if (Engine.Player != null && Engine.Player.Stats != null)
                {
                    Engine.Player.Stats.IncrementMajorBlessingCount(1);
                    Engine.Player.Stats.SetMajorBlessingByGod(God.Name);
                }
            }
            // The shrine particle effect plays for every outcome, curses included.
            var emitter = new ShrineEmitter(this, God);
            emitter.Start();
            if (sound != null)
            {
                sound.Play();
            }
            // Setting used before reloading makes the candles appear with a fade-in and makes the
            // Sprite getter report the altar as open.
            used = true;
            ReloadGraphics(true);
            if (Engine.Player != null && Engine.Player.Stats != null)
            {
                Engine.Player.Stats.IncrementAltarsUsed(1);
            }
            if (Engine.Player.Mobile != null)
            {
                // Sacrificing consumes the player's turn.
                Engine.Player.Mobile.EndTurn(false);
            }
        }

        /// <summary>
        /// The parameterless reload, used outside a sacrifice, shows the candles without a fade.
        /// </summary>
        public override void ReloadGraphics()
        {
            base.ReloadGraphics();
            ReloadGraphics(false);
        }

        public virtual void ReloadGraphics(bool fade)
        {
            // Clears particles tagged with this altar first, so repeated reloads do not stack
            // emitters. Only a used altar then gets two flames in the god's color.
            Engine.ParticleSystem.RemoveByTag(this);
            if (used)
            {
                var leftPosition = new Vector3D(-0.05, Renderer.EntityWorldHeight(38), 0.11);
                var rightPosition = new Vector3D(0.43, Renderer.EntityWorldHeight(40), 0.11);
                // Swaps X and Z to mirror the offsets for this facing, so (-0.05, h, 0.11) becomes
                // (0.11, h, -0.05).
                if (Direction == Direction.DownRight)
                {
                    leftPosition = new Vector3D(leftPosition.Z, leftPosition.Y, leftPosition.X);
                    rightPosition = new Vector3D(rightPosition.Z, rightPosition.Y, rightPosition.X);
                }
                var emitter = TallCandlestick.CreateEmitter(this, leftPosition, God.Color, null);
                emitter.FadeIn = fade;
                emitter.Start();
                emitter = TallCandlestick.CreateEmitter(this, rightPosition, God.Color, new Xorshift());
                emitter.FadeIn = fade;
                emitter.Start();
            }
        }

        /// <summary>
        /// The god is stored by name, and the influence area only when one is set.
        /// </summary>
        protected override void SaveToXml(XElement xml)
        {
            base.SaveToXml(xml);
            xml.Add(new XAttribute("benificent", Benificent));
            xml.Add(new XAttribute("used", used));
            xml.Add(new XAttribute("vandalized", vandalized));
            if (AreaOfInfluence.HasValue)
            {
                xml.Add(AreaOfInfluence.Value.ToXml("influence"));
            }
            if (god != null)
            {
                xml.Add(God.Name.ToXml("god"));
            }
            xml.Add(shrineItems.ToXml("shrineItems"));
        }

        /// <summary>
        /// Missing attributes default to beneficent, unused and not vandalized. Damage handlers are
        /// not attached here; PostLoad does that.
        /// </summary>
        protected override void LoadFromXml(XElement xml)
        {
            base.LoadFromXml(xml);
            Benificent = xml.AttributeToBool("benificent", true);
            used = xml.AttributeToBool("used", false);
            vandalized = xml.AttributeToBool("vandalized", false);
            AreaOfInfluence = (Rectangle?)xml.ElementByName("influence").ToRectangle();
            shrineItems = new List<EntityReference>().FromXml(xml.ElementByName("shrineItems")) as List<EntityReference>;
            string godName = xml.ElementByName("god").ToInvariantString();
            // The god is rebuilt from its saved name rather than stored as an object.
            god = God.FromName(godName);
        }
    }
}
