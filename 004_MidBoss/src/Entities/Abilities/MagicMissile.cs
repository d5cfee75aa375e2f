/*
 * Fires a volley of magic missiles at one target after a short pause. Target builds a chain of
 * MagicMissileAttack actions linked through Next. Normally there are three missiles at different
 * launch angles. A player with the SorcerorsCodex bonus gets up to six, where the extra missiles
 * may bounce from the main target to nearby creatures. Each missile rechecks its target in Started
 * before resolving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.GUI;
using MidBoss.Graphics;
using MidBoss.Items;
using static MidBoss.Items.Unique.SorcerorsCodex;
using MidBoss.PC;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Wizard's")]
    public class MagicMissile : Ability
    {
        public MagicMissile(IMobile owner)
            : base(owner, "Magic Missile", "abilityicon_magic_missile", false, false,
                true, 6, 0, 6, false, false, true, true, true, true, 0, false, true)
        {
        }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!IsValidTarget(target, source))
                return false;

            // The 0.15 second pause is queued first and starts the buff animation when it begins;
            // all missiles hang off it.
            PauseAction pause = new PauseAction(source, TimeSpan.FromSeconds(0.15));

            // The first missile leaves at 2π/7 radians, about 51 degrees; later missiles use 0 and
            // then −2π/7.
            const float angleToTarget1 = MathHelper.TwoPi / 7;
            float angleToTarget2 = angleToTarget1;
            MagicMissileAttack attack = new MagicMissileAttack(source, target, angleToTarget1, null);
            attack.OnStart += a => Started(a, target, source, 0);
            pause.Next = attack;

            pause.OnStart += delegate
                {
                    MagicBuffAnimation magic = new MagicBuffAnimation(source);
                    magic.Start();
                };

            ActiveActions.AddToQueue(pause);

            // Without the bonus, the loop runs for i = 1 and 2, giving angles 0 and −2π/7. With
            // it, i runs from 1 to 5: even steps (2 and 4) switch the angle, and odd steps (1, 3
            // and 5) are bounce attempts fired at the angle in force at that point.
            bool extra = source.IsPlayer && Engine.Player.HasUniqueBonus(UniqueBonusType.SorcerorsCodex);
            MagicMissileAttack cur = attack;
            for (int i = 1; i < (extra ? 6 : 3); i++)
            {
                IEntity bounce = null;
                IAttackable curTarget = target;
                if (extra)
                {
                    if (i == 2) angleToTarget2 = 0;
                    if (i == 4) angleToTarget2 = -angleToTarget1;

                    if (i % 2 != 0)
                    {
                        // A failed roll against BounceChance skips this missile entirely. cur
                        // stays the same, so the chain continues from the last missile that was
                        // added.
                        if (source.Random.NextDouble() >= UniqueBonus.BounceChance)
                            continue;

                        bounce = target;
                        // Bounce candidates come from a square of side 2 × Range + 1 around the
                        // main target. Each must be in the main target's line of sight, within
                        // Range of it by straight-line distance, and neither the caster nor the
                        // main target.
                        var bouncer = source.World.GetMobiles(
                            target.X - Range, target.Y - Range,
                            (Range * 2 + 1), (Range * 2 + 1),
                            false, true, false);
                        List<IAttackable> potential =
                            bouncer.Where(
                                m =>
                                {
                                    if (target.HasLineOfSight(m.X, m.Y))
                                    {
                                        return
                                            ((target.Position.ToVector2D() - m.Position.ToVector2D()).Length() <=
                                             Range && m != source && m != target);
                                    }
                                    return false;
                                }).
                                Select<IMobile, IAttackable>(m => m).ToList();
                        // When no mobile qualifies, the same search and filters are repeated over
                        // GetTargets.
                        if (potential.Count == 0)
                        {
                            var bouncer2 = source.World.GetTargets(
                                target.X - Range, target.Y - Range,
                                (Range * 2 + 1), (Range * 2 + 1), true);

                            potential =
                                bouncer2.Where(
                                    m =>
                                    {
                                        if (target.HasLineOfSight(m.X, m.Y))
                                        {
                                            return
                                                ((target.Position.ToVector2D() - m.Position.ToVector2D()).Length() <=
                                                 Range && m != source && m != target);
                                        }
                                        return false;
                                    }).Select
                                    (m => m).ToList();
                            
                        }
                        if (!Merchant.IsAggroToPlayer)
                        {
                            // While merchants are not aggressive to the player, they are dropped
                            // from the candidates; iterating a ToList copy allows potential to be
                            // modified inside the loop.
                            foreach (Merchant merchant in potential.Where(t =>
                                                                          t is Merchant).Select(t => (Merchant) t).
                                ToList())
                            {
                                potential.Remove(merchant);
                            }
                        }
                        // One remaining candidate is picked at random; if none remain, curTarget
                        // becomes null and no bounce missile is added.
                        if (potential.Count > 0)
                            curTarget = potential[source.Random.Next(potential.Count)];
                        else
                            curTarget = null;
                    }
                }
                else
                {
                    if (i == 1) angleToTarget2 = 0;
                    if (i == 2) angleToTarget2 = -angleToTarget1;
                }

                if (curTarget != null)
                {
                    MagicMissileAttack newAttack = new MagicMissileAttack(source, curTarget, angleToTarget2, bounce);
                    // Copying i gives each handler its own index, because a for loop variable is
                    // shared by every closure created in the loop.
                    int currentIndex = i;
                    newAttack.OnStart += a => Started(newAttack, curTarget, source, currentIndex);
                    cur.Next = newAttack;
                    cur = newAttack;
                }
            }

            return true;
        }

        /// <summary>
        /// Cancels actions that are not a MagicMissileAttack or whose target has become invalid;
        /// otherwise resolves the missile.
        /// </summary>
        private void Started(GameAction action, IAttackable target, IMobile source, int index)
        {
            MagicMissileAttack attack = action as MagicMissileAttack;

            if (attack == null)
            {
                action.Cancel();
                return;
            }

            if (!IsValidTarget(target, source))
            {
                action.Cancel();
                return;
            }

            attack.Resolve();
        }

        protected override string GetDesc()
        {
            return "A long range magical attack which splits its damage over three smaller piercing attacks.";
        }

        /// <summary>
        /// The minimum is capped at the maximum so the range never inverts: with magic damage of 20
        /// to 20, the maximum is 18 and the minimum becomes 18 too.
        /// </summary>
        public override int GetMinDamage()
        {
            return Math.Min(GetMaxDamage(), MagicAttack.GetMinDamage(Owner, true, false));
        }

        public override int GetMaxDamage()
        {
            return (MagicAttack.GetMaxDamage(Owner, true, false) * 0.9).Round();
        }

        public override string GetDamageType()
        {
            return BaseAttack.DamageTypeToString(DamageType.Magical, true);
        }

        public override string CardText
        {
            get { return "Casting missiles at the dark"; }
        }
    }
}
