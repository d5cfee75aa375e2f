/*
 * Keeps a lightweight value handle to a game entity as a long id and resolves it on demand through
 * the static EntityReferences registry, which maps ids to live entities. Id 0 means no entity: the
 * Entity getter returns null for it, and the setter stores it when given null.
 * EntityReferences.Initialize must run before any Add, Remove or Entity lookup, because that is
 * where the dictionary is created. XML saving stores only the id. Equality and hashing compare ids
 * alone.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using MidBoss.GUI;
using MidBoss.Entities.StatusEffects;
using Galsavel.Framework;
using Galsavel.Framework.Xml;

namespace MidBoss.Entities
{
	public struct EntityReference : Galsavel.Framework.Xml.IXSerializable<EntityReference>, IEquatable<EntityReference>
	{
		/// <summary>
		/// Matches the id the Entity property treats as empty.
		/// </summary>
		public const int Null = 0;
		
		private long id;
		
		public EntityReference(long id)
		{
			this.id = id;
		}
		
		/// <summary>
		/// This can be risky if the id of the entity changes after this call
		/// </summary>
		public EntityReference(IEntity entity)
		{
			this.id = 0;
			// A struct constructor must assign every field before it can use a property on this,
			// so id is zeroed first and the setter then copies entity.ID.
			this.Entity = entity;
		}
		
		public XElement ToXml (string name = null)
		{
			XElement element = new XElement("EntityReference");
			// The name attribute is written only when a non-empty name is given.
			if(!name.IsNullOrEmpty())
			    element.Add(new XAttribute("name", name));
			element.Add(new XAttribute("id", id));
			return element;
		}
		
		public EntityReference FromXml (XElement xml)
		{
			// A missing id attribute reads as 0, so the reference loads as empty. The struct is
			// returned, so callers should take the result from the return value.
			id = xml.AttributeToLong("id", 0);
			return this;
		}
		
		public object FillFromXml(XElement xml)
		{
			// Returns the filled struct boxed as object.
			return FromXml(xml);
		}
		
		public override bool Equals (object obj)
		{
			if(obj == null)
			{return false;}
			
			EntityReference? others = obj as EntityReference?;
			if(others == null)
			{return false;}
			
			// The as-cast yields null for any object that is not a boxed EntityReference, so other
			// types compare unequal.
			return others.Value.id == id;
		}
		
		public bool Equals (EntityReference reference)
		{
			if(reference == null)
			{
				return false;
			}
			
			return reference.id == id;
		}
		
		public static bool operator == (EntityReference a, EntityReference b) {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if ((object) a == null || (object) b == null)
            {
                return false;
            }
			
			return a.id == b.id;
        }

        public static bool operator != (EntityReference a, EntityReference b) {
            return !(a == b);
        }
		
		public override int GetHashCode ()
		{
			// The hash comes from the id alone, so references that are equal by id hash alike.
			return id.GetHashCode();
		}
		
		public long ID
		{
			get {return id;}
			set {id = value;}
		}
		
		public IEntity Entity
		{
			get {
				// The lookup runs on every access. The result follows whatever entity is currently
				// registered under the id, and is null once the id has been removed.
				if(id != 0 && EntityReferences.Entities.ContainsKey(id))
				{
					return EntityReferences.Entities[id];
				}
				return null;
			}
			set {
				if(value != null)
				{
					// Captures the entity's ID at assignment time only.
					this.id = value.ID;
				}
				else {this.id = 0;}
			}
		}
	}
	
	public static class EntityReferences
	{
		/// <summary>
		/// Stays null until Initialize runs. Calling Initialize again discards all earlier
		/// registrations.
		/// </summary>
		static Dictionary<long, IEntity> entities;

		public static void Initialize()
		{
			entities = new Dictionary<long, IEntity>();
		}
		
		public static void Add(long id, IEntity entity)
		{
			// Uses indexer assignment, so registering an existing id replaces its entity instead
			// of throwing.
			entities[id] = entity;
		}
		
		public static void Remove(long id)
		{
			entities.Remove(id);
		}
		
		public static Dictionary<long,IEntity> Entities
		{
			get {return entities;}
		}
	}
}
