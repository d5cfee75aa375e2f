/*
 * Delegate returning a bar's values as a pair of integers.
 */
using System.Collections.Generic;

namespace MidBoss.GUI
{
	public delegate KeyValuePair<int, int> GetBarValue();

}
