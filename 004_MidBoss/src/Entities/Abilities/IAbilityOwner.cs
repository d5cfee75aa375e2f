/*
 * Contract for whatever holds an Ability, including items as flagged by IsItem, exposing
 * activation state and stamina and mana costs; the extra costs are overloaded by target point or
 * target entity.
 */
using Galsavel.Framework.Xna.Particles;
using MidBoss.Combat;
using MidBoss.Graphics;
using System;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities.Abilities
{
    /// <summary>
    /// Delegate supplying a destination as a Point.
    /// </summary>
    public delegate Point GetChargeDestinationHandler();

    public interface IAbilityOwner
    {
        Ability Ability { get; }

        void Activate();
        void Deactivate(Boolean canceled);

        Boolean Active { get; }

        bool IsItem { get; }

        Int32 GetStaminaCost(Ability ability);
        Int32 GetManaCost(Ability ability);

        Int32 GetExtraManaCost(Ability ability, Point targetPos);
        Int32 GetExtraManaCost(Ability ability, IAttackable target);

        Int32 GetExtraStaminaCost(Ability ability, Point targetPos);
        Int32 GetExtraStaminaCost(Ability ability, IAttackable target);
    }
}
