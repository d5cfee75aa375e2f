/*
 * Unique leather armor whose special effect is carried by a nested bonus type that supplies only
 * its description here. GenerateBonuses rolls ordinary leather armor bonuses at Epic rarity from
 * this item's random source. It appends the unique bonus under Legendary with the same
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
    [Spawnable("Bone Armor")]
    public class BoneArmor : BaseLeatherArmor, IBonusGenerator {
        /// <summary>
        /// Tied to UniqueBonusType.BoneArmor. It adds only the tooltip description over its base.
        /// </summary>
        public class UniqueBonus : EquipmentUniqueBonus {
            public UniqueBonus()
                : base(UniqueBonusType.BoneArmor) {
            }
            public override string Description {
                get {
                    return "Bone Armor doubles your chance to reanimate upon death when you have the Reanimate ability, and you revive with twice as much health.";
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
				return "item_map_bone_armor";
			}
		}

		public override string InventoryGraphicsResource {
			get {
				return "item_inv_bone_armor";
			}
		}

		public BoneArmor(long? id = null)
			: base(id) {
		}

        public void GenerateBonuses(int hazard, bool unidentified, bool cursed) {
            Random random = Entity.GetRandom(this);
            ItemBonusCollection bonuses = ItemFactory.CreateArmorBonuses(random, ItemRarity.Epic, hazard, unidentified, cursed, ArmorType.Leather);
            // The unique bonus is appended after the Epic roll and shares its unidentified flag.
            bonuses.Add(ItemRarity.Legendary, new UniqueBonus() { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses, this);
        }
    }
}
