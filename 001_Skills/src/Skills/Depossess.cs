/*
 * Depossess is a self-targeted, zero-cost skill that ends the current possession. It kills the
 * player's mobile and credits the kill to the source. Both CanTarget and Resolve refuse when the
 * player's mobile is already named "Imp".
 */
using System;

using MidBossClassic.Mobs;

namespace MidBossClassic.Skills {
    public class Depossess : Skill {
        public Depossess() : base("Depossess") {
            HitSound = "possess";
            Range = 0;
            CanTargetSelf = true;
            Desc = "Return to imp form";
            Cost = 0;
        }

        public override bool CanTarget(Mobile target) {
            if (Engine.Player.Mobile.GetName() == "Imp") {
                return false;
            }
            return base.CanTarget(target);
        }

        public override SkillResult Resolve(Mobile source, Mobile target) {
            // This repeats the CanTarget check, so Resolve also fails with the "nope" sound when
            // called directly on an imp.
            if (Engine.Player.Mobile.GetName() == "Imp") {
                return GetResult(false, "nope");
            }
            // kill yourself because you are no longer here!
            Engine.Player.Mobile.SetDead(source);
            return base.Resolve(source, target);
        }
    }
}
