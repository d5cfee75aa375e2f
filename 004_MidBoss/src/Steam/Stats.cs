#if GALSAVEL_COMPATIBLE
namespace MidBoss.Steam
{
	/// <summary>
	/// An abstract statistic in Steam.
	/// </summary>
	public abstract class Stat
	{
		/// <summary>
		/// The name of this stat.
		/// </summary>
		public readonly string Name;

		/// <summary>
		/// Initializes a new instance of the Stat class.
		/// </summary>
		/// <param name="name">The name of the stat.</param>
		public Stat(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Gets a string containing the name of the stat.
		/// </summary>
		/// <returns>A string containing the stat name.</returns>
		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// A typed statistic in Steam.
	/// </summary>
	/// <typeparam name="T">A type of value, i.e. float or int.</typeparam>
	public class Stat<T> : Stat where T: struct
	{
		/// <summary>
		/// The value of this stat.
		/// </summary>
		public T Value;

		/// <summary>
		/// Initializes a new instance of the Stat class.
		/// </summary>
		/// <param name="name">The name of the stat.</param>
		public Stat(string name) : base(name)
		{
			Value = default(T);
		}

		/// <summary>
		/// Gets a string containing the name and value of the stat.
		/// </summary>
		/// <returns>A string containing the stat name.</returns>
		public override string ToString()
		{
			return (Name + ": " + Value);
		}
	}
}
#endif
