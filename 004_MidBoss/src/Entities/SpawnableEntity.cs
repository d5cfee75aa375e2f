/*
 * Creates entities by invoking a reflected constructor with an optional ID, and holds hazard data
 * for that entity type. Hazard, Special and Variety stay 0 and false until SetHazard copies them
 * from a HazardAttribute.
 */
using Galsavel.Framework.IO;
using MidBoss.Items;
using System;
using System.Reflection;

namespace MidBoss.Entities
{
	public class SpawnableEntity
	{
		public Type Type { get { return type; } }
		public string Name { get { return name; } }
		public ConstructorInfo Constructor { get { return constructor; } }
		public int Hazard { get { return hazard; } }
		public bool Special { get { return special; } }
		public bool Variety { get { return variety; } }

		Type type;
		string name;
		ConstructorInfo constructor;
		int hazard = 0;
		bool special = false;
		bool variety = false;

		public SpawnableEntity(Type type, string name, ConstructorInfo constructor)
		{
			this.type = type;
			this.name = name;
			this.constructor = constructor;
		}

		public IEntity Spawn(long? id = null)
		{
			try
			{
				// The constructor is called with exactly one argument, so it must take a single
				// parameter that accepts a nullable long; a missing ID is passed as null.
				return (IEntity)constructor.Invoke(new object[] { id });
			}
			catch (Exception e)
			{
				// The ID appears in the log only when one was given. The constructor signature is
				// logged too before the exception is rethrown.
				string info = "Could not spawn SpawnableEntity of type " + type.FullName + (id != null ? " and ID " + id.Value : "") + Environment.NewLine;
				info += "Constructor: " + constructor.ToString();
				Log.WriteLine(LogType.Error, info);
				throw e;
			}

		}

		public void SetHazard(HazardAttribute hazard)
		{
			this.hazard = hazard.Value;
			this.special = hazard.Special;
			this.variety = hazard.Variety;
		}
	}
}
