/*
 * Defines the combat contract for entities that can be hit: damage intake, defensive attributes,
 * buffs, dead and dying state, aggression, plus the enum of damage kinds.
 */
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using System.Collections.Generic;

namespace MidBoss.Combat
{
    /// <summary>
    /// Damage kinds passed to TakeDamage.
    /// </summary>
    public enum DamageType
    {
        Physical,
        Magical,
        Poison,
        Fire,
    }

    public interface IAttackable : IEntity
    {
        bool Paused { get; }
        /// <summary>
        /// allSources is optional and defaults to null; canCancelDeath is optional and defaults to
        /// true.
        /// </summary>
        void TakeDamage(int dam, bool critical, bool isProc, DamageType dmgType, Vector2 dmgDirection, IMobile source, IEnumerable<IEntity> allSources = null, bool canCancelDeath = true);
        Buffs Buffs { get; }
        bool IsDead { get; }
        bool IsDying { get; }
        AggressionType AggroType { get; set; }
        Health Health { get; }
        Evasion Evasion { get; }
        Toughness Toughness { get; }
        Resistance Resistance { get; }
        bool IsPlayer { get; }
        double PhysDmgReduction { get; }
        double MagDmgReduction { get; }
    }
}
