/*
 * Defines the god Stack, whose blessing calls Uncurse on each item the player carries or wears,
 * which turns cursed penalties into bonuses. Boons escalate the same way as for the other gods:
 * Major falls back to Minor, and Minor falls back to Bless, when the buff is already present.
 * Entropy is the curse, and the icon spawned is named "Icon of Fabrication".
 */
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;
using MidBoss.Items;
using MidBoss.Items.Equipment;
using MidBoss.Items.Unique;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace MidBoss.Environments.Gods
{
    public class Stack : God
    {
        /// <summary>
        /// Stack is Mechanical and hates Magical, which is Devyn's type.
        /// </summary>
        public Stack() : base(
            name: "Stack",
            sobriquets: new Tuple<string, string>("the Volatile", "the Maker"),
            type: CreatureType.Mechanical,
            color: Color.Red,
            hatedType: CreatureType.Magical,
            new Type[]
            {
                typeof(BaseShield),
                typeof(BaseArmor),
                typeof(BaseBoots),
                typeof(ColdIronCleaver),
                typeof(EyeOfTheAllfather),
                typeof(FlameAegis),
                typeof(GrandmasterMedallion),
                typeof(SpikedShield),
                typeof(FloppyDisk),
            }
        )
        {
        }

        /// <summary>
        /// Case-insensitive match on "devyn", which closes the ring: Devyn hates Ravinder, Ravinder
        /// hates Trask, Trask hates Stack, and Stack hates Devyn.
        /// </summary>
        public override bool HatesGod(string name) => name.ToLowerInvariant()== "devyn";

        public override void Curse(IMobile mobile)
        {
            if (mobile != null && mobile.Buffs != null)
            {
                mobile.Buffs.Add(new Entropy());
            }
        }

        public override void Bless(IMobile mobile)
        {
            // Cursed items negative modifiers are now positive
            if (mobile.IsPlayer)
            {
                // Only the player is affected. Both the inventory and the equipment are walked,
                // and empty slots are skipped.
                foreach (IItem item in Engine.Player.Inventory)
                {
                    if (item != null)
                    {
                        Engine.Player.Uncurse(item);
                    }
                }
                foreach (IItem item in Engine.Player.Equipment)
                {
                    if (item != null)
                    {
                        Engine.Player.Uncurse(item);
                    }
                }
                GameLog.Write(Engine.Colors.BeneficialLog, "Cursed item penalties have been converted into bonuses by Stack's blessing.");
            }
        }

        public override void Minor(IMobile mobile)
        {
            if (mobile != null && mobile.Buffs != null)
            {
                // A repeat minor boon triggers the uncursing blessing instead of adding a second
                // PrecisionEngineering.
                if (mobile.Buffs.Contains(PrecisionEngineering.BuffName))
                {
                    Bless(mobile);
                    return;
                }
                mobile.Buffs.Add(new PrecisionEngineering());
            }
        }

        public override void Major(IMobile mobile)
        {
            if (mobile != null && mobile.Buffs != null)
            {
                // A repeat major boon falls back to Minor.
                if (mobile.Buffs.Contains(ItemGrandmaster.BuffName))
                {
                    Minor(mobile);
                    return;
                }
                mobile.Buffs.Add(new ItemGrandmaster());
            }
        }

        public override IItem CreateIcon(bool minor)
        {
            MidBoss.Items.Icons.BaseIcon item = (MidBoss.Items.Icons.BaseIcon)Spawner.SpawnEntity("Icon of Fabrication");
            item.IsMinor = minor;
            return item;
        }

        public override string ParticleResource => "particle_stack";
    }
}
