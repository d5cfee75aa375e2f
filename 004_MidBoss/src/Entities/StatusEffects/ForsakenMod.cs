/*
 * A final-type attribute modifier of -5, labelled with Forsaken's buff name.
 */
using MidBoss.Entities.Attributes;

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
