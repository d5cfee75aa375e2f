/*
 * Abstract base for an equipment bonus tagged with a UniqueBonusType, which does something only
 * when a player-flagged mobile gains or loses it. Equality and the == operators compare the
 * concrete runtime type and SourceID. Merging removes matching bonuses from a list without
 * combining any values. ToXml and FromXml round-trip sourceID, the type element and the
 * unidentified flag, with FromXml filling in this same instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Galsavel.Framework.Xml;
using MidBoss.Entities;

namespace MidBoss.Items
{
    public abstract class EquipmentUniqueBonus : IEquipmentBonus, IXSerializable<EquipmentUniqueBonus>, IXSerializable, IEquatable<EquipmentUniqueBonus>
    {
        private UniqueBonusType type;
        private bool unidentified;

        public EquipmentUniqueBonus()
        {
        }
        public EquipmentUniqueBonus(UniqueBonusType bonusType)
        {
            type = bonusType;
        }

        #region IEquipmentBonus Members

        public long SourceID { get; set; }
        public string Prefix { get { return null; } }
        public string Suffix { get { return null; } }
        public bool Unidentified
        {
            get
            {
                // The stored flag is reported only when the engine tracks unidentified items and
                // there is no player or the player lacks Appraisal. In every other case the bonus
                // reads as identified.
                if (Engine.UnidentifiedItems && (Engine.Player == null || !Engine.Player.Appraisal))
                    return unidentified;
                return false;
            }
            set { unidentified = value; }
        }
        public CurseSeverity Curse { get { return CurseSeverity.None; } }
        /// <summary>
        /// The cost is fixed at 40 and is not tied to the bonus type.
        /// </summary>
        public int Cost { get { return 40; } }
        public int NonCursedCost { get { return Cost; } }
        public bool Named { get { return false; } set { } }
        public bool LatePrefix { get { return false; } }

        public virtual void ApplyTo(IMobile mobile)
        {
            // Bonuses are registered with Engine.Player only, so equipping a non-player mobile
            // changes nothing.
            if (mobile.IsPlayer)
                Engine.Player.AddUniqueBonus(this);
        }
        public virtual void RemoveFrom(IMobile mobile)
        {
            if (mobile.IsPlayer)
                Engine.Player.RemoveUniqueBonus(this);
        }
        public virtual void OnAddToItem(IEquippable equip)
        {
        }
        public virtual void OnRemoveFromItem(IEquippable equip)
        {
        }
        public bool CanMergeWith(IEquipmentBonus bonus)
        {
            EquipmentUniqueBonus eq = bonus as EquipmentUniqueBonus;
            if (eq == null)
                return false;
            // Object.Equals calls the overridden Equals, so another bonus of the same class and
            // SourceID is excluded. The raw unidentified flags are compared, so player appraisal
            // does not affect merging.
            return type == eq.type && !Object.Equals(this, bonus) && GetRawUnidentified() == bonus.GetRawUnidentified();
        }
        public bool MergeWith(IEquipmentBonus bonus)
        {
            // Nothing is combined here: a true result only tells Merge to drop that entry.
            return CanMergeWith(bonus);
        }
        public void Merge(List<IEquipmentBonus> list)
        {
            // The loop walks backwards so RemoveAt never shifts entries not yet visited. For
            // example, with three entries where indices 0 and 2 match, index 2 is removed first,
            // then index 0.
            for (int i = list.Count - 1; i >= 0; i--)
                if (MergeWith(list[i]))
                    list.RemoveAt(i);
        }
        public int CompareTo(params IItem[] items)
        {
            return 0;
        }
        public abstract string Description { get; }
        public override string ToString()
        {
            return Description;
        }
        public void SetCurse(CurseSeverity value, IMobile mobile, bool isEquipped)
        {
        }

        #endregion
        #region IEquatable<EquipmentUniqueBonus> Members

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            EquipmentUniqueBonus eqb = obj as EquipmentUniqueBonus;

            if ((object)eqb == null)
                return false;

            // Only the runtime type and SourceID are compared. Two instances of the same class
            // with the same SourceID are equal even if their type fields differ.
            return eqb.GetType() == this.GetType() && eqb.SourceID == this.SourceID;
        }
        public bool Equals(EquipmentUniqueBonus uniq)
        {
            if ((object)uniq == null) return false;
            return uniq.GetType() == GetType() && uniq.SourceID == SourceID;
        }
        public static bool operator ==(EquipmentUniqueBonus a, EquipmentUniqueBonus b)
        {
            // This also returns true when both sides are null.
            if (Object.ReferenceEquals(a, b))
                return true;

            // Return false if the other obj is null
            if ((object)a == null || (object)b == null)
                return false;

            return a.GetType() == b.GetType() && a.SourceID == b.SourceID;
        }
        public static bool operator !=(EquipmentUniqueBonus a, EquipmentUniqueBonus b)
        {
            return !(a == b);
        }
        public override int GetHashCode()
        {
            return type.Value.GetHashCode();
        }

        #endregion
        #region IXElementSerializable Members

        public System.Xml.Linq.XElement ToXml(string name = null)
        {
            System.Xml.Linq.XElement xml = new System.Xml.Linq.XElement("EquipmentBonus");
            xml.AddNameTo(name);
            xml.AddAssemblyQualifiedName(GetType());
            xml.Add(new XAttribute("sourceID", SourceID));
            xml.Add(type.ToXml("type"));
            // The attribute is written only when true, and FromXml defaults it to false when
            // absent.
            if (unidentified)
                xml.Add(new XAttribute("unidentified", unidentified));
            return xml;
        }
        public EquipmentUniqueBonus FromXml(XElement xml)
        {
            // sourceID is read through .Value, so it must be present, unlike the optional
            // unidentified attribute.
            SourceID = xml.AttributeToLong("sourceID").Value;
            // The type field is replaced by a fresh instance built from the child element named
            // "type".
            type = new UniqueBonusType().FromXml(xml.ElementByName("type"));
            unidentified = xml.AttributeToBool("unidentified", false);

            return this;
        }
        public object FillFromXml(XElement xml)
        {
            return FromXml(xml);
        }

        #endregion
        /// <summary>
        /// Unlike Unidentified, this ignores the player's Appraisal and still respects
        /// Engine.UnidentifiedItems.
        /// </summary>
        public bool GetRawUnidentified() { return Engine.UnidentifiedItems && unidentified; }
        public UniqueBonusType UniqueType { get { return type; } }
    }
}
