/*
 * A modifier of 300 of type Base, unlike the Final type the potion mods use, labelled with
 * SuperSaiyimp's name.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
    public class SuperSaiyimpMod : AttributeMod
    {
		#region Constructors

		public SuperSaiyimpMod() : base(ModifierType.Base, SuperSaiyimp.BuffName, 300)
		{}

		#endregion
	}
}
