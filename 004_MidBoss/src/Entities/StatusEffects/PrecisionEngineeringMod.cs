/*
 * A final-type attribute modifier of 0.1, labelled with Entropy.BuffName like EntropyMod.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class PrecisionEngineeringMod : AttributeMod
	{
		public PrecisionEngineeringMod() : 
			base(ModifierType.Final,
                Entropy.BuffName, 0.1, false, 1)
		{
		}
	}
}
