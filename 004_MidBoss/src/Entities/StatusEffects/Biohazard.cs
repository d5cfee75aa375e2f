/*
 * Defines a passive, non-stacking status effect that reacts when its holder takes damage:
 * physical, non-proc hits have a small chance to poison the attacker for three seconds.
 */
using System;
using MidBoss.Combat;
using MidBoss.GUI;

namespace MidBoss.Entities.StatusEffects
{
    public class Biohazard : StatusEffect
    {
        const string name = "Biohazard";
        const StatusStackType stacking = StatusStackType.None;

        public static string BuffName { get { return name; } }
        public static string BuffDesc { get { return "10% chance to poison for 3 turns when physically damaged."; } }

        public Biohazard() : base(null, name, "status_biohazard", stacking, TimeSpan.Zero, true)
        {
        }

        protected override string GetDesc()
        {
            return BuffDesc;
        }

        public override void OnDamagedEffects(IMobile attacker, DamageType damageType, bool critical, bool isProc)
        {
            // Proc damage is excluded, so only direct physical hits can trigger the poison.
            if (damageType == DamageType.Physical && Target != null && !isProc)
            {
                // The roll uses the holder's Random and succeeds below 0.05, so about one physical
                // hit in twenty poisons.
                if (Target.Random.NextDouble() < 0.05)
                {
                    // The Poison goes on the attacker with the holder as its source; the log line
                    // and particle appear only when Add reports that the poison was applied.
                    if (attacker.Buffs.Add(new Poison(TimeSpan.FromSeconds(3), Target)))
                    {
                        GameLog.Write(Engine.Colors.GetLogColor(false, Target, attacker),
                            "{0} poisoned {1}.",
                            Target.FormatName(false), attacker.FormatName(true, Target));
                        Engine.DamageParticles.AddStatus("Poisoned", attacker);
                    }
                }
            }
        }
    }
}
