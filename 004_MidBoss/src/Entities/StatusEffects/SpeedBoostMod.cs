/*
 * Final-type Speed modifier of +1, labelled with SpeedBoost's name so the two share one
 * identifier.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class SpeedBoostMod : AttributeMod
	{
		#region Constructors

		public SpeedBoostMod() : base(ModifierType.Final, SpeedBoost.BuffName, 1)
		{}

		#endregion
	}
}
