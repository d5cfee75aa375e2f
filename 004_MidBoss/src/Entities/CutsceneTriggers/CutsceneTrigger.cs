/*
 * Defines five spawnable cutscene triggers, each registered under a string key by the Spawnable
 * attribute. Each one reports a fixed or derived CutsceneType. When Trigger is called, each starts
 * its scene through Scenes and calls the base Trigger(true). FinalBossTrigger and
 * HoldTheLineTrigger carry extra fields, which they add to or read from the XML element before
 * passing the same element to the base class.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using MidBoss.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Convo;
using Galsavel.Framework.Xna;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.AI;


namespace MidBoss.Entities.CutsceneTriggers
{
    [Spawnable("Cutscene.FinalBoss")]
    public class FinalBossTrigger : CutsceneTrigger
    {
        /// <summary>
        /// Point passed to the final boss scene as its destination, saved as the "destination"
        /// element.
        /// </summary>
        private Point destination;

        public FinalBossTrigger(long? id = new long?())
            : base(id)
        {
        }

        public override void Trigger()
        {
            // Collects the positions of every final boss trigger in the world's entity table,
            // which the scene receives as entry points.
            var entryPoints = new List<Point>();

            foreach (var entity in this.World.Entities.Values)
            {
                var cutsceneTrigger = entity as CutsceneTrigger;
                if (cutsceneTrigger == null)
                    continue;

                // Matching is by CutsceneType rather than by class, so any trigger that reports
                // FinalBoss adds its position.
                if (cutsceneTrigger.CutsceneType == this.CutsceneType)
                    entryPoints.Add(cutsceneTrigger.Position);
            }

            Scenes.FinalBossPre(this.World, Destination, entryPoints);

            base.Trigger(true);
        }

        public override CutsceneType CutsceneType
        {
            get { return CutsceneType.FinalBoss; }
        }


        protected override void SaveToXml(XElement xml)
        {
            // Subclass data is added before the base class writes its own elements into the same
            // element.
            xml.Add(destination.ToXml("destination"));
            base.SaveToXml(xml);
        }

        protected override void LoadFromXml(XElement xml)
        {
            // Point.Zero is the default given to ToPoint for this element.
            destination = xml.ElementByName("destination").ToPoint(Point.Zero);
            base.LoadFromXml(xml);
        }

        public Point Destination
        {
            get { return destination; }
            set { destination = value; }
        }
    }

    [Spawnable("Cutscene.ScaredSkeleton")]
    public class ScaredSkeletonTrigger : CutsceneTrigger
    {
        public ScaredSkeletonTrigger(long? id = new long?())
            : base(id)
        {
        }

        public override void Trigger()
        {
            Scenes.ScaredSkeleton();
            base.Trigger(true);
        }

        public override CutsceneType CutsceneType
        {
            get { return CutsceneType.ScaredSkeleton; }
        }
    }

    [Spawnable("Cutscene.HoldTheLine")]
    public class HoldTheLineTrigger : CutsceneTrigger
    {
        /// <summary>
        /// Chooses which hold-the-line scene plays, and also decides the reported CutsceneType.
        /// </summary>
        private int sceneIndex;

        private Rectangle sceneArea;

        public HoldTheLineTrigger(long? id = new long?())
            : base(id)
        {
        }

        public override void Trigger()
        {
            Scenes.HoldTheLine(this.SceneIndex, this.SceneArea);
            base.Trigger(true);
        }

        protected override void SaveToXml(XElement xml)
        {
            xml.Add(sceneIndex.ToXml("sceneIndex"));
            xml.Add(sceneArea.ToXml("sceneArea"));
            base.SaveToXml(xml);
        }

        protected override void LoadFromXml(XElement xml)
        {
            sceneIndex = xml.ElementByName("sceneIndex").ToInt(0);
            // The defaults given to the readers are 0 and Rectangle.Empty, which select the first
            // scene with an empty area.
            sceneArea = xml.ElementByName("sceneArea").ToRectangle(Rectangle.Empty);
            base.LoadFromXml(xml);
        }

        public override CutsceneType CutsceneType
        {
            // Only index 0 maps to HoldTheLine1; 1, 2 or a negative index such as -1 all map to
            // HoldTheLine2.
            get { return this.SceneIndex != 0 ? CutsceneType.HoldTheLine2 : CutsceneType.HoldTheLine1; }
        }

        public int SceneIndex
        {
            get { return this.sceneIndex; }
            set { this.sceneIndex = value; }
        }

        public Rectangle SceneArea
        {
            get { return this.sceneArea; }
            set { this.sceneArea = value; }
        }
    }

    [Spawnable("Cutscene.MerchantCongrats")]
    public class MerchantCongratsTrigger : CutsceneTrigger
    {
        public MerchantCongratsTrigger(long? id = new long?())
            : base(id)
        {
        }

        public override void Trigger()
        {
            // Unlike the other triggers, this one calls the base Trigger(true) before starting its
            // scene.
            base.Trigger(true);
            // Target is not declared in this class, so it comes from the base CutsceneTrigger.
            Scenes.MerchantCongrats(this.World, Target);
        }

        public override CutsceneType CutsceneType
        {
            get { return CutsceneType.CatMerchantEpilogue; }
        }
    }

    [Spawnable("Cutscene.LichLords")]
    public class LichLordsTrigger : CutsceneTrigger
    {
        public LichLordsTrigger(long? id = new long?())
            : base(id)
        {
        }

        public override void Trigger()
        {
            Scenes.LichLords();
            base.Trigger(true);
        }

        public override CutsceneType CutsceneType
        {
            get { return CutsceneType.LichLords; }
        }
    }
}
