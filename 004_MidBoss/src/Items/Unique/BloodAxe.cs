/*
 * Unique two-handed axe whose special effect is carried by a nested bonus type that supplies only
 * its description here. GenerateBonuses rolls ordinary two-handed axe weapon bonuses at Epic
 * rarity from this item's random source. It adds the unique bonus under Legendary with the same
 * identification flag, then assigns the collection to the item.
 */
using System;

using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Xml;

using MidBoss.Entities;
using MidBoss.Items;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique {
    [Spawnable("Blood Axe")]
    public class BloodAxe : BaseTwoHandedAxe, IBonusGenerator {
        /// <summary>
        /// Tied to UniqueBonusType.BloodAxe. It adds only the tooltip description over its base.
        /// </summary>
        public class UniqueBonus : EquipmentUniqueBonus {
            public UniqueBonus()
                : base(UniqueBonusType.BloodAxe) {
            }
            public override string Description {
                get {
                    return "Blood Axe gives Regeneration buff upon dealing damage to creatures.";
                }
            }
        }

        public override ItemRarity BaseRarity {
			get {
				return ItemRarity.Unique;
			}
		}
        
		public override string GraphicsResource {
			get {
				return "item_map_blood_axe";
			}
		}

		public override string InventoryGraphicsResource {
			get {
				return "item_inv_blood_axe";
			}
		}

		public BloodAxe(long? id = null)
			: base(id) {
		}

        public void GenerateBonuses(int hazard, bool unidentified, bool cursed) {
            Random random = Entity.GetRandom(this);
            ItemBonusCollection bonuses = ItemFactory.CreateWeaponBonuses(random, EquipmentType.TwoHandedAxe, ItemRarity.Epic, hazard, unidentified, cursed);
            // The unique bonus is added on top of the Epic roll rather than replacing any of it.
            bonuses.Add(ItemRarity.Legendary, new UniqueBonus() { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses, this);
        }
    }
}
