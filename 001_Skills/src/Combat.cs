using System;
using MidBossClassic.Mobs;
using MidBossClassic.Skills;

namespace MidBossClassic
{
    /// <summary>
    /// Attacks and skills between mobiles. Physical attacks pit agility against agility to hit and
    /// strength against constitution for damage; magic pits magic against will for both.
    /// </summary>
    public static class Combat
    {
        public const double BaseHitChance = 0.75;
        public const double MinHitChance = 0.4;
        public const double MaxHitChance = 0.95;

        /// <summary>
        /// The chance that attack beats defense: an edge raises it by half the difference relative to the
        /// defense, a handicap lowers it by a quarter of the difference relative to the attack (as Fear's roll).
        /// </summary>
        public static double HitChance(int attack, int defense)
        {
            double diff = Math.Abs(attack - defense);
            double edge = 0;
            if (attack > defense)
                edge = diff / Math.Max(defense, 1) / 2;
            else if (attack < defense)
                edge = -diff / Math.Max(attack, 1) / 4;
            return MidBossMath.Clamp(BaseHitChance + edge, MinHitChance, MaxHitChance);
        }

        /// <summary>
        /// Damage of a hit: scalar * attack² / (attack + defense), rounded, at least 1.
        /// </summary>
        public static int Damage(int attack, int defense, double scalar)
        {
            attack = Math.Max(attack, 1);
            defense = Math.Max(defense, 0);
            double damage = scalar * attack * attack / (attack + defense);
            return Math.Max(1, (int)Math.Round(damage, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// A physical attack: null when there is nothing to attack, else the health the target lost
        /// (0 for a miss or an Ethereal negation).
        /// </summary>
        public static int? ResolvePhysicalAttack(Mobile source, Mobile target, double scalar)
        {
            if (source == null || target == null || target.Dead || target.Health <= 0)
                return null;
            if (!MidBossMath.Success(HitChance(source.Effective(source.Agi), target.Effective(target.Agi))))
            {
                Engine.Log(string.Format("{0} missed {1}.", Engine.GetName(source), Engine.GetName(target)));
                return 0;
            }
            var ethereal = target.GetSkill("Ethereal");
            if (ethereal != null && ethereal.Passive && ethereal.Resolve(target, source).Success)
                return 0;
            return Hit(source, target, Damage(source.Effective(source.Str), target.Effective(target.Con), scalar));
        }

        /// <summary>
        /// A magic attack: the health the target lost (0 for a miss).
        /// </summary>
        public static int ResolveMagicAttack(Mobile source, Mobile target, double scalar)
        {
            if (source == null || target == null || target.Dead || target.Health <= 0)
                return 0;
            if (!MidBossMath.Success(HitChance(source.Effective(source.Mag), target.Effective(target.Wil))))
            {
                Engine.Log(string.Format("{0} resisted the spell.", Engine.GetName(target)));
                return 0;
            }
            return Hit(source, target, Damage(source.Effective(source.Mag), target.Effective(target.Wil), scalar));
        }

        private static int Hit(Mobile source, Mobile target, int damage)
        {
            if (Game.GodMode && target == Engine.Player.Mobile)
                damage = 0;
            Engine.Log(string.Format("{0} hit {1} for {2} damage.", Engine.GetName(source), Engine.GetName(target), damage));
            return target.TakeDamage(damage, source);
        }

        public static SkillResult ResolveSkill(Skill skill, Mobile source, Mobile target)
        {
            Engine.Log(string.Format("{0} used {1}!", Engine.GetName(source), skill.Name));
            return skill.Resolve(source, target);
        }

        public static void InflictCondition(Mobile source, Mobile target, string condition)
        {
            target.AddCondition(condition);
            Engine.Log(string.Format("{0} inflicted {1} on {2}.", Engine.GetName(source), condition, Engine.GetName(target)));
        }
    }
}
