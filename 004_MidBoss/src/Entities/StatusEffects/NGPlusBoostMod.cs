/*
 * Final-type modifier worth Ceiling(Engine.NGPlusBoost*16/4.0), read at construction; a boost of 1
 * gives 4.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class NGPlusBoostMod : AttributeMod
	{
		public NGPlusBoostMod() : 
			base(ModifierType.Final, NGPlusBoost.BuffName, Galsavel.Framework.Calc.Ceiling(Engine.NGPlusBoost*16/4.0), false, 1)
		{
		}
	}
}
