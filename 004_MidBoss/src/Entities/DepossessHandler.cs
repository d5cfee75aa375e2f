/*
 * Depossession callback; newMobile is passed by ref so handlers can replace it.
 */
using MidBoss.PC;
using System.Collections.Generic;

namespace MidBoss.Entities
{
	public delegate void DepossessHandler(IMobile mobile, ref IMobile newMobile, bool involuntary, List<Form> newForms, bool isRespawn);
}
