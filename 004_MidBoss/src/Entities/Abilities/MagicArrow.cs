/*
 * Casts a magic arrow. Target queues a 0.15-second pause that plays a buff animation, and the
 * pause is linked through Next to a MagicArrowAttack at the target. If the caster is the player
 * with the Sorceror's Codex bonus, a chance roll may append one more attack that bounces from the
 * first target to a nearby creature. Each attack re-checks its target when it starts and then
 * resolves, and damage figures come from MagicAttack.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.GUI;
using MidBoss.Items;
using MidBoss.Items.Unique;
using System.Collections.Generic;
using System.Linq;
using MidBoss.Graphics;
using Microsoft.Xna.Framework;
namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Novice's")]
    public class MagicArrow : Ability
    {
        public MagicArrow(IMobile owner)
            : base(owner, name: "Magic Arrow", image: "abilityicon_magic_arrow", innate: false, passive: false, targeted: true, range: 3, staCost: 0, manaCost: 4, endTurn: false, npcCanUse: true, isAttack: true, piercingDamage: true)
        {

        }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!IsValidTarget(target, source))
                return false;

            // Short wind-up pause, so the buff animation plays before the first arrow.
            var pauseAction = new PauseAction(source, System.TimeSpan.FromSeconds(0.15));
            float baseDelay = 0;
            MagicArrowAttack current = new MagicArrowAttack(source, target, baseDelay, null);
            current.OnStart += (a) => Started(a, target, source, 0);
            pauseAction.Next = current;
            pauseAction.OnStart += (a) =>
            {
                MagicBuffAnimation anim = new MagicBuffAnimation(source);
                anim.Start();
            };

            // The pause is queued first. Bounce attacks are then attached by extending the Next
            // chain that hangs off it.
            ActiveActions.AddToQueue(pauseAction);

            // The bounce applies only when the source is the player and the player has the
            // SorcerorsCodex unique bonus.
            var codexActive = source.IsPlayer && Engine.Player.HasUniqueBonus(UniqueBonusType.SorcerorsCodex);
            var penultimate = current;

            // With the codex, the loop runs once with x = 1, which is odd, so a bounce is tried.
            // Without the codex, the bound is 1 and the body never runs.
            for (int x = 1; x < (codexActive ? 2 : 1); ++x)
            {
                IEntity origin = null;
                IAttackable curTarget = target;
                if (codexActive && (x % 2 != 0))
                {
                    // NextDouble lies in [0, 1). With a BounceChance of 0.3, a roll of 0.25
                    // bounces and a roll of 0.6 skips.
                    if (source.Random.NextDouble() >= SorcerorsCodex.UniqueBonus.BounceChance)
                        continue;

                    origin = target;
                    // Candidates are mobiles in a square around the first target, within Euclidean
                    // Range and in its line of sight, excluding the caster and that target. With
                    // Range 3, the box is 7 by 7 and starts at target.X - 3, target.Y - 3.
                    var possible = source.World.GetMobiles(target.X - Range, target.Y - Range, (Range * 2) + 1, (Range * 2) + 1, false, true).Where(m => target.HasLineOfSight(m.X, m.Y, false) && (target.Position.ToVector2D() - m.Position.ToVector2D()).Length() <= Range && m != source && m != target).Select(m => (IAttackable)m).ToList();
                    // If no mobile qualifies, it falls back to other attackable targets in the
                    // same area, under the same filters.
                    if (possible.Count == 0)
                        possible = source.World.GetTargets(target.X - Range, target.Y - Range, (Range * 2) + 1, (Range * 2) + 1, true).Where(m => target.HasLineOfSight(m.X, m.Y, false) && (target.Position.ToVector2D() - m.Position.ToVector2D()).Length() <= Range && m != source && m != target).ToList();

                    // Don't damage innocent Merchants
                    if (!Merchant.IsAggroToPlayer)
                    {
                        var merchants = possible.Where(t => t is Merchant).Select(t => ((Merchant)t)).ToList();
                        foreach (var merch in merchants)
                        {
                            possible.Remove(merch);
                        }
                    }

                    // Might not have anything to bounce off of.
                    if (possible.Count > 0)
                        curTarget = possible[source.Random.Next(possible.Count)];
                    else
                        curTarget = null;
                }

                if (curTarget != null)
                {
                    // The first target is passed as the origin, so the bounce starts from it
                    // rather than from the caster.
                    var next = new MagicArrowAttack(source, curTarget, baseDelay, origin);
                    // Copies the loop counter so the handler captures this iteration's value.
                    var index = x;
                    next.OnStart += (a) => Started(next, curTarget, source, index);
                    // penultimate tracks the tail of the chain, so each new attack is linked after
                    // the last one.
                    penultimate.Next = next;
                    penultimate = next;
                }
            }

            // Returns true whenever the first target is valid, whether or not a bounce was added.
            return true;
        }

        /// <summary>
        /// Cancels the action if it is not a MagicMissileAttack or the target is no longer valid
        /// when it starts; otherwise it resolves the hit.
        /// </summary>
        private void Started(GameAction action, IAttackable target, IMobile source, int index)
        {
            var magicArrow = action as MagicMissileAttack;
            if (magicArrow == null)
            {
                action.Cancel();
                return;
            }

            if (!IsValidTarget(target, source))
            {
                action.Cancel();
                return;
            }

            magicArrow.Resolve();
        }

        protected override string GetDesc()
        {
            return "A magical attack that deals standard damage.";
        }

        /// <summary>
        /// Both damage bounds come from MagicAttack for the owner, with the same true flag.
        /// </summary>
        public override int GetMinDamage()
        {
            return MagicAttack.GetMinDamage(Owner, true);
        }

        public override int GetMaxDamage()
        {
            return MagicAttack.GetMaxDamage(Owner, true);
        }

        public override string GetDamageType()
        {
            return BaseAttack.DamageTypeToString(DamageType.Magical);
        }

        public override string CardText
        {
            get { return "Flinging magic arrows"; }
        }
    }
}
