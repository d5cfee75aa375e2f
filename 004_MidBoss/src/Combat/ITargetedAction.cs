/*
 * Contract for actions aimed at one IAttackable, exposing it and a RemoveOnTargetDeath flag.
 */
namespace MidBoss.Combat
{
    public interface ITargetedAction
    {
        IAttackable Target { get; }
        bool RemoveOnTargetDeath { get; }
    }
}
