/*
 * Death callback whose ref cancelUnload parameter lets handlers change that flag.
 */
using MidBoss.Entities;
using System.Collections.Generic;

namespace MidBoss.Environments
{

	public delegate void MobileDeathHandler(IMobile mobile, IMobile killedBy, IEnumerable<IEntity> allSources, ref bool cancelUnload);

}
