/*
 * Holds an equipment bonus made of a physical and a magical damage-reduction amount, and lets
 * items merge, compare, display and save it. Merging adds another bonus's two amounts into this
 * one. Comparison scans each item's bonuses of the same kind and reports whether this bonus is
 * better, worse, or mixed against them. The unidentified flag is combined with engine and player
 * state on every read, and the raw field is what gets saved to XML.
 */
using MidBoss.Entities;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Xml;
using System.Xml.Linq;

namespace MidBoss.Items
{
    public class EquipmentDRBonus : IEquipmentBonus, IXSerializable<EquipmentDRBonus>, IXSerializable
    {
        public EquipmentDRBonus()
        {
        }

        public EquipmentDRBonus(int physical, int magical)
        {
            physDR = physical;
            magDR = magical;
        }

        public long SourceID { get; set; }

        private int physDR;
        public int PhysDR { get => physDR; set => physDR = value; }

        private int magDR;
        public int MagDR { get => magDR; set => magDR = value; }

        private bool unidentified;
        /// <summary>
        /// Reads as false whenever the player has Appraisal; otherwise the stored flag counts only
        /// while Engine.UnidentifiedItems is on.
        /// </summary>
        public bool Unidentified
        {
            get => (Engine.Player != null && Engine.Player.Appraisal) ? false : Engine.UnidentifiedItems && unidentified;
            set => unidentified = value;
        }

        public string Prefix => null;

        public string Suffix => null;

        public CurseSeverity Curse => CurseSeverity.None;

        /// <summary>
        /// Integer division of the summed amounts: physical 10 and magical 5 give 15 / 4 = 3.
        /// </summary>
        public int Cost => (physDR + magDR) / 4;
        public int NonCursedCost => Cost;

        public bool Named
        {
            get => false;
            set { }
        }

        public bool LatePrefix => false;

        public void ApplyTo(IMobile mobile)
        {
        }

        public void RemoveFrom(IMobile mobile)
        {
        }

        public void OnAddToItem(IEquippable equip)
        {
        }

        public void OnRemoveFromItem(IEquippable equip)
        {
        }

        /// <summary>
        /// Any other EquipmentDRBonus can merge. Equals is not overridden, so only this same
        /// instance is refused, which stops a bonus from doubling itself.
        /// </summary>
        public bool CanMergeWith(IEquipmentBonus bonus)
        {
            EquipmentDRBonus weapBonus = bonus as EquipmentDRBonus;
            if (weapBonus == null) {
                return false;
            }
            return !Equals(bonus);
        }

        public bool MergeWith(IEquipmentBonus bonus)
        {
            bool retVal = CanMergeWith(bonus);
            if (retVal) {
                // Compares the raw flags, not Unidentified, so Appraisal does not hide the
                // difference; merging an identified bonus into an unidentified one makes the
                // result identified.
                if (GetRawUnidentified() && !bonus.GetRawUnidentified()) {
                    Unidentified = false;
                }
                physDR += ((EquipmentDRBonus)bonus).physDR;
                magDR += ((EquipmentDRBonus)bonus).magDR;
            }
            return retVal;
        }

        /// <summary>
        /// Walks backward so that RemoveAt never shifts an entry that has not been visited yet.
        /// Each merged entry is summed into this bonus and dropped from the list.
        /// </summary>
        public void Merge(List<IEquipmentBonus> list)
        {
            for (int i = list.Count - 1; i >= 0; i--) {
                if (MergeWith(list[i])) {
                    list.RemoveAt(i);
                }
            }
        }

        private IEnumerable<EquipmentDRBonus> GetMatchingBonuses(IEquippable item, bool obfuscated = true)
        {
            foreach (IEquipmentBonus bonus in item.Bonuses) {
                EquipmentDRBonus defBonus = bonus as EquipmentDRBonus;
                if (defBonus != null) {
                    if (obfuscated) {
                        if (!defBonus.Unidentified) {
                            yield return defBonus;
                        }
                    }
                    else {
                        yield return defBonus;
                    }
                }
            }
        }

        public int CompareTo(params IItem[] items) => CompareTo(items.Where(i => i is IEquippable).Select(i => (IEquippable)i).ToArray());

        public int CompareTo(params IEquippable[] items) => CompareTo(true, true, items);
        public int CompareTo(bool phys, bool mag, params IItem[] items) => CompareTo(phys, mag, items.Where(i => i is IEquippable).Select(i => (IEquippable)i).ToArray());

        /// <summary>
        /// Returns 0 for no items, and 1 when none of the items carries a visible matching bonus.
        /// Otherwise it returns 1 if every difference is better or equal with at least one better,
        /// -1 in the mirror case, and 0 for mixed or all-equal results. Example: this bonus has
        /// physical 10 and an item's bonus has physical 5, so the difference is 5, hasBetter is
        /// set, and the result is 1.
        /// </summary>
        public int CompareTo(bool phys, bool mag, params IEquippable[] items)
        {
            if (items == null || items.Length == 0) {
                return 0;
            }
            bool found = false;
            bool? hasBetter = null;
            bool? hasWorse = null;
            for (int i = 0; i < items.Length; i++) {
                foreach (EquipmentDRBonus attrBonus in GetMatchingBonuses(items[i])) {
                    int compResult = CompareTo(attrBonus, phys, mag);
                    if (compResult > 0) {
                        hasBetter = true;
                    }
                    else if (compResult < 0) {
                        hasWorse = true;
                    }
                    found = true;
                }
            }

            if (!found)
                return 1;
            if (hasBetter.HasValue && hasWorse.HasValue) {
                return 0;
            }
            else if (hasBetter.HasValue) {
                return 1;
            }
            else if (hasWorse.HasValue) {
                return -1;
            }
            else {
                return 0;
            }
        }

        /// <summary>
        /// With both flags, the summed amounts are compared. With only phys, the physical amounts
        /// are compared. Any other combination, including neither flag, falls through to magical.
        /// </summary>
        private int CompareTo(EquipmentDRBonus bonus, bool phys, bool mag)
        {
            if (bonus == null) {
                return 1;
            }
            else {
                if (phys) {
                    if (mag) {
                        return (physDR + magDR) - (bonus.physDR + bonus.magDR);
                    }
                }
                if (phys) {
                    return physDR - bonus.physDR;
                }
                return magDR - bonus.magDR;
            }
        }

        public override string ToString()
        {
            // Each amount is taken as percentage points, divided by 100 and formatted with no
            // decimals. A part is left empty when its amount is not positive.
            string phys = physDR > 0 ? MidBoss.FloatExtensions.ToPercentage(physDR / 100d, 0, false) + " " + Combat.BaseAttack.DamageTypeToString(Combat.DamageType.Physical, false) : "";
            string mag = magDR > 0 ? MidBoss.FloatExtensions.ToPercentage(magDR / 100d, 0, false) + " " + Combat.BaseAttack.DamageTypeToString(Combat.DamageType.Magical, false) : "";
            // The separator appears only when both parts are present.
            return "Dmg Reduction: " + phys + ((phys != "" && mag != "") ? " / " : "") + mag;
        }

        public void SetCurse(CurseSeverity value, IMobile mobile, bool isEquipped)
        {
        }

        public bool GetRawUnidentified()
        {
            return Engine.UnidentifiedItems && unidentified;
        }

        #region IXSerializable

        public XElement ToXml(string name = null)
        {
            var retVal = new XElement("EquipmentBonus");
            retVal.AddNameTo(name);
            retVal.AddAssemblyQualifiedName(this.GetType());
            retVal.Add(new XAttribute("physDR", physDR));
            retVal.Add(new XAttribute("magDR", magDR));
            // The attribute is written only when set, and FromXml reads a missing attribute back
            // as false.
            if (unidentified) {
                retVal.Add(new XAttribute("unidentified", unidentified));
            }
            return retVal;
        }

        /// <summary>
        /// Missing amounts load as 0. The method returns this instance so that the untyped
        /// FillFromXml can hand back the same object.
        /// </summary>
        public EquipmentDRBonus FromXml(XElement xml)
        {
            physDR = xml.AttributeToInt("physDR", 0);
            magDR = xml.AttributeToInt("magDR", 0);
            unidentified = xml.AttributeToBool("unidentified", false);
            return this;
        }

        public object FillFromXml(XElement xml) => FromXml(xml);

        #endregion
    }
}
