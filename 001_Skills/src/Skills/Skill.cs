/*
 * Skill is the base for every skill. Its fields set range, cost, sounds, damage scalar and flags,
 * and subclasses overwrite them in their constructors. Subclasses override Resolve to apply
 * effects and end by calling base.Resolve, which reports success with HitSound. Failures are built
 * through GetResult. GetType finds a skill class by name through reflection.
 */
using System;
using System.Reflection;

using MidBossClassic.Mobs;

namespace MidBossClassic.Skills {
    public class Skill {
        public string Name;
        public int Range = 1;
        public bool Passive = false;
        public bool CanTargetSelf = false;
        public string SwingSound;
        public string HitSound;
        public bool IsAttack = false;
        public double DmgScalar = 1.0;
        public int Cost = 1;
        public string Desc = "";
        public bool Magical = true;

        public Skill(string name) {
            Name = name;
        }

        /// <summary>
        /// The default outcome is a success carrying HitSound, which subclasses reach by calling
        /// base.Resolve.
        /// </summary>
        public virtual SkillResult Resolve(Mobile source, Mobile target) {
            return GetResult(true, HitSound);
        }

        public SkillResult GetResult(bool success, string sound) {
            return new SkillResult(success, sound);
        }

        /// <summary>
        /// Only the player's mobile counts as self here, and it is refused unless CanTargetSelf is
        /// set.
        /// </summary>
        public virtual bool CanTarget(Mobile target) {
            if (!CanTargetSelf && target == Engine.Player.Mobile) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This matches the class name, not the display Name, so "LifeLeech" is found but "Life
        /// Leech" is not. It returns null when no type in this namespace matches.
        /// </summary>
        public static Type GetType(string skill) {
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes()) {
                if (type.Namespace == typeof(Skill).Namespace && type.Name == skill) {
                    return type;
                }
            }
            return null;
        }
    }
}
