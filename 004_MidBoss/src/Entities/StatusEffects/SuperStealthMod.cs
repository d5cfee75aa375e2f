/*
 * Final-type modifier of 1000, labelled with SuperStealth's name so the two share one identifier.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
    public class SuperStealthMod : AttributeMod
    {
        #region Constructors

        public SuperStealthMod() : base(ModifierType.Final, SuperStealth.BuffName, 1000)
        {}

        #endregion
    }
}
