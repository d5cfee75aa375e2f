/*
 * Final-type Stealth modifier of -30, labelled with StealthPenalty's name so the two share one
 * identifier.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class StealthPenaltyMod : AttributeMod
	{
		#region Constructors

		public StealthPenaltyMod() : base(ModifierType.Final, StealthPenalty.BuffName, -30)
		{}

		#endregion
	}
}
