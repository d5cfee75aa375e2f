/*
 * Creates a damage modifier whose base multiplier depends on entity size, with larger sizes
 * getting a bonus and small ones a penalty.
 */
namespace MidBoss.Entities.Attributes
{
	public class DamageModifierSize : AttributeMod
	{
		private const string source = "Size";
		
		public DamageModifierSize() : base(ModifierType.Base, source, 0, false, 1)
		{
		}
		
		public static DamageModifierSize FromSize(EntitySize size)
		{
			return new DamageModifierSize() { BaseMultiplier = BonusFromSize(size) };
		}
		
		private static double BonusFromSize(EntitySize size)
		{
			// Huge gives 0.20 and Small 0.10 less, while any unlisted size falls through to 0.
			switch (size)
			{
				case EntitySize.Large:
					return 0.10;
				case EntitySize.Huge:
					return 0.20;
				case EntitySize.Tiny:
				case EntitySize.Small:
					return -0.10;
				default:
					return 0.0;
			}
		}
	}
}
