using Galsavel.Framework;

namespace MidBoss.Entities
{
	/// <summary>
	/// Exceptions during spawner operation
	/// </summary>
	public class SpawnException : CustomException
	{
		/// <summary>
		/// The message is built with string.Format, so literal braces in formatString must be
		/// doubled.
		/// </summary>
		public SpawnException(string formatString, params object[] args) : base(string.Format(formatString, args))
		{

		}
	}
}
