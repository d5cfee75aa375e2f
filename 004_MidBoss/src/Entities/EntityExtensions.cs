namespace MidBoss.Entities
{
	public static class EntityExtensions
	{
		/// <summary>
		/// The entity's name for the game log, as Entity.FormatName gives it.
		/// </summary>
		public static string FormatName(this IEntity entity, bool lowerCase = false, IEntity src = null, bool possessive = false)
		{
			return Entity.FormatName(entity, lowerCase, src, possessive);
		}
	}
}
