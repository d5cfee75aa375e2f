/*
 * Delegate returning a knockback destination as a Point.
 */
using Microsoft.Xna.Framework;

namespace MidBoss.Graphics
{
    public delegate Point GetKnockbackDestinationHandler();
}
