/*
 * Final-type Critical modifier of -20, labelled with CriticalPenalty's name so the two share one
 * identifier.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class CriticalPenaltyMod : AttributeMod
	{
		#region Constructors

		public CriticalPenaltyMod() : base(ModifierType.Final, CriticalPenalty.BuffName, -20)
		{}

		#endregion
	}
}
