/*
 * Keeps the tables that map spawn names to entity types and entity types to their constructors,
 * and builds entities through them. ReflectEntities must run first: it scans the executing
 * assembly for IEntity classes in the entity and item namespaces and fills both tables from their
 * Spawnable and SpawnAlias attributes. The public SpawnEntity overloads reduce a name, type or
 * floor number to one private method. That method assigns an ID, sets the position, records the
 * entity in EntityReferences, applies passives and registers it with a level. IDs come from a
 * shared static generator that ResetIDs replaces.
 */
using Galsavel.Framework;
using Galsavel.Framework.Collections;
using Galsavel.Framework.IO;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Environments;
using MidBoss.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace MidBoss.Entities
{
	/// <summary>
	/// Controls entity creation and applies appropriate data
	/// </summary>
	public static class Spawner
	{
		/// <summary>
		/// Used by every spawn that is given no id; ResetIDs swaps in a new generator, so later IDs
		/// come from that one.
		/// </summary>
		static IDGenerator idGen = new IDGenerator();

		/// <summary>
		/// Floors to which the spawner is connected.
		/// This is a setter so other elements calling the Spawner also get the floors.
		/// </summary>
		public static Dictionary<int, Level> Levels { get; set; }
		public static Dictionary<Type, SpawnableEntity> SpawnableEntities { get { return spawnables; } }

		/// <summary>
		/// Filled by AddSpawnAlias with an entry per type that has a constructor taking a single
		/// long?; null until ReflectEntities runs.
		/// </summary>
		static Dictionary<Type, SpawnableEntity> spawnables;
		/// <summary>
		/// Maps each Spawnable name and each SpawnAlias name to its type; names are unique, because
		/// a duplicate makes AddSpawnAlias throw.
		/// </summary>
		static Dictionary<string, Type> aliasses;

		/// <summary>
		/// The entity is built with no level and no position and with passives applied, then cast
		/// to IItem and filled from the XML.
		/// </summary>
		public static MidBoss.Items.IItem SpawnInventoryItemFromXml(XElement xml, string name, long id)
		{
			if (!aliasses.ContainsKey(name)) throw new SpawnException("Cannot spawn entity with internal name '{0}', alias not found.", name);
			var entity = SpawnEntity(spawnables[aliasses[name]], null, true, null, null, id, true);
			var item = entity as IItem;
			if (item == null) throw new SpawnException("Spawned entity '{1}' with internal name '{0}', but could not be cast to IItem.", name, entity.ToString());
			item.Load(xml);
			return item;
		}

		/// <summary>
		/// Unlike the item path, passives are not applied here. Load runs before RegisterEntity, so
		/// the level receives the entity with its loaded state, and a null level leaves it only in
		/// EntityReferences.
		/// </summary>
		public static IEntity SpawnEntityFromXml(XElement xml, string name, Level level, long id)
		{
			if (!aliasses.ContainsKey(name)) throw new SpawnException("Cannot spawn entity with internal name '{0}', alias not found.", name);
			var entity = SpawnEntity(spawnables[aliasses[name]], null, true, null, null, id, false);
			entity.Load(xml);
			if (level != null) level.RegisterEntity(entity);
			return entity;
		}

		/// <summary>
		/// Example: SpawnEntity("Imp", 2, 5, null) maps the name to its type and looks up
		/// Levels[2]. The private overload then sets X to 5, while Y keeps the value the new entity
		/// already had.
		/// </summary>
		public static IEntity SpawnEntity(string name, int floor, int? x, int? y, long? id = null, bool applyBuffs = true)
		{
			if (!aliasses.ContainsKey(name)) throw new SpawnException("Cannot spawn entity with internal name '{0}', alias not found.", name);
			return SpawnEntity(aliasses[name], floor, x, y, id, applyBuffs);
		}

		/// <summary>
		/// Throws a SpawnException if Levels was never set or the floor number is absent;
		/// spawnables[entityType] is read for the message, so an unregistered type fails at that
		/// lookup too.
		/// </summary>
		public static IEntity SpawnEntity(Type entityType, int floor, int? x, int? y, long? id = null, bool applyBuffs = true)
		{
			if (Levels == null) throw new SpawnException("Tried to spawn {0}, but no floors were loaded.", spawnables[entityType].Name);
			if (!Levels.ContainsKey(floor)) throw new SpawnException("Tried to spawn {0} on floor {1}, but floor was not loaded.",spawnables[entityType].Name, floor);
			return SpawnEntity(spawnables[entityType], Levels[floor], x, y, id, applyBuffs);
		}

		public static IEntity SpawnEntity(string name, Level level, int? x, int? y, long? id = null, bool applyBuffs = true)
		{
			if (!aliasses.ContainsKey(name)) throw new SpawnException("Cannot spawn entity with internal name '{0}', alias not found.", name);
			return SpawnEntity(aliasses[name], level, x, y, id, applyBuffs);
		}

		public static IEntity SpawnEntity(string name, int? x = null, int? y = null, long? id = null, bool applyBuffs = true)
		{
			if (!aliasses.ContainsKey(name)) throw new SpawnException("Cannot spawn entity with internal name '{0}', alias not found.", name);
			return SpawnEntity(aliasses[name], x, y, id, applyBuffs);
		}

		public static IEntity SpawnEntity(Type entityType, Level level, int? x, int? y, long? id = null, bool applyBuffs = true)
		{
			return SpawnEntity(spawnables[entityType], level, x, y, id, applyBuffs);
		}

		public static IEntity SpawnEntity(Type entityType, int? x = null, int? y = null, long? id = null, bool applyBuffs = true)
		{
			return SpawnEntity(spawnables[entityType], x, y, id, applyBuffs);
		}

		/// <summary>
		/// Overloads taking a Level pass allowNullLevel as false, so a null level makes the private
		/// overload throw.
		/// </summary>
		public static IEntity SpawnEntity(SpawnableEntity entity, Level level, int? x, int? y, long? id = null, bool applyBuffs = true)
		{
			return SpawnEntity(entity, level, false, x, y, id, applyBuffs);
		}

		/// <summary>
		/// Overloads without a level allow a null level, so the entity is created and referenced
		/// but added to no level.
		/// </summary>
		public static IEntity SpawnEntity(SpawnableEntity entity, int? x = null, int? y = null, long? id = null, bool applyBuffs = true)
		{
			return SpawnEntity(entity, null, true, x, y, id, applyBuffs);
		}

		/// <summary>
		/// Spawn an entity, register its reference and add it to the given level, if any.
		/// </summary>
		/// <param name="entity"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		private static IEntity SpawnEntity(SpawnableEntity entity, Level level, bool allowNullLevel, int? x, int? y, long? id = null, bool applyBuffs = true)
		{
			// A caller-supplied id is kept as is, which is how the XML paths keep the id they are
			// given; otherwise the shared generator supplies one.
			if (id == null) id = GetID();
			IEntity e = InstanceEntity(entity, id);

			// Starts from the entity's own coordinates, so giving only x or only y changes just
			// that axis; SetPosition runs only when at least one was given.
			var pos = new Point(e.X, e.Y);
			if (x != null) pos.X = x.Value;
			if (y != null) pos.Y = y.Value;

			if (x != null || y != null) e.SetPosition(pos, recentre: false);

			// The null-level rule is checked before the entity is referenced, so a rejected spawn
			// is never added to EntityReferences.
			if (level == null && !allowNullLevel) throw new SpawnException("Tried to spawn {0} on null floor.", entity.Name);
			EntityReferences.Add(e.ID, e);
			// Passives run only for IMobile entities and only when applyBuffs is set, and this
			// happens before the level sees the entity.
			if (applyBuffs && e is IMobile) (e as IMobile).ApplyPassives();
			// The flag passed to RegisterEntity is true only when both x and y were given.
			if (level != null) level.RegisterEntity(e, x != null && y != null);
			return e;
		}

		/// <summary>
		/// Applies the same per-axis position rule but neither adds the entity to EntityReferences
		/// nor applies passives, so it suits entities that already exist.
		/// </summary>
		public static void AddEntityToLevel(IEntity ent, Level level, int? x = null, int? y = null)
		{
			var pos = ent.Position;
			if (x != null) pos.X = x.Value;
			if (y != null) pos.Y = y.Value;

			if (x != null || y != null) ent.SetPosition(pos, recentre: false);

			level.RegisterEntity(ent);
		}

		public static IEntity InstanceEntity(string name, long? id = null)
		{
			if (!aliasses.ContainsKey(name)) throw new SpawnException("Cannot create instance of entity with internal name '{0}', alias not found.", name);
			return InstanceEntity(spawnables[aliasses[name]], id);
		}

		/// <summary>
		/// Only constructs through the SpawnableEntity; the result is not positioned, referenced or
		/// placed on a level.
		/// </summary>
		public static IEntity InstanceEntity(SpawnableEntity entity, long? id = null)
		{
			return entity.Spawn(id);
		}

		/// <summary>
		/// Removes only the ID reference; the entity is not taken off any level here.
		/// </summary>
		public static void DespawnEntity(IEntity entity)
		{
			EntityReferences.Remove(entity.ID);
		}

		/// <summary>
		/// A plain prefix test on the namespace string, so sub-namespaces such as
		/// MidBoss.Entities.StatusEffects match, and types with no namespace never do.
		/// </summary>
		static bool IsNamespace(List<string> namespaces, Type type)
		{
			return namespaces.Where(n => type.Namespace != null && type.Namespace.StartsWith(n)).FirstOrDefault() != null;
		}

		public static void ReflectEntities()
		{
			// Basically resets the reflector (for dev mode)
			spawnables = new Dictionary<Type, SpawnableEntity>();
			aliasses = new Dictionary<string, Type>();

			var ass = Assembly.GetExecutingAssembly();
			// Registered types must expose a constructor with exactly one long? parameter, the
			// same shape as Imp(long? id).
			Type[] constructor = new Type[]
			{
				typeof(long?)
			};
			List<string> allowedNamespaces = new List<string>()
			{
				"MidBoss.Entities",
				"MidBoss.Items"
			};

			foreach (var t in ass.GetTypes())
			{
				// Do not allow any types from outside the entities and items namespaces
				// for consistancy reasons
				if (
					!IsNamespace(allowedNamespaces, t)
				    || !t.IsClass
					|| !t.GetInterfaces().Contains(typeof(IEntity))) continue;

				// GetInterfaces includes inherited interfaces, so classes that implement IEntity
				// through a base class pass the filter. The Spawnable name is registered before
				// any SpawnAlias names, and each name goes through the same duplicate check.
				SpawnableAttribute attrib = t.GetCustomAttribute(typeof(SpawnableAttribute)) as SpawnableAttribute;
				if (attrib != null) AddSpawnAlias(attrib.Name, t, constructor, false);

				foreach (var alias in t.GetCustomAttributes(typeof(SpawnAliasAttribute), false))
				{
					var attr = alias as SpawnAliasAttribute;
					if (attr != null) AddSpawnAlias(attr.Name, t, constructor, true);
				}
			}
		}

		static void AddSpawnAlias(string name, Type type, Type[] constructor, bool isAlias)
		{
			// An empty or duplicate name aborts the whole scan, since ReflectEntities does not
			// catch the exception.
			if (string.IsNullOrEmpty(name))
				throw new SpawnException("Invalid Spawnable entry for type '{0}', name was null or empty.", type.Name);
			if (aliasses.ContainsKey(name))
				throw new SpawnException("Duplicate internal name '{0}' in type '{1}', was already assigned to type '{2}'.", name, type.Name, aliasses[name].Name);

			// If the type lacks the long? constructor it gets no spawnables entry, but its name is
			// still recorded in aliasses below.
			var info = type.GetConstructor(constructor);
			if (info != null)
				spawnables[type] = new SpawnableEntity(type, name, info);

			aliasses[name] = type;

			// Every mobile type must carry a HazardAttribute, and its data is set on the type's
			// SpawnableEntity.
			if (typeof(IMobile).IsAssignableFrom(type))
			{
				HazardAttribute attrib = type.GetCustomAttribute(typeof(HazardAttribute)) as HazardAttribute;
				if (attrib != null)
				{
					spawnables[type].SetHazard(attrib);
				}
				else
				{
					throw new SpawnException("No Hazard attribute found on spawnable entity '{0}' in type '{1}'. Example usage: '{2}'.", name, type.Name, HazardAttribute.ExampleUsage);
				}
			}

			Log.WriteLine("Added spawnable {2}{0} ({1})", name, type.GetAssemblyQualifiedName(), isAlias ? "alias " : "");
		}

		/// <summary>
		/// Replaces the shared generator with one built from minimumID; IDs handed out earlier are
		/// left as they are.
		/// </summary>
		internal static void ResetIDs(long minimumID = -1)
		{
			idGen = new IDGenerator(minimumID);
		}

		internal static long GetID()
		{
			return idGen.GetID();
		}

		internal static long GetCurrentID()
		{
			return idGen.GetCurrentID();
		}
	}
}
