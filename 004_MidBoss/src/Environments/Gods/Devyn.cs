/*
 * Defines the god Devyn, whose blessing turns harmful potions in the player's inventory into their
 * beneficial counterparts. Boons escalate downward: Major falls back to Minor, and Minor falls
 * back to Bless, once the mobile already holds the matching buff. The cursing status effect, the
 * champion particle resource and the icon entity name are also fixed here. An instance is created
 * by God's static constructor through reflection, which needs the parameterless constructor.
 */
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;
using MidBoss.Items;
using MidBoss.Items.Equipment;
using MidBoss.Items.Icons;
using MidBoss.Items.Potions;
using MidBoss.Items.Unique;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace MidBoss.Environments.Gods
{
    public class Devyn : God
    {
        /// <summary>
        /// Devyn is Magical and hates Undead, which is Ravinder's creature type. The trailing array
        /// becomes PreferredItems, which the base constructor copies into a list.
        /// </summary>
        public Devyn() : base(
            name: "Devyn",
            sobriquets: new Tuple<string, string>("the Fickle", "the Radiant"),
            type: CreatureType.Magical,
            color: Color.Cyan.Mix(Color.Blue, 0.5f),
            hatedType: CreatureType.Undead,
            new Type[]
            {
                typeof(BaseAccessory),
                typeof(BasePotion),
                typeof(HolyWater),
                typeof(BaseClothArmor),
                typeof(MultipurposeJewelry),
                typeof(RodOfDecay),
                typeof(SorcerorsCodex),
                typeof(TemplarLongsword),
                typeof(TemporalRing),
                typeof(FloppyDisk)
            }
        )
        {
        }

        /// <summary>
        /// Compared after lowercasing, so any casing of "Ravinder" matches. The four gods form a
        /// ring of hatred: Devyn hates Ravinder, Ravinder hates Trask, Trask hates Stack, and Stack
        /// hates Devyn.
        /// </summary>
        public override bool HatesGod(string name) => name.ToLowerInvariant() == "ravinder";

        public override void Curse(IMobile mobile)
        {
            // Adds a new Calcification on every call without first checking whether the mobile
            // already has one.
            if (mobile != null && mobile.Buffs != null)
            {
                mobile.Buffs.Add(new Calcification());
            }
        }

        public override void Bless(IMobile mobile)
        {
            // Harm potions are converted into heal:
            if (mobile.IsPlayer)
            {
                // Loops by index rather than with foreach so that slot i can be overwritten with
                // the converted potion while the loop runs.
                for (int i = 0; i < Engine.Player.Inventory.Length; i++)
                {
                    IItem item = Engine.Player.Inventory[i];

                    if (item != null)
                    {
                        BasePotion pot = item as BasePotion;
                        if (pot != null)
                        {
                            // Only potions whose type includes the Harm flag reach the switch. The
                            // switch matches exact values, so a type that has the flag but is not
                            // one of the eight listed cases leaves generatedItem null and the
                            // potion stays unchanged. For example, Poison becomes a CurePotion.
                            if (pot.PotionType.HasFlag(PotionType.Harm))
                            {
                                BasePotion generatedItem = null;
                                switch (pot.PotionType)
                                {
                                    case PotionType.Harm:
                                        generatedItem = Spawner.SpawnEntity(typeof(HealthPotion)) as BasePotion;
                                        break;
                                    case PotionType.Fatigue:
                                        generatedItem = Spawner.SpawnEntity(typeof(StaminaPotion)) as BasePotion;
                                        break;
                                    case PotionType.Draining:
                                        generatedItem = Spawner.SpawnEntity(typeof(ManaPotion)) as BasePotion;
                                        break;
                                    case PotionType.Poison:
                                        generatedItem = Spawner.SpawnEntity(typeof(CurePotion)) as BasePotion;
                                        break;
                                    case PotionType.Marking:
                                        generatedItem = Spawner.SpawnEntity(typeof(StealthPotion)) as BasePotion;
                                        break;
                                    case PotionType.Clumsy:
                                        generatedItem = Spawner.SpawnEntity(typeof(CriticalPotion)) as BasePotion;
                                        break;
                                    case PotionType.Blinding:
                                        generatedItem = Spawner.SpawnEntity(typeof(AccuratePotion)) as BasePotion;
                                        break;
                                    case PotionType.Slow:
                                        generatedItem = Spawner.SpawnEntity(typeof(SpeedPotion)) as BasePotion;
                                        break;
                                }

                                if (generatedItem != null)
                                {
                                    // The replacement keeps the old potion's seed and charge
                                    // count. It goes into the same slot before the old item is
                                    // despawned, so the slot never holds a despawned entity.
                                    generatedItem.Seed = pot.Seed;
                                    generatedItem.Charges = pot.Charges;
                                    Engine.Player.Inventory[i] = generatedItem;
                                    item.Despawn();
                                }
                            }
                        }
                    }
                }

                // Written for every player blessing, even when no potion was converted.
                GameLog.Write(Engine.Colors.BeneficialLog, "All harmful potions have been transformed to be beneficial by Devyn's blessing.");
            }
        }

        public override void Minor(IMobile mobile)
        {
            if (mobile != null && mobile.Buffs != null)
            {
                // A repeat minor boon becomes a full blessing instead of stacking a second
                // EssenceBurn.
                if (mobile.Buffs.Contains(EssenceBurn.BuffName))
                {
                    Bless(mobile);
                    return;
                }
                mobile.Buffs.Add(new EssenceBurn());
            }
        }

        public override void Major(IMobile mobile)
        {
            if (mobile != null && mobile.Buffs != null)
            {
                // A repeat major boon falls through to Minor, which may in turn fall through to
                // Bless.
                if (mobile.Buffs.Contains(AetherRespiration.BuffName))
                {
                    Minor(mobile);
                    return;
                }
                mobile.Buffs.Add(new AetherRespiration());
            }
        }

        public override IItem CreateIcon(bool minor)
        {
            // The string name is resolved by Spawner. The result is cast to BaseIcon so the minor
            // or major flag can be set on it.
            BaseIcon item = (BaseIcon)Spawner.SpawnEntity("Icon of Aether");
            item.IsMinor = minor;
            return item;
        }

        public override string ParticleResource => "particle_devyn";
    }
}
