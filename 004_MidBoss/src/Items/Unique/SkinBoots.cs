/*
 * Unique light boots whose nested bonus type both describes its effect and reacts to being applied
 * or removed. On either event, after the base behaviour runs, a player who has the Shambler buff
 * gets that buff's speed debuff recalculated. GenerateBonuses rolls ordinary light boot bonuses at
 * Epic rarity from this item's random source. It adds the unique bonus under Legendary with the
 * same identification flag, then assigns the collection to the item.
 */
using System;

using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Xml;

using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using MidBoss.Items;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique {
    [Spawnable("Skin Boots")]
    public class SkinBoots : BaseLightBoots, IBonusGenerator {
        public class UniqueBonus : EquipmentUniqueBonus {
            public UniqueBonus()
                : base(UniqueBonusType.SkinBoots) {
            }
            public override string Description {
                get {
                    return "Skin Boots remove Shambler's speed penalty.";
                }
            }
            public override void ApplyTo(IMobile mobile) {
                base.ApplyTo(mobile);
                // The update runs after base ApplyTo. The null, player and buff checks mean a
                // non-player, or a player without Shambler, gets only the base behaviour. Contains
                // is checked before GetBuff, so the cast is made only when the buff is present.
                if (mobile != null && mobile.IsPlayer && mobile.Buffs != null && mobile.Buffs.Contains(typeof(Shambler))) {
                    ((Shambler)mobile.Buffs.GetBuff(typeof(Shambler))).UpdateSpeedDebuff();
                }
            }
            public override void RemoveFrom(IMobile mobile) {
                // Mirrors ApplyTo: the Shambler debuff is recalculated after base RemoveFrom,
                // under the same guards.
                base.RemoveFrom(mobile);
                if (mobile != null && mobile.IsPlayer && mobile.Buffs != null && mobile.Buffs.Contains(typeof(Shambler))) {
                    ((Shambler)mobile.Buffs.GetBuff(typeof(Shambler))).UpdateSpeedDebuff();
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
				return "item_map_skin_boots";
			}
		}

		public override string InventoryGraphicsResource {
			get {
				return "item_inv_skin_boots";
			}
		}

		public SkinBoots(long? id = null)
			: base(id) {
		}

        public void GenerateBonuses(int hazard, bool unidentified, bool cursed) {
            Random random = Entity.GetRandom(this);
            ItemBonusCollection bonuses = ItemFactory.CreateBootsBonuses(random, ItemRarity.Epic, hazard, unidentified, cursed, BootsType.Light);
            // The unique bonus is added on top of the Epic roll and shares its unidentified flag.
            bonuses.Add(ItemRarity.Legendary, new UniqueBonus() { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses, this);
        }
    }
}
