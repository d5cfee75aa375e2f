/*
 * Unique one-handed axe whose nested bonus type holds a fixed 0.5 multiplier and builds its
 * description from it. GenerateBonuses rolls ordinary Axe weapon bonuses at Epic rarity from this
 * item's random source. It then removes every Epic bonus and puts the unique bonus in that rarity
 * slot instead of adding it under Legendary. The collection is then assigned to the item.
 */
using System;

using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Xml;

using MidBoss.Entities;
using MidBoss.Items;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique {
    [Spawnable("Cold Iron Cleaver")]
    public class ColdIronCleaver : BaseAxe, IBonusGenerator {
        public class UniqueBonus : EquipmentUniqueBonus {
            public UniqueBonus()
                : base(UniqueBonusType.ColdIronCleaver) {
            }
            /// <summary>
            /// Constant 0.5 that is formatted into the description text.
            /// </summary>
            public double Multiplier {
                get {
                    return 0.5;
                }
            }
            public override string Description {
                get {
                    return "Cold Iron Cleaver deals " + Multiplier.ToPercentage(0, true) + " damage to Magical creatures.";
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
				return "item_map_cold_iron_cleaver";
			}
		}

		public override string InventoryGraphicsResource {
			get {
				return "item_inv_cold_iron_cleaver";
			}
		}

		public ColdIronCleaver(long? id = null)
			: base(id) {
		}

        public void GenerateBonuses(int hazard, bool unidentified, bool cursed) {
            Random random = Entity.GetRandom(this);
            ItemBonusCollection bonuses = ItemFactory.CreateWeaponBonuses(random, EquipmentType.Axe, ItemRarity.Epic, hazard, unidentified, cursed);
            // Clearing Epic first means the unique bonus replaces the rolled Epic bonuses. The
            // other uniques in this document keep those bonuses and add theirs at Legendary.
            bonuses.RemoveAll(ItemRarity.Epic);
            // The unique bonus takes the same unidentified flag as the rest of the roll.
            bonuses.Add(ItemRarity.Epic, new UniqueBonus() { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses, this);
        }
    }
}
