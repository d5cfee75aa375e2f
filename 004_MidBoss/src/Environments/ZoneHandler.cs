/*
 * Callback signature taking the Level being left and a target floor number.
 */
using System.Linq;

namespace MidBoss.Environments
{
	public delegate void ZoneHandler(Level from, int toFloor);
}
