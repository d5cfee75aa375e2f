/*
 * Callback signature for using an Ability through a given IAbilityOwner.
 */
using MidBoss.Entities.Abilities;

namespace MidBoss.GUI
{
    public delegate void UseAbilityEventHandler(Ability ability, IAbilityOwner owner);
    
}
