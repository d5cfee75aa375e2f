/*
 * Final-type Speed modifier of -1, labelled with SpeedPenalty's name so the two share one
 * identifier.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class SpeedPenaltyMod : AttributeMod
	{
		#region Constructors

		public SpeedPenaltyMod() : base(ModifierType.Final, SpeedPenalty.BuffName, -1)
		{}

		#endregion
	}
}
