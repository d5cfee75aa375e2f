/*
 * Modifier tagged with the source "Champion". Create fills its base value and multiplier through
 * property setters after construction.
 */
namespace MidBoss.Entities.Attributes.Modifiers
{
	public class GodChampionModifier : AttributeMod
	{
		private const string source = "Champion";
		
		public GodChampionModifier() : base(ModifierType.Base, source, 0, false, 1)
		{
		}
		
		public static GodChampionModifier Create(int value, double bonus)
		{
			return new GodChampionModifier() { BaseValue = value, BaseMultiplier = bonus };
		}
	}
}
