/*
 * Casts an area attack. TargetAoE builds one FireballAttack per target in the given area, wraps
 * them in a FireballAoE, and queues that behind a flight animation aimed at the centre of the
 * chosen tile. When the area attack starts, Started resolves it unless the caster is null or dead.
 * NPC use is made less likely when the target stands close to the caster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.GUI;
using MidBoss.Graphics;
using MidBoss.Items;
using Microsoft.Xna.Framework;
using TextureFontLib;


namespace MidBoss.Entities.Abilities
{
    [Ability(ItemSuffix = "Conflagration")]
    public class Fireball : Ability
    {
        public Fireball(IMobile owner)
            : base(owner, "Fireball", "abilityicon_fireball", false, false,
                true, 3, 0, 15, false, false, true, true, true, true, 2, true)
        {
        }

        /// <summary>
        /// The chance starts at certainty and drops to 20% when the target lies within Area of the
        /// owner by Entity.InRange. In either case a single random roll against that chance
        /// decides.
        /// </summary>
        public override bool ShouldNpcUse(IMobile target)
        {
            if (Owner == null || target == null)
                return false;

            if (target != null && Owner != null)
            {
                double chance = 1;

                if (Entity.InRange(target.Position, Owner.Position, Area))
                    chance *= 0.2;

                return Owner.Random.NextDouble() < chance;
            }

            return false;
        }

        public override bool TargetAoE(Point target, IMobile source, IEnumerable<Point> area)
        {
            List<Point> points = area.ToList();
            // GetAttacks receives a factory, so every affected target gets its own FireballAttack
            // with _IsNext set.
            FireballAoE attack = new FireballAoE(source, AoEAttack.GetAttacks(source, false, points,
                (IMobile s, IAttackable t) => new FireballAttack(s, t){_IsNext = true}).ToList());

            AnimationAction atkanim = new AnimationAction(source,
                new FireballAnimation(source,
                    Renderer.PositionToWorld(new Vector2D(target.X + 0.5, target.Y + 0.5), 0)));
            atkanim.Next = attack;

            attack.OnStart += delegate { Started(attack, source); };

            // Only the animation is queued; the area attack follows it through Next.
            ActiveActions.AddToQueue(atkanim);

            return true;
        }

        private void Started(AoEAttack attack, IMobile source)
        {
            if (source == null || source.IsDead)
            {
                attack.Cancel();
                return;
            }

            attack.Resolve();
        }

        protected override string GetDesc()
        {
            return "Deals " + (string)ControlCode.FromColor(Engine.Colors.MagicDamage) + "magic" +
                   (string)ControlCode.FromColor(default(Color?)) + " damage to everything in its area of effect with a " +
                   MissChance.ToPercentage(0) + " accuracy penalty. Has a " + BurnChance.ToPercentage(0) +
                   " chance of inflicting Burn. " + StatusEffects.Burn.EffectDesc;
        }

        /// <summary>
        /// With a magic minimum of 20, the ability's minimum is 20 × 0.25 = 5; a magic maximum of
        /// 30 stays 30 because its factor is 1.
        /// </summary>
        public override int GetMinDamage()
        {
            return (MagicAttack.GetMinDamage(Owner, true, false) * MinDamageFactor).Round();
        }

        public override int GetMaxDamage()
        {
            return (MagicAttack.GetMaxDamage(Owner, true, false) * MaxDamageFactor).Round();
        }

        public override string GetDamageType()
        {
            return BaseAttack.DamageTypeToString(DamageType.Magical, true);
        }

        public static double MinDamageFactor
        {
            get { return 0.25; }
        }

        public static double MaxDamageFactor
        {
            get { return 1; }
        }

        /// <summary>
        /// MissChance and BurnChance are also read by GetDesc to build the description text.
        /// </summary>
        public static double MissChance
        {
            get { return 0.1; }
        }

        public static double BurnChance
        {
            get { return 0.67; }
        }

        public override string CardText
        {
            get { return "Flinging fireballs everywhere"; }
        }
    }
}
