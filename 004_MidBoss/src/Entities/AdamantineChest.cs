/*
 * Runs an arena challenge around a chest. Accepting the open prompt calls Use, which closes the
 * room's portcullises, spawns a hostile group inside the spawn area and fixes the reward rarity
 * from the group's total hazard. Death handlers on the spawned mobs call CheckRelease, which drops
 * loot and reopens the room once none of them is alive. Update calls Failed instead when the
 * player leaves the spawn area while the room is closed. The flags, the rarity, the spawn area and
 * the mob references are saved, so PostLoad can reattach the handlers and check for release again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Integration;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Environments;
using MidBoss.Graphics.Sprites;
using MidBoss.GUI;
using MidBoss.Items.LootTables;
using MidBoss.Items;

namespace MidBoss.Entities
{
    [Spawnable("Adamantine chest")]
    public class AdamantineChest : StaticObject, IInteractible
    {
        /// <summary>
        /// Spawned mobs are kept as references so they can be written by ToXml and resolved later
        /// through Entity.
        /// </summary>
        private List<EntityReference> mobs;
        private bool used = false;
        private bool roomClosed = false;
        private bool cleared = false;
        private bool failed = false;
        /// <summary>
        /// Set in Use and read by the loot tables in CheckRelease; when it is missing on load, it
        /// falls back to Common.
        /// </summary>
        private ItemRarity rarity;

        public override string GraphicsResource { get { return failed ? "adamantine_chest_locked" : "adamantine_chest"; } }

        public AdamantineChest(long? id = null)
            : base(id)
        { mobs = new List<EntityReference>(); }

        public void Interact()
        {
            // The used guard stops a second prompt after the chest has been accepted once.
            if (World != null && !used)
            {
                var prompt = new SimplePrompt("Do you want to open the chest?", "Yes", "No");
                prompt.OnAccept += (s) => Use();
                Engine.GUI.Add(prompt);
                prompt.ShowDialog(false);
            }
        }

        private void Use()
        {
            used = true;
            CloseRoom(true);
            // With no spawn area, or an empty one, nothing spawns, so CheckRelease below finds no
            // living mob and pays out at once with whatever rarity already holds.
            if (World != null && SpawnArea != null && !SpawnArea.Value.IsEmpty)
            {
                // The hazard budget is one above the world's base, with a 35% chance of one more.
                int hazard = World.BaseHazard + 1;
                if (Random.NextDouble() < 0.35)
                    hazard += 1;
                var spawnAreaPositions = SpawnArea.Value.Positions().ToList();
                // SafeEnumerate is used because blocked positions are removed from this same list
                // inside the loop.
                foreach (var pos in spawnAreaPositions.SafeEnumerate())
                {
                    if (World.HasBlockers(pos.X, pos.Y, 1, 1))
                        spawnAreaPositions.Remove(pos);
                }
                if (spawnAreaPositions.Count > 0)
                {
                    // This local mobs hides the field; the field is reached as this.mobs.
                    var mobs = BaseRoom.QueryValidMobList(hazard);
                    // The boss is the top-hazard entry of the queried list, and no further hazard
                    // filter is applied to it.
                    var mob = mobs.OrderByDescending(m => m.Hazard).FirstOrDefault();
                    if (mob != null)
                    {
                        var pos = spawnAreaPositions[Random.Next(spawnAreaPositions.Count)];
                        spawnAreaPositions.Remove(pos);
                        var boss = (IMobile)Spawner.SpawnEntity(mob, World, pos.X, pos.Y);
                        boss.AggroType = AggressionType.Hostile;
                        boss.Target = Engine.Player.Mobile;
                        boss.Seed = Random.Next();
                        this.mobs.Add(new EntityReference(boss));
                        var previousHazard = boss.Hazard;
                        // The budget drops to the next lower hazard tier in the list. With tiers
                        // 5, 4 and 2 and a boss of 5, it becomes 4.
                        hazard = DecreaseHazardToNextMob(mobs, boss.Hazard);

                        int count = 1;
                        // count starts at 1 for the boss, so there are at most 6 mobs; the loop
                        // also ends when free positions or hazard run out.
                        while (spawnAreaPositions.Count > 0 && hazard > 0 && count < 6)
                        {
                            pos = spawnAreaPositions[Random.Next(spawnAreaPositions.Count)];
                            spawnAreaPositions.Remove(pos);
                            // Takes the strongest candidate at or below the current tier, so the
                            // same tier can repeat.
                            mob = mobs.Where(m => m.Hazard <= hazard).OrderByDescending(m => m.Hazard).FirstOrDefault();
                            if (mob == null)
                                break;
                            boss = (IMobile)Spawner.SpawnEntity(mob, World, pos.X, pos.Y);
                            boss.AggroType = AggressionType.Hostile;
                            boss.Target = Engine.Player.Mobile;
                            boss.Seed = Random.Next();
                            count++;
                            this.mobs.Add(new EntityReference(boss));
                            // From the fourth mob on, each spawn has a 20% chance to end the group
                            // early.
                            if (count > 3 && Random.NextDouble() < 0.2)
                                break;
                            // The tier always drops after two mobs of the same hazard in a row,
                            // and otherwise drops on a coin flip. With tiers 5, 4 and 2, spawning
                            // 4 after the boss may stay at 4, a second 4 forces 2, and after 2 the
                            // result is 0, which ends the loop.
                            if (previousHazard == boss.Hazard || Random.NextDouble() < 0.5)
                                hazard = DecreaseHazardToNextMob(mobs, boss.Hazard);
                            previousHazard = boss.Hazard;
                        }
                        AttachMobEventHandlers();

                        // determine reward
                        var totalHazard = this.mobs.Sum(e => ((IMobile)e.Entity).Hazard);
                        // The ratio is total hazard over base hazard, with a divisor of at least
                        // 1. A base of 3 and a total of 10 give 3.33, which selects Epic.
                        var ratio = (double)totalHazard / (double)Math.Max(1, World.BaseHazard);

                        if (ratio > 4)
                            rarity = ItemRarity.Legendary;
                        else if (ratio > 3)
                            rarity = ItemRarity.Epic;
                        else if (ratio >= 2)
                            rarity = ItemRarity.Rare;
                        else
                            rarity = ItemRarity.Uncommon;
                    }
                }
            }
            // If any spawned mob is alive this returns without effect; otherwise it pays out
            // quietly and reopens the room.
            CheckRelease(false);
            // roomClosed is still true only if some mob is alive, so only then do the mobs fade
            // in; here mobs means the field again.
            if (roomClosed && Engine.Player.Mobile != null)
            {
                foreach (var mob in mobs)
                    mob.Entity.Alpha = 0;

                var duration = TimeSpan.FromSeconds(0.35);
                // Over 0.35 seconds each mob's alpha rises linearly with elapsed time, reaching
                // 0.5 at 0.175 seconds. The chained callback then sets alpha to exactly 1,
                // whatever the last update fraction was.
                var pause = new PauseAction(Engine.Player.Mobile, duration)
                {
                    OnUpdate = t =>
                    {
                        foreach (var mob in mobs)
                            mob.Entity.Alpha = Calc.Lerp(0, 1, (float)t.Divide(duration));
                    },
                    Next = new CallbackAction(Engine.Player.Mobile, (m, a, p) =>
                    {
                        foreach (var mob in mobs)
                            mob.Entity.Alpha = 1;
                    }, null)
                };
                pause.Next._IsNext = true;
                ActiveActions.InsertActive(pause);
            }
        }

        private int DecreaseHazardToNextMob(List<SpawnableEntity> mobs, int hazard)
        {
            // Only strictly lower hazards qualify. It returns 0 when there are none, which stops
            // the spawn loop because that loop needs hazard above 0.
            var nextMob = mobs.Where(m => m.Hazard < hazard).OrderByDescending(m => m.Hazard).FirstOrDefault();
            if (nextMob == null)
                return 0;
            return nextMob.Hazard;
        }

        public override void PostLoad()
        {
            base.PostLoad();
            // Death subscriptions are not written to XML, so they are attached again here. Mobs
            // that died meanwhile are handled by the check that follows.
            AttachMobEventHandlers();
            if (roomClosed)
                CheckRelease(false);
        }


        private void AttachMobEventHandlers()
        {
            if (used)
                foreach (IMobile mob in MobsEntities.Cast<IMobile>())
                {
                    // Skips references that yield no entity.
                    if (mob != null)
                        mob.OnDeath += MobDied;
                }
        }

        protected void MobDied(IMobile target, IMobile source, IEnumerable<IEntity> allSources)
        {
            // Deaths after the room has reopened, for example after a failure, give no reward.
            if (roomClosed)
                CheckRelease(true);
        }

        public void CheckRelease(bool playSound)
        {
            // Any living non-player mob stops the release; entries with no entity count as
            // cleared.
            foreach (IMobile mob in MobsEntities.Cast<IMobile>())
            {
                if (mob != null && !mob.IsDead && !mob.IsPlayer)
                    return;
            }

            // give reward
            var fixedTable = new AdamantineChestFixedTable(rarity);
            var randomTable = new AdamantineChestRandomTable(rarity);
            var random = Entity.GetRandom(this, false);
            // Loot drops beside the chest: one tile right when it faces DownRight, otherwise one
            // tile below.
            var pos = Direction == Direction.DownRight ? new Point(X + 1, Y) : new Point(X, Y + 1);
            // One guaranteed roll from the fixed table at base hazard plus 2, then extra items
            // from the random table at base plus 1.
            Items.Loot.Drop(Items.Loot.Generate(random, fixedTable, 1, World.BaseHazard + 2, true), World, pos.X, pos.Y);
            foreach (var item in Items.Loot.Generate(random, randomTable, 0.25, World.BaseHazard + 1, 3, 0.75, true))
            {
                Items.Loot.Drop(item, World, pos.X, pos.Y);
            }
            // The currency maximum is (base + 2) × 3, and the minimum is base − 6 clamped to
            // between 0 and a third of the maximum. A base of 10 gives 36 and 4; a base of 3 gives
            // 15 and 0.
            var max = (World != null ? World.BaseHazard + 2 : 2) * 3;
            var min = Calc.Clamp((World != null ? World.BaseHazard - 6 : 0), 0, Math.Max(0, max / 3));
            Items.Loot.RollCurrency(this, min, max, 1, 0.3);
            OpenRoom(playSound);
            // cleared makes the Sprite getter show the container open.
            cleared = true;
        }

        public void Failed(bool playSound)
        {
            GameLog.Write("You have failed the arena's test!");
            var sound = Resources.GetSound("sound_evil_whisper");
            if (sound != null)
                sound.Play();
            OpenRoom(playSound);
            // Failure gives no reward; failed switches GraphicsResource to the locked chest, and
            // Sprite is then cleared.
            failed = true;
            this.Sprite = null;
            cleared = true;
        }

        public void OpenRoom(bool playSound)
        {
            OpenClose(true, playSound);
        }

        public void CloseRoom(bool playSound)
        {
            OpenClose(false, playSound);
        }

        /// <summary>
        /// The sound plays first. With a "portcullises" meta entry only those referenced
        /// portcullises are toggled; otherwise every portcullis in a computed rectangle is toggled.
        /// </summary>
        private void OpenClose(bool open, bool playSound)
        {
            if (playSound)
            {
                if (open)
                    Portcullis.PlayOpenSound();
                else
                    Portcullis.PlayCloseSound();
            }
            roomClosed = !open;
            if (Meta.ContainsKey("portcullises"))
            {
                foreach (dynamic portRef in (System.Collections.IEnumerable)Meta["portcullises"])
                {
                    var reference = (EntityReference)portRef;
                    var portcullis = reference.Entity as Portcullis;
                    if (portcullis != null)
                    {
                        if (open)
                            portcullis.Open();
                        else
                            portcullis.Close();
                    }
                }
            }
            else
            {
                Rectangle room;
                if (SpawnArea != null)
                {
                    room = new Rectangle(SpawnArea.Value.Left, SpawnArea.Value.Top, SpawnArea.Value.Width, SpawnArea.Value.Height);
                    // Grows the area by one tile on each side to take in the border tiles around
                    // it.
                    room.Inflate(1, 1);
                }
                else
                {
                    // Falls back to the room grid, whose rooms are RoomSize tiles wide and offset
                    // by 1. With a RoomSize of 10 and X = 15, (14 / 10) × 10 + 1 = 11, covering
                    // tiles 11 to 20.
                    var roomX = ((X - 1) / Engine.RoomSize) * Engine.RoomSize + 1;
                    var roomY = ((Y - 1) / Engine.RoomSize) * Engine.RoomSize + 1;
                    room = new Rectangle(roomX, roomY, Engine.RoomSize, Engine.RoomSize);
                }
                for (int y = room.Top; y < room.Bottom; y++)
                    for (int x = room.Left; x < room.Right; x++)
                    {
                        var tile = World[x, y];
                        foreach (var entity in tile.TileEntities)
                        {
                            var portcullis = entity as Portcullis;
                            if (portcullis != null)
                            {
                                if (open)
                                    portcullis.Open();
                                else
                                    portcullis.Close();
                            }
                        }
                    }
            }
        }

        public override void Update(TimeSpan totalGameTime)
        {
            base.Update(totalGameTime);
            // Failed reopens the room and clears roomClosed, so this fires once.
            if (used && roomClosed && Engine.Player != null && Engine.Player.Mobile != null && SpawnArea != null)
            {
                if (!SpawnArea.Value.Contains(Engine.Player.Mobile.Position))
                    Failed(true);
            }
        }

        /// <summary>
        /// Picks a random visible, unblocked tile in the spawn area using the chest's own random.
        /// If there is none, it uses lit, unblocked tiles in line of sight of the player; it
        /// returns (-1, -1) when there is no world or no candidate.
        /// </summary>
        public Point GetSpawnPos()
        {
            if (World == null)
                return new Point(-1, -1);
            List<Point> spawnCandidates = new List<Point>();
            if (SpawnArea != null)
                for (int y = SpawnArea.Value.Y; y < SpawnArea.Value.Bottom; y++)
                    for (int x = SpawnArea.Value.X; x < SpawnArea.Value.Right; x++)
                    {
                        var pos = new Point(x, y);
                        if (World.IsVisible(pos) && !World.HasBlockers(x, y, 1, 1))
                            spawnCandidates.Add(pos);
                    }
            if (spawnCandidates.Count == 0 && Engine.Player.Mobile != null)
            {
                foreach (var pos in World.LitTiles)
                {
                    if (!World.HasBlockers(pos.X, pos.Y, 1, 1) && World.LineOfSight(Engine.Player.Mobile.Position, pos))
                        spawnCandidates.Add(pos);
                }
            }
            if (spawnCandidates.Count == 0)
                return new Point(-1, -1);
            var random = Entity.GetRandom(this, false);
            return spawnCandidates[random.Next(spawnCandidates.Count)];
        }
        #region XML

        protected override void SaveToXml(XElement xml)
        {
            base.SaveToXml(xml);
            xml.Add(new XAttribute("used", used));
            xml.Add(new XAttribute("roomClosed", roomClosed));
            xml.Add(new XAttribute("cleared", cleared));
            xml.Add(new XAttribute("failed", failed));
            xml.Add(rarity.ToXml("rarity"));
            if (SpawnArea != null)
                xml.Add(SpawnArea.Value.ToXml("spawnArea"));
            xml.Add(mobs.ToXml("mobs"));
        }

        protected override void LoadFromXml(XElement xml)
        {
            base.LoadFromXml(xml);
            used = xml.AttributeToBool("used", false);
            // Missing attributes fall back to the defaults given here for each flag.
            roomClosed = xml.AttributeToBool("roomClosed", true);
            cleared = xml.AttributeToBool("cleared", false);
            failed = xml.AttributeToBool("failed", true);
            rarity = xml.ElementByName("rarity").ToEnum<ItemRarity>(ItemRarity.Common, true);
            SpawnArea = (Rectangle?)xml.ElementByName("spawnArea").ToRectangle();
            mobs = (List<EntityReference>)new List<EntityReference>().FromXml(xml.ElementByName("mobs"));
        }

        #endregion

        #region Properties
        public List<EntityReference> Mobs { get { return mobs; } set { mobs = value; } }

        /// <summary>
        /// References are resolved each time this is enumerated.
        /// </summary>
        public IEnumerable<IEntity> MobsEntities { get { return Mobs.Select(i => i.Entity); } }

        public bool CanInteract { get { return !used; } }

        public bool Used { get { return used; } }

        public Rectangle? SpawnArea { get; set; }

        public override ISprite Sprite
        {
            get
            {
                // Every read sets the container sprite to open only when the chest is cleared and
                // has not failed.
                var value = base.Sprite;
                var c = value as ContainerSprite;
                if (c != null)
                    c.Open = cleared && !failed;
                return value;
            }
            set
            {
                base.Sprite = value;
            }
        }
        #endregion
    }
}
