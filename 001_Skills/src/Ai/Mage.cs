/*
 * A caster variant of Aggressive. When it is not adjacent to the player, it may use a ranged skill
 * before falling back to chasing, and it uses skills in melee more often.
 */
using System.Collections.Generic;
using MidBossClassic.Mobs;
using MidBossClassic.Pathing;
using MidBossClassic.Skills;

namespace MidBossClassic.Ai
{
    public class Mage : Aggressive
    {

        public Mage(Mobs.Mobile mob, int sightRange = 7, double aggression = 0.5) : base(mob, sightRange, aggression)
        {
            // Raised from the base 0.2; this also applies to the skill roll inside Attack.
            SkillChance = 0.66;
        }

        public override Activity Tick()
        {
            double dist = ScanForPlayer();
            if (dist > -1)
            {
                if (DetectPlayer())
                {
                    if (!Aggro)
                    {
                        Parent.Aggro();
                    }
                    if (InRange(1, dist))
                    {
                        if (Parent.World.CheckLos(new POINT(Parent.X, Parent.Y), new POINT(Engine.Player.Mobile.X, Engine.Player.Mobile.Y)))
                        {
                            return Attack(Engine.Player.Mobile);
                        }
                    }
                    // Only reached when the player is not both adjacent and in line of sight. Each
                    // non-passive skill is kept if the player passes InRange for its Range; for
                    // example, Range 4 at a rough distance of 9 fails the limit of 8.
                    if (Parent.World.CheckLos(new POINT(Parent.X, Parent.Y), new POINT(Engine.Player.Mobile.X, Engine.Player.Mobile.Y)))
                    {
                        List<Skill> skills = new List<Skill>();
                        skills.AddRange(Parent.Skills);
                        for (int i = skills.Count - 1; i >= 0; i--)
                        {
                            if (skills[i].Passive || !InRange(skills[i].Range, dist))
                            {
                                skills.RemoveAt(i);
                            }
                        }
                        // A failed roll or no usable skill falls through to PathTo, so the mage
                        // closes in instead.
                        if (skills.Count > 0 && MidBossMath.Success(SkillChance))
                        {
                            return new ActAttack(Parent, Engine.Player.Mobile, skills[Rng.RandInt(0, skills.Count - 1)]);
                        }
                    }
                    PathTo(Engine.Player.Mobile.X, Engine.Player.Mobile.Y);
                }
            }
            else
            {
                Aggro = false;
                Meander();
            }

            return base.Tick();
        }
    }
}
