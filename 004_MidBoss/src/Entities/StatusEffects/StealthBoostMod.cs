/*
 * Final-type Stealth modifier of +30, labelled with StealthBoost's name so the two share one
 * identifier.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class StealthBoostMod : AttributeMod
	{
		#region Constructors

		public StealthBoostMod() : base(ModifierType.Final, StealthBoost.BuffName, 30)
		{ }

		#endregion
	}
}
