/*
 * Ground-targeted ability that hits every hostile mobile in its area with split damage, then adds
 * follow-up strikes spread across the same targets. TargetAoE builds and shuffles the strike list
 * and queues an entry animation followed by the area attack. Started runs as that attack begins
 * and makes the caster invulnerable until it finishes.
 */
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.GUI;
using MidBoss.Graphics;
using TextureFontLib;

namespace MidBoss.Entities.Abilities
{
    [WildMagic(false)]
    [Ability(ItemPrefix = "General's")]
    public class PhantomStrike : Ability
    {
        /// <summary>
        /// Total multiplier on melee damage, split among the initial strikes rather than applied to
        /// each one.
        /// </summary>
        public const double DamageMultiplier = 2.5;

        public PhantomStrike(IMobile owner)
            : base(owner, name: "Phantom Strike", image: "abilityicon_phantom_strike", innate: false, passive: false, targeted: true, range: 2, staCost: 25, manaCost: 0, endTurn: false, npcCanUse: true, isAttack: true, piercingDamage: true, area: 3, groundTarget: true)
        {

        }

        public override bool TargetAoE(Point target, IMobile source, IEnumerable<Point> area)
        {
            if (source == null || source.IsDead)
                return false;
            List<Point> areaList = area.ToList();
            var attacks = AoEAttack.GetAttacks(source, false, areaList, (s, t) => new PhantomStrikeAttack(s, t, false, null) { _IsNext = true }).ToList();
            var copies = new List<BaseAttack>(attacks);
            // Iterates backwards so RemoveAt cannot skip items. Only mobiles hostile to the source
            // are kept, and for a caster that is neither player nor minion, neutral mobiles count
            // as friendly and are dropped.
            for (int x = copies.Count - 1; x >= 0; x--)
            {
                var attack = copies[x];
                if (attack.Target is IMobile && !Mobile.IsFriendly(attack.Source, (IMobile)attack.Target, neutralIsFriendly: !source.IsPlayer && !source.IsMinion))
                    continue;
                copies.RemoveAt(x);
            }
            if (copies.Count == 0)
            {
                GameLog.Write("Nothing to use " + Name + " on.");
                return false;
            }
            foreach (var atk in copies)
                ((PhantomStrikeAttack)atk).DamageScalar = PhantomStrike.DamageMultiplier / copies.Count;

            var targets = new List<IAttackable>(copies.Select(a => a.Target).Distinct());
            if (targets.Count > 0)
            {
                List<BaseAttack> attacks2 = new List<BaseAttack>();
                // The budget includes the initial strikes: 2 targets give 2 + 4 = 6 strikes in
                // all, 10 targets give 20 capped to 15, and 20 targets give 40 capped to 20.
                int maxAttacks = targets.Count + System.Math.Max(4, targets.Count);
                if (maxAttacks > 15)
                    maxAttacks = System.Math.Max(15, targets.Count);
                // The index cycles round-robin through the targets, and each extra copies source
                // and target from that target's first initial strike.
                for (int targetIndex=0;
                     copies.Count + attacks2.Count < maxAttacks;
                     targetIndex=Calc.Wrap(targetIndex+1, targets.Count))
                {
                    var strikeTarget = targets[targetIndex];
                    var oldAttack = (PhantomStrikeAttack)copies.FirstOrDefault(a => a.Target == strikeTarget);

                    var newAtk = new PhantomStrikeAttack(oldAttack.Source, oldAttack.Target, true, oldAttack) { _IsNext = true };
                    attacks2.Add(newAtk);
                }
                // Make it look nice by shuffling the attacks around.
                var r = new Xorshift();
                attacks2.Shuffle(r);
                copies.Shuffle(r);

                // Extras go ahead of the initial strikes, so the last entry is always an initial
                // strike.
                copies = attacks2.Concat(copies).ToList();
            }

            var aoe = new PhantomStrikeAoE(source, copies);
            var phantomInAnim = new PhantomStrikeAnimation(source, false);
            var currentAction = new AnimationAction(source, phantomInAnim) { Next = aoe };
            aoe.OnStart += (a) => Started(aoe, source, phantomInAnim);

            if (copies.Count == 0)
            {
                aoe.Next = new AnimationAction(source, new PhantomStrikeAnimation(source, true, phantomInAnim));
                aoe.Next.OnFinish += (a) => source.Invulnerable = false;
            }
            else
            {
                // The final strike's animation is flagged and given the entry animation; the cast
                // assumes strike animations are PhantomStrikeAttackAnimation.
                var lastAttack = (PhantomStrikeAttack)copies[copies.Count - 1];
                var anim = (PhantomStrikeAttackAnimation)lastAttack.Animation;
                anim.IsFinalAttack = true;
                anim.InAnim = phantomInAnim;
                // Clears the invulnerability set in Started once the whole area attack finishes.
                aoe.OnFinish += (a) => source.Invulnerable = false;
            }

            ActiveActions.AddToQueue(currentAction);
            return true;
        }

        private void Started(AoEAttack attack, IMobile source, PhantomStrikeAnimation inAnim)
        {
            // If the caster died before the area attack began, its alpha is restored from the
            // entry animation and the attack is cancelled without resolving.
            if (source == null || source.IsDead)
            {
                source.Alpha = inAnim.ParentAlpha;
                attack.Cancel();
                return;
            }

            source.Invulnerable = true;

            attack.Resolve();
        }

        protected override string GetDesc()
        {
            return "Deals " + DamageMultiplier.ToPercentage(0) + " of normal " + ControlCode.FromColor(Engine.Colors.PhysicalDamage) + "physical" + ControlCode.FromColor() + " damage to everything in its area of effect, dividing the damage evenly across all targets.";
        }

        public override int GetMinDamage()
        {
            // Rounded up: a melee minimum of 7 gives 7 × 2.5 = 17.5, shown as 18.
            return Calc.Ceiling(MeleeAttack.GetMinDamage(Owner, true) * DamageMultiplier);
        }

        public override int GetMaxDamage()
        {
            return Calc.Ceiling(MeleeAttack.GetMaxDamage(Owner, true) * DamageMultiplier);
        }

        public override string GetDamageType()
        {
            return BaseAttack.DamageTypeToString(DamageType.Physical);
        }

        public override string CardText
        {
            get { return "Showing off their phantom blade"; }
        }
    }
}
