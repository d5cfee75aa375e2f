/*
 * Melee attack ability with a poison rider. Target queues a MeleeAttack, and Started, which runs
 * when the attack begins, rechecks the action and target, resolves the hit and then rolls a 0.2
 * chance to add a five-second Poison effect. Each resolved hit on a mobile logs either a poisoning
 * or a failure.
 */
using System;

using MidBoss.Combat;
using MidBoss.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Rusty")]
    public class Rust : Ability
    {
        public Rust(IMobile owner)
            : base(owner, "Rust", "abilityicon_rust", false, false, true, 1, 4, 0, false, false, true, true, true, true)
        {
        }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!this.IsValidTarget(target, source)) return false;

            // The extra MeleeAttack arguments are passed as they stand; the poison logic is
            // layered on top in Started.
            MeleeAttack action = new MeleeAttack(source, target, 0, true, true);
            action.OnStart += (GameAction a) => this.Started(a, target, source);
            ActiveActions.AddToQueue(action);

            return true;
        }

        private void Started(GameAction action, IAttackable target, IMobile source)
        {
            MeleeAttack attack = action as MeleeAttack;
            if (attack is null)
            {
                action.Cancel();
                return;
            }

            if (!this.IsValidTarget(target, source))
            {
                action.Cancel();
                return;
            }

            // The target may be any attackable, but the poison step runs only for mobiles and only
            // when Resolve returns true; otherwise nothing is logged.
            IMobile mobileTarget = target as IMobile;
            if (attack.Resolve() && !(mobileTarget is null))
            {
                // The order matters: the random roll is drawn first, then death is checked, then
                // Buffs.Add is tried. A living target that cannot take the buff therefore still
                // counts as a failure.
                if (source.Random.NextDouble() < 0.2 && !mobileTarget.IsDead &&
                    mobileTarget.Buffs.Add(new StatusEffects.Poison(TimeSpan.FromSeconds(5.0), source)))
                {
                    GUI.GameLog.Write(Engine.Colors.GetLogColor(false, source, mobileTarget), $"{Entity.FormatName(source, false)} poisoned {Entity.FormatName(mobileTarget, true, source)}.");
                    Engine.DamageParticles.AddStatus("Poisoned", mobileTarget);
                }
                else
                {
                    // Reached when the roll fails, the target is dead after the hit, or Buffs.Add
                    // returned false.
                    GUI.GameLog.Write(Engine.Colors.GetLogColor(false, source, mobileTarget), $"{Entity.FormatName(source, false)} failed to poison {Entity.FormatName(mobileTarget, true, source)}.");
                }
            }
        }

        protected override string GetDesc()
        {
            return "Attack which has a 20% chance to poison your foe for 5 turns. " + StatusEffects.Poison.EffectDesc;
        }

        /// <summary>
        /// The damage figures match a normal physical melee attack; the poison adds nothing to
        /// them.
        /// </summary>
        public override int GetMinDamage() => MeleeAttack.GetMinDamage(this.Owner, true);

        public override int GetMaxDamage() => MeleeAttack.GetMaxDamage(this.Owner, true);

        public override string GetDamageType() => BaseAttack.DamageTypeToString(DamageType.Physical, true);

        public override string CardText => $"Stabbing with a rusty spork";
    }
}
