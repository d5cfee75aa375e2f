/*
 * Final-type Accuracy modifier of +25, labelled with AccuracyBoost's name so the two share one
 * identifier.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class AccuracyBoostMod : AttributeMod
	{
		#region Constructors

		public AccuracyBoostMod() : base(ModifierType.Final, AccuracyBoost.BuffName, 25)
		{}

		#endregion
	}
}
