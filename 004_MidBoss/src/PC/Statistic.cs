/*
 * Holds a description with an optional count; ToString returns only the description.
 */
namespace MidBoss.PC
{
	public struct Statistic
	{
		public readonly string Description;
		public readonly int Count;
		public readonly bool HasCount;

		public Statistic(string description)
		{
			this.Description = description;
			// Count is -1 here, so check HasCount rather than Count to tell whether a count
			// exists.
			this.Count = -1;
			this.HasCount = false;
		}

		public Statistic(string description, int count)
		{
			this.Description = description;
			this.Count = count;
			this.HasCount = true;
		}

		public override string ToString() => this.Description;
	}
}
