/*
 * Death callback signature; allSources is optional and defaults to null.
 */
using System.Collections.Generic;

namespace MidBoss.Entities
{

	public delegate void DeathHandler(IMobile mobile, IMobile killedBy, IEnumerable<IEntity> allSources = null);

}
