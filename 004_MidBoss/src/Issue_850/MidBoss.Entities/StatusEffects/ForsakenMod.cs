using MidBoss.Entities.Attributes;
using Galsavel.Framework.Xna.Inheritable;

namespace MidBoss.Entities.StatusEffects
{
	public class ForsakenMod : AttributeMod
	{
		public ForsakenMod() : 
			base(ModifierType.Final,
                Forsaken.BuffName, -5, false, 1)
		{
		}
	}
}
