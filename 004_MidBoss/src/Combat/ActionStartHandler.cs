/*
 * Declares the callback signature that receives a GameAction when it starts.
 */
namespace MidBoss.Combat
{
    public delegate void ActionStartHandler(GameAction action);
}
