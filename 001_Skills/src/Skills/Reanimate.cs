/*
 * Reanimate is a passive death save. With a 20% chance it logs the revival, clears Dead, and
 * restores 30% of max health, rounded away from zero and never below 1.
 */
using System;

using MidBossClassic.Mobs;

namespace MidBossClassic.Skills {
    public class Reanimate : Skill {
        public Reanimate() : base("Reanimate") {
            Cost = 0;
            Passive = true;
            Desc = "20% chance to reanimate with 30% HP on death";
        }

        public override SkillResult Resolve(Mobile source, Mobile target) {
            if (MidBossMath.Success(0.2)) {
                string name = Engine.GetName(source);
                Engine.Log($"{name} died but reanimated!");
                source.Dead = false;
                // For example, MaxHealth 15 gives 4.5, which rounds to 5. MaxHealth 1 gives 0.3,
                // which rounds to 0 and is raised to 1.
                source.Health = Math.Max((int)Math.Round(source.MaxHealth * 0.3, MidpointRounding.AwayFromZero), 1);
                return base.Resolve(source, target);
            }
            return GetResult(false, null);
        }
    }
}
