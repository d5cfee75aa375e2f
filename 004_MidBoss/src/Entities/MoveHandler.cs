/*
 * Move callback; the destination is passed by ref so handlers can change it.
 */
using Microsoft.Xna.Framework;

namespace MidBoss.Entities
{
    public delegate void MoveHandler(IEntity entity, ref Point to, bool validateMove, bool checkReachable);
}
