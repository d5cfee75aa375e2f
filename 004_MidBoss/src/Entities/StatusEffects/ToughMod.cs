/*
 * A modifier of 0.1 of type Base rather than Final, labelled with Tough's name.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class ToughMod : AttributeMod
	{
		#region Constructors

		public ToughMod() : base(ModifierType.Base, Tough.BuffName, 0.1)
		{}

		#endregion
	}
}
