/*
 * Unique accessory whose special effect is represented by a nested bonus type that supplies only
 * its description here. GenerateBonuses takes this item's random source and rolls ordinary
 * accessory bonuses at Epic rarity for the given hazard. It then adds the unique bonus under
 * Legendary and assigns the whole collection to the item.
 */
using System;

using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Xml;

using MidBoss.Entities;
using MidBoss.Items;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique {
    [Spawnable("Alchemist's Manual")]
    public class AlchemistsManual : BaseAccessory, IBonusGenerator {
        /// <summary>
        /// Tied to UniqueBonusType.AlchemistsManual. Beyond the base bonus it adds only the tooltip
        /// description.
        /// </summary>
        public class UniqueBonus : EquipmentUniqueBonus {
            public UniqueBonus()
                : base(UniqueBonusType.AlchemistsManual) {
            }
            public override string Description {
                get {
                    return "Potions thrown while Alchemist's Manual is equipped gain an area of effect splash effect.";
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
				return "item_map_alchemists_manual";
			}
		}

		public override string InventoryGraphicsResource {
			get {
				return "item_inv_alchemists_manual";
			}
		}

        public override string DropSoundResource {
            get {
                return "sound_drop_scroll";
            }
        }

        public override string StatsCategory {
            get {
                return "Misc accessory";
            }
        }

        public override ItemWeight Weight {
            get {
                return ItemWeight.Medium;
            }
        }

		public AlchemistsManual(long? id = null)
			: base(id) {
		}

        public void GenerateBonuses(int hazard, bool unidentified, bool cursed) {
            Random random = Entity.GetRandom(this);
            // Bonuses are rolled as Epic with AccessoryType.Other. The unique bonus below is added
            // separately and is not part of this roll.
            ItemBonusCollection bonuses = ItemFactory.CreateAccessoryBonuses(random, ItemRarity.Epic, hazard, unidentified, cursed, AccessoryType.Other);
            // The unique bonus takes the same unidentified flag as the rolled bonuses, so both
            // follow the same identification state.
            bonuses.Add(ItemRarity.Legendary, new UniqueBonus() { Unidentified = unidentified });
            // SetBonuses is called last, so the item receives the collection that already includes
            // the unique bonus.
            ItemFactory.SetBonuses(bonuses, this);
        }
    }
}
