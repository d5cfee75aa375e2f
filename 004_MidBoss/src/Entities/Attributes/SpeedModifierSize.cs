/*
 * Base-type modifier with source "Size" that adjusts speed according to entity size.
 */
namespace MidBoss.Entities.Attributes
{
    public class SpeedModifierSize : AttributeMod
    {
        private const string source = "Size";

        public SpeedModifierSize()
            : base(ModifierType.Base, source)
        {

        }

        /// <summary>
        /// Builds a modifier whose BaseValue is set from the size table below.
        /// </summary>
        public static SpeedModifierSize FromSize(EntitySize size)
        {
            return new SpeedModifierSize()
            {
                BaseValue = BonusFromSize(size)
            };
        }

        private static int BonusFromSize(EntitySize size)
        {
            // Smaller entities gain speed: Tiny +2, Small +1, Medium 0, Large and Huge -1; any
            // other size gets 0.
            switch (size)
            {
                case EntitySize.Tiny:
                    return 2;

                case EntitySize.Small:
                    return 1;

                case EntitySize.Medium:
                    return 0;

                case EntitySize.Large:
                case EntitySize.Huge:
                    return -1;
            }

            return 0;
        }
    }
}
