using System;

namespace MidBoss
{
	
	#region SpawnableAttribute
	
	/// <summary>
	/// Represents a Spawnable, an object that can be spawned in the map or through the spawner
	/// </summary>
	[AttributeUsage (AttributeTargets.Class, Inherited=false)]
	public class SpawnableAttribute : Attribute
	{
		/// <summary>
		///     The internal name of the Spawnable, this is what the unique Cybernetic signature looks like as well
		/// </summary>
		public readonly string Name;
		
		#region Constructors
		
		#region SpawnableAttribute(name)
		
		/// <summary>
		///     Creates a new SpawnableAttribute
		/// </summary>
		public SpawnableAttribute (string name)
		{
			// Name is fixed here, while DisplayName and Plural are optional named arguments.
			// Inherited is false, so a subclass is only spawnable through its own attribute.
			Name = name;
		}
		
		#endregion
			
		#endregion
		
		#region DisplayName
		
		/// <summary>
		///		Gets or sets the name used in places like the Abraxis Lab Rat Gun, instead of the actual class name
		/// </summary>
		/// <value>The name of the display.</value>
		public string DisplayName { get; set; }
		
		#endregion

		#region Plural

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="MidBoss.SpawnableAttribute"/> is plural.
		/// </summary>
		/// <value><c>true</c> if plural; otherwise, <c>false</c>.</value>
		public bool Plural { get; set; }
		
		#endregion
	}
	
	#endregion
}
