/*
 * Declares the callback signature that receives a GameAction once it finishes.
 */
namespace MidBoss.Combat
{
    public delegate void ActionFinishHandler(GameAction action);
}
