/*
 * A final-type attribute modifier of -0.2, labelled with Entropy's buff name.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class EntropyMod : AttributeMod
	{
		public EntropyMod() : 
			base(ModifierType.Final,
                Entropy.BuffName, -0.2, false, 1)
		{
		}
	}
}
