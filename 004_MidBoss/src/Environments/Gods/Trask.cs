/*
 * Defines the god Trask. Unlike the other gods, Trask's blessing works on any mobile: it strips
 * non-beneficial status effects and restores health to maximum, and it logs a message only for the
 * player. Boons escalate in the shared pattern, where Major falls back to Minor and Minor falls
 * back to Bless once the buff exists. BloodCurse is the curse, and champions use a fixed green
 * instead of the god's blended color.
 */
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;
using MidBoss.Items;
using MidBoss.Items.Equipment;
using MidBoss.Items.Potions;
using MidBoss.Items.Unique;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace MidBoss.Environments.Gods
{
    public class Trask : God
    {
        /// <summary>
        /// Trask is Beast and hates Mechanical, which is Stack's type.
        /// </summary>
        public Trask() : base(
            name: "Trask",
            sobriquets: new Tuple<string, string>("the Ravager", "the Healer"),
            type: CreatureType.Beast,
            color: Color.Yellow.Mix(new Color(0, 255, 0), 0.5f),
            hatedType: CreatureType.Mechanical,
            new Type[]
            {
                typeof(BaseAxe),
                typeof(BaseSword),
                typeof(BaseTwoHandedAxe),
                typeof(BaseTwoHandedSword),
                typeof(BaseDagger),
                typeof(BaseLeatherArmor),
                typeof(BaseLightBoots),
                typeof(BloodAxe),
                typeof(BloodHatchet),
                typeof(EyeOfEternity),
                typeof(GoreBoots),
                typeof(GoreFist),
                typeof(SmashFist),
                typeof(FloppyDisk),
                typeof(HealthPotion),
                typeof(StaminaPotion)
            }
        )
        {
        }

        /// <summary>
        /// Champions are tinted with this fixed green, while Color keeps the yellow and green mix.
        /// </summary>
        public override Color ChampionColor => new Color(0, 200, 0);

        /// <summary>
        /// Case-insensitive match on "stack".
        /// </summary>
        public override bool HatesGod(string name) => name.ToLowerInvariant() == "stack";

        public override void Curse(IMobile mobile)
        {
            if (mobile != null && mobile.Buffs != null)
            {
                mobile.Buffs.Add(new BloodCurse());
            }
        }

        public override void Bless(IMobile mobile)
        {
            // Debuffs are removed, health is healed.
            if (mobile != null && mobile.Buffs != null)
            {
                // Removes every status effect whose Beneficial flag is false and keeps the
                // beneficial ones.
                foreach (StatusEffect buff in mobile.Buffs)
                {
                    if (!buff.Beneficial)
                    {
                        mobile.Buffs.Remove(buff);
                    }
                }
                // Health is set straight to its maximum. Mana and stamina are not touched.
                mobile.Health.Current = mobile.Health.Max;

                if (mobile.IsPlayer)
                {
                    GameLog.Write(Engine.Colors.BeneficialLog, "All debuffs have been removed and you have been healed by Trask's blessing.");
                }
            }
        }

        public override void Minor(IMobile mobile)
        {
            if (mobile != null && mobile.Buffs != null)
            {
                // A repeat minor boon becomes the cleansing and healing blessing.
                if (mobile.Buffs.Contains(BaneOfTheUnnatural.BuffName))
                {
                    Bless(mobile);
                    return;
                }
                mobile.Buffs.Add(new BaneOfTheUnnatural());
            }
        }

        public override void Major(IMobile mobile)
        {
            if (mobile != null && mobile.Buffs != null)
            {
                // A repeat major boon falls back to Minor.
                if (mobile.Buffs.Contains(ApexPredator.BuffName))
                {
                    Minor(mobile);
                    return;
                }
                mobile.Buffs.Add(new ApexPredator());
            }
        }

        public override IItem CreateIcon(bool minor)
        {
            MidBoss.Items.Icons.BaseIcon item = (MidBoss.Items.Icons.BaseIcon)Spawner.SpawnEntity("Icon of Growth");
            item.IsMinor = minor;
            return item;
        }

        public override string ParticleResource => "particle_trask";
    }
}
