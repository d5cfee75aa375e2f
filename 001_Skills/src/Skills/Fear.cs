/*
 * Fear is a Wil-contested debuff with a range of 4. The hit chance starts at 0.5, shifts by the
 * Wil gap, and is clamped to between 0.2 and 0.8. On a hit it inflicts the "Fear" condition, sets
 * its strength to half the player's level for an imp or half the caster's hazard rating otherwise,
 * and restarts the timer with a new duration.
 */
using System;

using MidBossClassic.Mobs;
using MidBossClassic.Maps;

namespace MidBossClassic.Skills {
    public class Fear : Skill {
        public Fear() : base("Fear") {
            HitSound = "envenom";
            SwingSound = "magic";
            IsAttack = false;
            Desc = "Debuff to all stats, Wil based to-hit";
            Range = 4;
            Cost = 4;
        }

        public override SkillResult Resolve(Mobile source, Mobile target) {
            double diff = Math.Abs(source.Wil - target.Wil);
            // Both divisors are at least 1, so a Wil of zero never divides by zero.
            double div1 = Math.Max(target.Wil, 1);
            double div2 = Math.Max(source.Wil, 1);
            double resist;
            // The bonus when stronger is the gap over the target's Wil, halved. The penalty when
            // weaker is the gap over the source's Wil, quartered. For example, Wil 10 against 5
            // gives 0.5, so the chance is 1.0 clamped to 0.8. Wil 5 against 10 gives -0.25, so the
            // chance is 0.25.
            if (source.Wil > target.Wil) {
                resist = diff / div1 / 2;
            } else if(source.Wil < target.Wil) {
                resist = -diff / div2 / 4;
            } else {
                resist = 0;
            }
            double multiplier = MidBossMath.Clamp(0.5 + resist, 0.2, 0.8);
            if (!MidBossMath.Success(multiplier)) {
                return GetResult(false, null);
            }
            // inflict the condition
            Combat.InflictCondition(source, target, "Fear");
            if (source.GetName() == "Imp") {
                target.SetFearStrength(Engine.Player.Level / 2);
            } else {
                target.SetFearStrength(HazardRating.Get(source.GetName()) / 2);
            }
            target.FearTime = 0;
            target.FearDuration = 5 + Rng.RandInt(0, 5);
            return base.Resolve(source, target);
        }
    }
}
