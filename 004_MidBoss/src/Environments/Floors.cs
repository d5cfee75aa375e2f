/*
 * Runs a boss level's two hold-the-line encounters and its respawn placement, keeping state in
 * Meta: "holdTheLineMobs0"/"holdTheLineMobs1" hold lists of mob IDs, and
 * "htl0complete"/"htl1complete" record which gates have opened. Registering an entity hooks a
 * death handler when its ID is in either list. Each death shrinks that list, and an empty list
 * opens a portcullis. Save prunes stale IDs and opens gates for emptied lists before serialising.
 * On respawn, the fire portal's destination is re-rolled near the chimera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Environments
{
    public class BossFloor : Level
    {
        /// <summary>
        /// A setup procedure to prepare the level for a boss fight. This procedure should be called as the level is created.
        /// </summary>
        public BossFloor(int floor)
            : base(floor)
        {
            // Only this constructor hooks OnRespawn; levels built with the sized constructor get
            // no respawn placement.
            OnRespawn += BossFloor_OnRespawn;
        }

        void BossFloor_OnRespawn()
        {
            //if we respawn to a boss floor (via a checkpoint on the way down, and then death on this floor),
            //the player and chimera are both re-instantiated. the former will instantiate to the player start for that level
            //(set by scene editor), however, we want the chimera to spawn in a random local location. this behavior isn't
            //easily duplicated in the editor, so we do it here.
            if (Meta.ContainsKey("respawnArea") && Meta["respawnArea"] is Rectangle?)
            {
                var area = ((Rectangle?)Meta["respawnArea"]).Value;
                var c = FindEntity(typeof(Chimera)) as Chimera;
                if (c == null) return;

                var p = FindEntity(typeof(FirePortal)) as FirePortal;
                if (p == null) return;

                if (Engine.Player == null || Engine.Player.Mobile == null) return;
                var random = Engine.Player.Mobile.Random;

                var spots = new List<Point>();
                for (var y = area.Y; y < area.Bottom; y++)
                {
                    for (var x = area.X; x < area.Right; x++)
                    {
                        var t = this[x, y];
                        if (t.IsWalkable && !HasBlockers(x, y, 1, 1))
                        {
                            // Euclidean distance from the chimera, e.g. chimera at (10,10): tile
                            // (13,14) gives 5 and qualifies, (10,12) gives 2 and is rejected.
                            var dist = (new Vector2(c.X - x, c.Y - y)).Length();
                            if (dist >= 3 && dist <= 5)
                                spots.Add(new Point(x, y));
                        }
                    }
                }
                if (spots.Count > 0)
                {
                    // Draws from the player mobile's Random, so the pick comes from that generator
                    // rather than a fresh one.
                    p.Destination = spots[random.Next(spots.Count)];
                }
                else
                {
                    //this one is risky, because we don't know definitively that it will spawn out of line-of-sight
                    //of where the chimera will land on the boss level
                    spots = new List<Point>();
                    // Fallback accepts any walkable, unblocked tile in the area; if none exist the
                    // destination stays as it was.
                    for (var y = area.Y; y < area.Bottom; y++)
                    {
                        for (var x = area.X; x < area.Right; x++)
                        {
                            if (this[x, y].IsWalkable && !HasBlockers(x, y, 1, 1))
                                spots.Add(new Point(x, y));
                        }
                    }

                    if (spots.Count > 0) p.Destination = spots[random.Next(spots.Count)];
                }
            }
        }

        public BossFloor(int floor, int width, int height, int roomWidth, int roomHeight, int? seed = null)
            : base(floor, width, height, roomWidth, roomHeight, seed)
        {

        }

        public override System.Xml.Linq.XElement Save()
        {
            // Covers encounters 0 and 1.
            for (var j = 0; j <= 1; j++)
            {
                if (!Meta.ContainsKey("holdTheLineMobs" + j) || Meta["holdTheLineMobs" + j] == null)
                {
                    // A missing or null mob list counts as an encounter already cleared, so its
                    // gate opens unless the completion flag is set.
                    if (!Meta.ContainsKey("htl" + j + "complete") || Meta["htl" + j + "complete"] == false)
                        mob_OnDeath(null, j);
                }
                else
                {
                    var mobs = (List<long>)Meta["holdTheLineMobs" + j];
                    foreach (var id in mobs.SafeEnumerate())
                    {
                        // IDs are dropped when the entity no longer exists, isn't mobile, or is a
                        // player, minion or dead.
                        if (!Entities.ContainsKey(id)) mobs.Remove(id);
                        else
                        {
                            var mob = Entities[id] as IMobile;
                            if (mob == null || mob.IsPlayer || mob.IsMinion || mob.IsDead) mobs.Remove(id);
                        }
                    }
                    // Pruning can empty a list whose last deaths raised no event, so the gate is
                    // opened here instead.
                    if (mobs.Count == 0)
                    {
                        if (!Meta.ContainsKey("htl" + j + "complete") || Meta["htl" + j + "complete"] == false)
                            mob_OnDeath(null, j);
                    }
                }
            }

            // Serialised after pruning, so the saved lists hold only living hold-the-line mobs.
            return base.Save();
        }

        public override void RegisterEntity(IEntity ent, bool hasPosition = true)
        {
            base.RegisterEntity(ent, hasPosition);

            // Runs after base registration, for every entity registered on this floor.
            AttachHTLDeathHandler(ent);
        }

        public void AttachHTLDeathHandler(IEntity ent)
        {
            var isHoldTheLineMob = (Meta.ContainsKey("holdTheLineMobs0") && Meta["holdTheLineMobs0"].Contains(ent.ID))
                || (Meta.ContainsKey("holdTheLineMobs1") && Meta["holdTheLineMobs1"].Contains(ent.ID));

            if (isHoldTheLineMob && ent is IMobile)
            {
                var mob = (IMobile)ent;
                // An ID found in list 0 is assigned to encounter 0 even if list 1 also holds it.
                int index = Meta["holdTheLineMobs0"].Contains(ent.ID) ? 0 : 1;

                mob.OnDeath += (_mob, _killedBy, _allSources) =>
                {
                    // The lambda captures index, so each mob reports to its own encounter.
                    mob_OnDeath(_mob, index);
                };
            }
        }

        void mob_OnDeath(IMobile mobile, int htlIndex)
        {
            var k = "holdTheLineMobs" + htlIndex;

            bool allGone;
            // With no list stored, the encounter is treated as finished.
            if (!Meta.ContainsKey(k))
            {
                allGone = true;
            }
            else
            {
                // Save passes null, which skips removal and only re-checks the count.
                if (mobile != null) Meta[k].Remove(mobile.ID);
                allGone = Meta[k].Count == 0;
            }

            if (allGone)
            {
                // Scans only the centre column (e.g. TileWidth 21 gives x = 10) from the bottom
                // row upward, so the closed portcullis with the largest row is opened first.
                for (var y = TileHeight - 1; y >= 0; y--)
                {
                    var x = TileWidth / 2;
                    var tile = this[x, y];
                    if (tile.Type == TileType.ClosedPortcullis)
                    {
                        var p = this[x, y].Entities.Where(e => e is Portcullis).Select(e => (Portcullis)e).FirstOrDefault();
                        if (p != null && p.Closed)
                        {
                            // Marks only this encounter complete and opens one gate, then stops.
                            Meta["htl" + htlIndex + "complete"] = true;
                            p.Open();
                            Portcullis.PlayOpenSound();
                            return;
                        }
                    }
                }

                // No closed portcullis in the centre column: both encounters are marked complete
                // and every closed portcullis lacking the "bossPortcullis" meta key opens, with
                // the sound played once.
                Meta["htl0complete"] = true;
                Meta["htl1complete"] = true;
                Portcullis.PlayOpenSound();
                foreach (var p in FindEntities(typeof(Portcullis)))
                {
                    var port = p as Portcullis;
                    if (port != null && port.Closed && !port.Meta.ContainsKey("bossPortcullis")) port.Open();
                }
            }
        }
    }
}
