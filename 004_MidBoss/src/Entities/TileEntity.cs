/*
 * Base for tile-bound entities that do not block movement by default and may expire. Each carries
 * a remaining duration, starting at BaseDuration, and a reference to the mobile that placed it.
 * The move-onto, move-off and tick hooks are empty for subclasses to fill in, and expiry despawns
 * the entity. Saving writes the duration only when Expires is true and the source only when it
 * resolves to an entity. Loading falls back to BaseDuration when no duration was stored.
 */
using System.Xml.Linq;

using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using MidBoss.Graphics.Sprites;

namespace MidBoss.Entities
{
    [Saved]
    public abstract class TileEntity : StaticObject, ITileEntity
    {
        /// <summary>
        /// Marked unsaved because SaveToXml writes these fields and LoadFromXml reads them back by
        /// hand.
        /// </summary>
        [Unsaved]
        private float duration;
        [Unsaved]
        private EntityReference source;

        public virtual bool IsFloor { get { return false; } }

        public override bool Palettized { get { return false; } }

        public override bool FogOfWar { get { return false; } }

        public virtual bool Expires { get { return false; } }

        public override bool BlocksMovement { get { return false; } }

        public virtual float BaseDuration { get { return 5; } }

        public float Duration { get { return this.duration; } set { this.duration = value; } }

        /// <summary>
        /// Yields null when the referenced entity is not an IMobile.
        /// </summary>
        public IMobile Source { get { return source.Entity as IMobile; } set { SetSource(value); } }

        public TileEntity(long? id = null)
            : base(id)
        {
            // BaseDuration is virtual, so a subclass override runs before that subclass's
            // constructor body and must not rely on its own fields.
            duration = BaseDuration;
        }

        #region Game Data

        public virtual void OnMoveOnto(IEntity entity)
        {}

        public virtual void OnMoveOff(IEntity entity)
        {}

        public virtual void Expired() { Despawn(); }

        public virtual void Tick(IMobile current) { }

        public virtual void SetSource(IMobile source)
        {
            this.source = new EntityReference(source);
        }

        #endregion

        #region Serialization

        protected override void SaveToXml(XElement xml)
        {
            if (this.Expires)
                xml.Add(this.duration.ToXml("duration"));
            if (this.source.Entity != null)
                xml.Add(this.source.ToXml("source"));
            base.SaveToXml(xml);
        }

        protected override void LoadFromXml(XElement xml)
        {
            // Resetting first means an element saved while Expires was false, and so without a
            // duration, loads with BaseDuration (5 unless overridden) rather than a leftover
            // value.
            this.duration = BaseDuration;
            var attr = xml.ElementByName("duration");
            if (attr != null)
                this.duration = attr.ToFloat();
            attr = xml.ElementByName("source");
            if (attr != null)
                this.source = this.source.FromXml(attr);
            base.LoadFromXml(xml);
        }

        public override XElement ToAutoXml(XElement xml = null)
        {
            // Callers that pass no element get a new "TileEntity" element, which the base class
            // then fills.
            if (xml == null)
                xml = new XElement("TileEntity");
            base.ToAutoXml(xml);
            return xml;
        }

        public override void FromAutoXml(XElement xml)
        {
            foreach (var attr in xml.Elements())
            {
                var name = attr.GetNameAttribute();
                if (string.IsNullOrEmpty(name))
                    continue;
            }
            base.FromAutoXml(xml);
        }
        #endregion
    }
}
