/*
 * Contract for things that can be interacted with, plus a CanInteract query.
 */
namespace MidBoss.Entities
{
    public interface IInteractible
    {
        void Interact();
        bool CanInteract { get; }
    }
}
