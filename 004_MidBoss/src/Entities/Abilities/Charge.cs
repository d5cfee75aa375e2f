/*
 * Moves the user next to a target and hits it. Target chains three actions: an animation, a
 * ChargeAction that moves the user to a tile chosen at start time, and a ChargeAttack.
 * GetCandidates supplies the possible landing tiles both for validation and for choosing the
 * destination. The start handlers cancel the chain when the source or the target is no longer
 * usable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.Environments;
using MidBoss.GUI;
using MidBoss.Graphics;
using MidBoss.Items;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemSuffix = "Charging")]
    public class Charge : Ability
    {
        public Charge(IMobile owner)
            : base(owner, "Charge", "abilityicon_charge", false, false,
                true, 4, 15, 0, false, false, true, true, true, true)
        {
        }

        /// <summary>
        /// Collects the tiles around the target that the source can move to and that lie within
        /// Range + 1 of the source by straight-line distance. A null source or target gives an
        /// empty list.
        /// </summary>
        private List<Point> GetCandidates(IAttackable target, IMobile source)
        {
            if (target == null || source == null)
                return new List<Point>();

            List<Point> candidates = new List<Point>();

            Vector2 sourceVec = source.Position.ToVector2();
            // With a Range of 4 the limit is 5: from a source at (0,0), the tile (4,3) at distance
            // 5 qualifies, while (4,4), about 5.66 away, does not.
            float dist = Range + 1;

            for (int j = -1; j <= 1; j++)
            {
                for (int k = -1; k <= 1; k++)
                {
                    // The target's own tile is skipped, which leaves its eight neighbours.
                    if (j == 0 && k == 0) continue;

                    Point p = new Point(target.Position.X + j, target.Position.Y + k);
                    Tile tile = source.World[p.X, p.Y];

                    if (!source.CanMoveTo(p, false, false))
                        continue;

                    if ((p.ToVector2() - sourceVec).Length() <= dist)
                        candidates.Add(p);
                }
            }

            // When the source already stands on a candidate tile, that tile alone is returned, so
            // the charge lands where the source already is.
            if (candidates.Contains(source.Position))
                return new List<Point>(new[] {source.Position});

            return candidates;
        }

        /// <summary>
        /// Adds one requirement to the base checks: at least one landing tile must exist. When none
        /// exists, the target is rejected, and the player also sees "Charge failed." in the log.
        /// </summary>
        public override bool IsValidTarget(IAttackable target, IMobile source)
        {
            if (!base.IsValidTarget(target, source))
                return false;

            List<Point> candidates = GetCandidates(target, source);

            if (candidates.Count == 0)
            {
                if (source.IsPlayer)
                    GameLog.Write("Charge failed.");
                return false;
            }

            return true;
        }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!IsValidTarget(target, source))
                return false;

            // Only the animation action is queued; the move and the attack are attached through
            // Next and run after it.
            AnimationAction animstart = new AnimationAction(source,
                                                            new ChargeAnimation(source, target));
            ActiveActions.AddToQueue(animstart);

            // The destination is computed when the ChargeAction starts, not now. It is the
            // candidate closest to the source's position at that moment, and because OrderBy is
            // stable, ties keep the order of the neighbour scan.
            ChargeAction charge = new ChargeAction(source, target, delegate
            {
                List<Point> candidates = GetCandidates(target, source);
                Vector2 sourceVec = source.Position.ToVector2();
                return candidates.OrderBy(c => (c.ToVector2() - sourceVec).Length()).First();
            });
            charge.OnStart += StartedCharge;
            animstart.Next = charge;

            ChargeAttack attack = new ChargeAttack(source, target);
            attack.OnStart += StartedAttack;
            charge.Next = attack;

            return true;
        }

        /// <summary>
        /// A non-melee action is cancelled and the source's drawn position is snapped back to the
        /// centre of its tile. Otherwise the target is rechecked, the melee animation is set to end
        /// on the source's tile centre, and the attack is resolved.
        /// </summary>
        private void StartedAttack(GameAction action)
        {
            MeleeAttack attack = action as MeleeAttack;

            if (attack == null)
            {
                action.Cancel();
                if (action != null && action.Source != null)
                {
                    action.Source.DisplayPosition = new Vector2(action.Source.Position.X + 0.5f, action.Source.Position.Y + 0.5f);
                }
                return;
            }

            IMobile source = action.Source;
            IAttackable target = attack.Target;

            if (!IsValidTarget(target, source))
            {
                attack.Cancel();
                return;
            }

            MeleeAnimation animmelee = attack.Animation as MeleeAnimation;
            if (animmelee != null)
            animmelee.EndPos = new Vector2(source.Position.X + 0.5f, source.Position.Y + 0.5f);
            Vector2 u = Vector2.Zero;
            if (action.Source != null)
            {
                u = action.Source.Position.ToVector2() + new Vector2(0.5f, 0.5f);
            }

            // u is taken before Resolve; afterwards the rounded distance from u to the animation's
            // EndPos is added to the player's tiles-moved statistic when the source is the player.
            attack.Resolve();

            IMobile i = action.Source;
            if (i != null && i.IsPlayer && animmelee != null)
            {
                if (animmelee.EndPos != null)
                {
                    Vector2 ve = animmelee.EndPos.Value;
                    float length = (u - ve).Length();
                    int tilesMoved = Calc.Round(length);
                    if (Engine.Player != null && Engine.Player.Stats != null)
                        Engine.Player.Stats.IncrementTilesMoved(tilesMoved);
                }
            }
        }

        /// <summary>
        /// Cancels a non-ChargeAction or an action whose source is null or dead; otherwise this
        /// handler leaves the action untouched.
        /// </summary>
        private void StartedCharge(GameAction action)
        {
            ChargeAction charge = action as ChargeAction;

            if (charge == null)
            {
                action.Cancel();
                return;
            }

            IMobile source = action.Source;

            if (source == null || source.IsDead)
            {
                action.Cancel();
                return;
            }
        }

        protected override string GetDesc()
        {
            return
                "You charge your enemy, dealing damage and moving to a free tile next to them. This attack has a 25% penalty to accuracy.";
        }

        public override int GetMinDamage()
        {
            return MeleeAttack.GetMinDamage(Owner, true, false);
        }

        public override int GetMaxDamage()
        {
            return MeleeAttack.GetMaxDamage(Owner, true, false);
        }

        public override string GetDamageType()
        {
            return BaseAttack.DamageTypeToString(DamageType.Physical, true);
        }

        public override string CardText
        {
            get { return "Charging into things"; }
        }
    }
}
