/*
 * Final-type Critical modifier of +20, labelled with CriticalBoost's name so the two share one
 * identifier.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class CriticalBoostMod : AttributeMod
	{
		#region Constructors

		public CriticalBoostMod() : base(ModifierType.Final, CriticalBoost.BuffName, 20)
		{}

		#endregion
	}
}
