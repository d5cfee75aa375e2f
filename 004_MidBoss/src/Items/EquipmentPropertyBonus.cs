/*
 * Defines an abstract bonus that changes a property on the item it is attached to and has no
 * effect on the wearer: ApplyTo, RemoveFrom and SetCurse do nothing. Attaching and detaching go to
 * the subclass hooks AddProperty and RemoveProperty. Merging absorbs another compatible property
 * bonus, and Merge drops each absorbed bonus from a list. The subclass sets the display name at
 * construction and again after loading from XML.
 */
using Galsavel.Framework.Xml;
using MidBoss.Entities;
using System.Xml.Linq;
using System.Collections.Generic;

namespace MidBoss.Items
{
	public abstract class EquipmentPropertyBonus : IEquipmentBonus, IXSerializable<EquipmentPropertyBonus>, IXSerializable
    {
		#region Construction

		/// <summary>
		/// The subclass's SetDisplayName runs before the subclass constructor body, so it sees only
		/// field initializers and the defaults named = true and unidentified = false.
		/// </summary>
		public EquipmentPropertyBonus()
        {
			SetDisplayName();
		}

        #endregion

        #region Methods

        protected abstract void SetDisplayName();
		protected abstract void AddProperty(IEquippable equip);
		protected abstract void RemoveProperty(IEquippable equip);
		protected abstract bool CanMergeWith(EquipmentPropertyBonus bonus);
		protected abstract void MergeWith(EquipmentPropertyBonus bonus);

		public void ApplyTo(IMobile mobile)
        {
		}

        public void RemoveFrom(IMobile mobile)
        {
		}

        public void OnAddToItem(IEquippable equip)
        {
			AddProperty(equip);
        }

        public void OnRemoveFromItem(IEquippable equip)
        {
			RemoveProperty(equip);
        }
        
		public bool CanMergeWith(IEquipmentBonus bonus)
        {
			EquipmentPropertyBonus propBonus = bonus as EquipmentPropertyBonus;
			if (propBonus == null) {
				return false;
			}
			// A bonus never merges with itself, so Merge can be given a list that still holds this
			// instance.
			return !Equals(bonus) && CanMergeWith(propBonus);
		}

		public bool MergeWith(IEquipmentBonus bonus)
        {
			bool retVal = CanMergeWith(bonus);
            if (retVal) {
				// An identified bonus makes the merged one identified too. If UnidentifiedItems is
				// off, both raw values are false and nothing changes.
				if (GetRawUnidentified() && !bonus.GetRawUnidentified()) {
					Unidentified = false;
				}
				MergeWith((EquipmentPropertyBonus)bonus);
			}
			return retVal;
        }

        public void Merge(List<IEquipmentBonus> list)
        {
            // Walking backwards means RemoveAt(i) leaves the indices still to be visited, 0 to
            // i-1, unchanged.
            for (int i = list.Count - 1; i >= 0; i--) {
                if (MergeWith(list[i])) {
                    list.RemoveAt(i);
                }
            }
        }

        public virtual int CompareTo(params IItem[] items) => 0;

        public override string ToString()
        {
            return displayName;
        }

        public void SetCurse(CurseSeverity value, IMobile mobile, bool isEquipped)
        {
        }

        public bool GetRawUnidentified()
        {
			// Unlike Unidentified, this ignores the player's Appraisal, so merging depends on the
			// stored flag rather than on who is looking.
			return Engine.UnidentifiedItems && unidentified;
        }

		#endregion

		#region Properties

		public long SourceID { get; set; }
		protected string displayName;
		protected string prefix;
		public string Prefix => named ? prefix : null;
		protected string suffix;
		public string Suffix => named ? suffix : null;
		protected bool unidentified;

		public bool Unidentified
		{
			get => (Engine.Player != null && Engine.Player.Appraisal) ? false : Engine.UnidentifiedItems && unidentified;
			set => unidentified = value;
		}

		public CurseSeverity Curse => CurseSeverity.None;

		public int Cost => 20;
		public int NonCursedCost => Cost;

		protected bool named = true;
		public bool Named
		{
			get => named;
			set => named = value;
		}

		public virtual bool LatePrefix => false;

		#endregion

		#region IXSerializable

		public XElement ToXml(string name = null)
		{
			var retVal = new XElement("EquipmentBonus");
			retVal.AddNameTo(name);
			retVal.AddAssemblyQualifiedName(this.GetType());
			// Only non-default flags are written, because FromXml falls back to named = true and
			// unidentified = false when they are absent.
			if (!named) {
				retVal.Add(new XAttribute("named", named));
			}
			if (unidentified) {
				retVal.Add(new XAttribute("unidentified", unidentified));
			}
			return retVal;
		}

		public EquipmentPropertyBonus FromXml(XElement xml)
		{
			named = xml.AttributeToBool("named", true);
			unidentified = xml.AttributeToBool("unidentified", false);
			// This is recomputed because the loaded named flag may differ from the one used in the
			// constructor.
			SetDisplayName();
			return this;
		}

        public object FillFromXml(XElement xml) => FromXml(xml);

        #endregion
    }
}
