namespace MidBoss
{
	public static class CharExtensions
	{
		/// <summary>
		/// Whether the letter is an English vowel (for "a" or "an" before a name).
		/// </summary>
		public static bool IsVowel(this char c)
		{
			return "aeiouAEIOU".IndexOf(c) >= 0;
		}
	}
}
