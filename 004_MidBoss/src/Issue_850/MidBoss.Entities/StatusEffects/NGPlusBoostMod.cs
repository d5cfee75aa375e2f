using MidBoss.Entities.Attributes;
using Galsavel.Framework.Xna.Inheritable;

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
