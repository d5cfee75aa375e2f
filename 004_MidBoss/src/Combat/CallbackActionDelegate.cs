/*
 * Callback signature taking a mobile, the invoking CallbackAction and an untyped extra argument.
 */
using MidBoss.Entities;

namespace MidBoss.Combat
{
    public delegate void CallbackActionDelegate(IMobile mobile, CallbackAction action, object extra);
}
