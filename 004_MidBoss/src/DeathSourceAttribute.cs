using System;

namespace MidBoss
{
	/// <summary>
	/// Replaces the formatting of an each DeathSource's ToString() using optionally the DeathSource's frequently used
	/// exposed properties <see cref="Adjective"/>, <see cref="Verb"/>, <see cref="Entity"/> and <see cref="Article"/>.
	/// The resultant syntax would be 
	/// [Article] [Adjective] [Entity] [Verb] [the victim], like 'a foul bile corrupts (you/someone/etc.)!'
	/// </summary>
    [AttributeUsage (AttributeTargets.Class, Inherited=false, AllowMultiple=false)]
    public class DeathSourceAttribute : Attribute
    {
		/// <summary>
		/// The source's verb, substitutes for [Verb] in the death source description
		/// </summary>
		public string Verb { get; set; }
		/// <summary>
		/// The source's adjective, substitutes for [Adjective] in the death source description
		/// </summary>
		public string Adjective { get; set; }
		/// <summary>
		/// The source's entity (the agent killing the victim), substitutes for [Entity] in the death source description
		/// </summary>
		public string Entity { get; set; }
		/// <summary>
		/// The source's grammatical article, substitutes for [Article] in the death source description; note that character
		/// article agreement (ex. someone versus a character) are not automatically generated
		/// </summary>
		public string Article { get; set; }

		/// <summary>
		/// Custom formatting for the death source, replaces the syntax of [article] [adjective] [entity] [verb] [the victim]
		/// with the given text; use it to remove the [article] and [adjective] sections entirely, or reverse the syntax
		/// </summary>
		public string CustomFormat { get; set; }
    }
}
