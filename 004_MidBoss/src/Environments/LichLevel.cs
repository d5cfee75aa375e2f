/*
 * Tracks lich lord entities as they are registered and reacts to their activation and death
 * events. An in-order activation activates only that lord. An out-of-order activation runs all
 * three stages in order, and each stage activates its lord, opens that room's portcullises and
 * sends the room's mobiles toward the player. When no lich lord among the level's entities is left
 * alive, the final portcullises open. The audience location is saved and loaded with the base
 * level's XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Xml;
using Microsoft.Xna.Framework;
using MidBoss.Entities;

namespace MidBoss.Environments
{
    public class LichLevel : Level
    {
        /// <summary>
        /// Filled by RegisterEntity and searched by StartStage, while the death check counts over
        /// Entities instead.
        /// </summary>
        List<LichLord> lichLords = new List<LichLord>();

        public Point AudienceLoc { get; set; }

        public LichLevel(int floor) : base(floor) { }
        public LichLevel(int floor, int width, int height, int roomWidth, int roomHeight, int? seed = null)
            : base(floor, width, height, roomWidth, roomHeight, seed) { }

        public enum Stage { Fool, General, Monarch }

        public override void RegisterEntity(IEntity ent, bool hasPosition = true)
        {
            base.RegisterEntity(ent, hasPosition);

            var lord = ent as LichLord;
            if (lord != null)
            {
                lichLords.Add(lord);
                lord.OnActivate += lichLord_OnActivate;
                lord.OnDeath += lichLord_OnDeath;
            }
        }

        void lichLord_OnDeath(IMobile mobile, IMobile killedBy, IEnumerable<IEntity> allSources = null)
        {
            // The exit opens on the death that brings this count to zero.
            var living = Entities.Values.Where(e => e is LichLord && !((LichLord)e).IsDead).Count();
            if (living == 0)
            {
                OpenExit();
            }
        }

        void lichLord_OnActivate(LichLord entity, bool outOfOrder)
        {
            // A stage whose lord is missing or already activated returns without effect, so only
            // the remaining rooms open.
            if (outOfOrder)
            {
                StartStage(Stage.Fool);
                StartStage(Stage.General);
                StartStage(Stage.Monarch);
            }
            else
            {
                // No portcullis opens on this path.
                entity.Activate();
            }
        }

        public void StartStage(Stage stage)
        {
            switch (stage)
            {
                case Stage.Fool:
                    // Uses the first TheFool in registration order, so a repeated call for an
                    // activated lord does nothing; for example, Stage.General later opens the
                    // portcullises whose "room" meta is 2.
                    var fool = lichLords.Where(lich => lich is TheFool).Select(lich => (TheFool)lich).FirstOrDefault();
                    if (fool == null || fool.Activated)
                        return;
                    else
                    {
                        fool.Activate(false);
                        OpenPortcullises(1);
                    }
                    break;
                case Stage.General:
                    var general = lichLords.Where(lich => lich is TheGeneral).Select(lich => (TheGeneral)lich).FirstOrDefault();
                    if (general == null || general.Activated)
                        return;
                    else
                    {
                        general.Activate(false);
                        OpenPortcullises(2);
                    }
                    break;
                case Stage.Monarch:
                    var monarch = lichLords.Where(lich => lich is TheMonarch).Select(lich => (TheMonarch)lich).FirstOrDefault();
                    if (monarch == null || monarch.Activated)
                        return;
                    else
                    {
                        monarch.Activate(false);
                        OpenPortcullises(3);
                    }
                    break;
            }
        }

        public void OpenExit()
        {
            // Equals compares boxed values, so the "final" meta must hold the boolean true and not
            // a string. The sound plays even when nothing matched.
            var portcullises = FindEntities(typeof(Portcullis)).Where(p => Equals(p.Meta["final"], true) && p is Portcullis).Select(p => (Portcullis)p).ToList();
            foreach (var port in portcullises)
                port.Open();
            Portcullis.PlayOpenSound();
        }

        public void OpenPortcullises(int roomNumber)
        {
            // The "room" meta must hold an int equal to roomNumber.
            var portcullises = FindEntities(typeof(Portcullis)).Where(p => Equals(p.Meta["room"], roomNumber) && p is Portcullis).Select(p => (Portcullis)p).ToList();
            foreach (var port in portcullises)
                port.Open();
            Portcullis.PlayOpenSound();
            var onlyVisible = false;
            var returnToPlayer = true;
            // Reads a Meta key built from the room number, such as "room2Tiles" for room 2. Each
            // mobile found gets the player as target and the player's current position as
            // destination.
            foreach (var thing in GetMobiles(onlyVisible, returnToPlayer, (IEnumerable<Point>)Meta["room" + roomNumber + "Tiles"]))
            {
                thing.Target = Engine.Player.Mobile;
                thing.Destination = Engine.Player.Mobile.Position;
            }

        }

        public override System.Xml.Linq.XElement Save()
        {
            var ret = base.Save();
            ret.Add(AudienceLoc.ToXml("audienceLoc"));
            return ret;
        }

        public override void Load(System.Xml.Linq.XElement xml)
        {
            base.Load(xml);
            // Reads back the element that Save wrote under "audienceLoc".
            AudienceLoc = default(Point).FromXml(xml.ElementByName("audienceLoc"));
        }
    }
}
