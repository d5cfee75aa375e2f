/*
 * Turn-frequency attribute with a minimum of 1 that gets a size-based modifier added at
 * construction.
 */
using Galsavel.Framework;
using MidBoss.Graphics;

namespace MidBoss.Entities.Attributes
{
    public class Speed : ModifiableAttribute
    {
        private const string name = "Speed";
        private const string desc = "Determines how often you get turns.";

        public Speed(int value, SpeedModifierSize sizeMod)
            : base(name, value, 1, desc)
        {
            MinimumValue = 1;

            AddModifier(sizeMod);
        }
    }
}
