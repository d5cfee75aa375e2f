/*
 * Defines the god Ravinder, whose blessing identifies every item the player carries or wears. As
 * with the other gods, Major falls back to Minor and Minor falls back to Bless when the mobile
 * already has the corresponding buff. Forsaken is the curse, and alpha blending replaces the
 * default particle blend.
 */
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;
using MidBoss.Items;
using MidBoss.Items.Equipment;
using MidBoss.Items.Icons;
using MidBoss.Items.Scrolls;
using MidBoss.Items.Tomes;
using MidBoss.Items.Unique;
using MidBoss.Items.Potions;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace MidBoss.Environments.Gods
{
    public class Ravinder : God
    {
        /// <summary>
        /// Ravinder is Undead and hates Beast, which is Trask's type. Devyn, in turn, hates
        /// Ravinder's Undead type.
        /// </summary>
        public Ravinder() : base(
            name: "Ravinder",
            sobriquets: new Tuple<string, string>("the Voidsent", "the Scholar"),
            type: CreatureType.Undead,
            color: Color.Black,
            hatedType: CreatureType.Beast,
            new Type[]
            {
                typeof(Tome),
                typeof(BaseWand),
                typeof(BaseStaff),
                typeof(AlchemistsManual),
                typeof(BoneArmor),
                typeof(PoisonersSatchel),
                typeof(PorkPoker),
                typeof(SkinBoots),
                typeof(SwampBoots),
                typeof(WingedCape),
                typeof(BaseScroll),
                typeof(FloppyDisk),
                typeof(ManaPotion)
            }
        )
        {
        }

        /// <summary>
        /// Case-insensitive check against "trask", continuing the ring of hatred among the four
        /// gods.
        /// </summary>
        public override bool HatesGod(string name) => name.ToLowerInvariant() == "trask";

        public override void Curse(IMobile mobile)
        {
            if (mobile != null && mobile.Buffs != null)
            {
                // Adds a new Forsaken on each call with no check for an existing one.
                mobile.Buffs.Add(new Forsaken());
            }
        }

        public override void Bless(IMobile mobile)
        {
            // Unidentified items are now identified
            if (mobile.IsPlayer)
            {
                // Acts only for the player. It reads Engine.Player's collections rather than the
                // passed mobile, and covers both the inventory and the equipped items.
                foreach (IItem item in Engine.Player.Inventory)
                {
                    if (item != null)
                    {
                        Engine.Player.Identify(item);
                    }
                }
                foreach (IItem item in Engine.Player.Equipment)
                {
                    if (item != null)
                    {
                        Engine.Player.Identify(item);
                    }
                }
                GameLog.Write(Engine.Colors.BeneficialLog, "All items have been identified by Ravinder's blessing.");
            }
        }

        public override void Minor(IMobile mobile)
        {
            if (mobile != null && mobile.Buffs != null)
            {
                // A second minor boon turns into the full identification blessing.
                if (mobile.Buffs.Contains(VoidTouch.BuffName))
                {
                    Bless(mobile);
                    return;
                }
                mobile.Buffs.Add(new VoidTouch());
            }
        }

        public override void Major(IMobile mobile)
        {
            if (mobile != null && mobile.Buffs != null)
            {
                // A repeat major boon falls back to Minor.
                if (mobile.Buffs.Contains(Phylactery.BuffName))
                {
                    Minor(mobile);
                    return;
                }
                mobile.Buffs.Add(new Phylactery());
            }
        }

        public override IItem CreateIcon(bool minor)
        {
            BaseIcon item = (BaseIcon)Spawner.SpawnEntity("Icon of Occultism");
            item.IsMinor = minor;
            return item;
        }

        public override string ParticleResource => "particle_ravinder";
        /// <summary>
        /// Replaces the base class's additive default with alpha blending for this god's particles.
        /// </summary>
        public override BlendState ParticleBlend => BlendState.AlphaBlend;
    }
}
