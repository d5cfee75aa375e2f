/*
 * Models a stackable attribute modifier whose identity is its source and modifier type. Value and
 * multiplier are the base amounts multiplied by the current stack count. AddStacks and
 * RemoveStacks merge another mod's stack count into this one and keep the count inside the allowed
 * range. Only curStacks is added to the XML on top of the base attribute data.
 */
namespace MidBoss.Entities.Attributes
{
	using Galsavel.Framework.Xml;
	using System;
	using System.Xml.Linq;
	
	public abstract class AttributeMod : BaseAttribute, IEquatable<AttributeMod>
	{
		private ModifierType type;
		private string source;
		private bool stacks;
		private int maxStacks,
		            curStacks;
		
		public AttributeMod() : base()
		{
			source = "";
		}
		
		public AttributeMod(ModifierType type, string source) : this(type, source, 0, 0, false, 1)
		{
		}
		
		public AttributeMod(ModifierType type, string source, int value, bool stacks = false, int maxStacks = 1) : this(type, source, value, 0, stacks, maxStacks)
		{
		}
		
		public AttributeMod(ModifierType type, string source, double multiplier, bool stacks = false, int maxStacks = 1) : this(type, source, 0, multiplier, stacks, maxStacks)
		{
		}
		
		/// <summary>
		/// Every non-default constructor ends here; a new mod starts with one stack and no minimum
		/// value.
		/// </summary>
		public AttributeMod(ModifierType type, string source, int value, double multiplier, bool stacks, int maxStacks) : base(value, multiplier)
		{
			MinimumValue = null;
			this.source = source;
			this.stacks = stacks;
			this.maxStacks = maxStacks;
			this.type = type;
			curStacks = 1;
		}
		
		public virtual void AddStacks(AttributeMod mod)
		{
			// For example, a stacking mod with maxStacks 3 holding 2 stacks, given a mod holding
			// 2, reaches 4 and is clamped back to 3.
			curStacks += mod.CurStacks;
			// A non-stacking mod is forced back to exactly one stack and a warning is logged, so
			// adding never changes its count.
			if (!stacks && curStacks > 1)
			{
				curStacks = 1;
				Log.WriteLine(Galsavel.Framework.IO.LogType.Warning, "Attempted to stack AttributeMod " + mod.Name + " even though it does not stack.");
			}
			if (curStacks > maxStacks)
				curStacks = maxStacks;
		}
		
		public virtual void RemoveStacks(AttributeMod mod)
		{
			curStacks -= mod.CurStacks;
			// A non-stacking mod is always emptied: 1 minus 0 leaves 1, which is reset to 0 with a
			// warning, while 1 minus 1 reaches 0 without one.
			if (!stacks && curStacks > 0)
			{
				curStacks = 0;
				Log.WriteLine(Galsavel.Framework.IO.LogType.Warning, "Attempted to remove stacks of AttributeMod " + mod.Name + " even though it does not stack.");
			}
			if (curStacks < 0)
				curStacks = 0;
		}
		
		protected override int CalculateValue()
		{
			// With 3 stacks and a base value of 5 this yields 15; zero stacks make the mod
			// contribute nothing.
			return CurStacks * BaseValue;
		}
		
		protected virtual double CalculateModifier()
		{
			return CurStacks * BaseMultiplier;
		}
		
		public override BaseAttribute FromXml(XElement xml)
		{
			base.FromXml(xml);
			// Restores the stack count after the base attribute has read its own data.
			curStacks = xml.AttributeToInt("curStacks", 0);
			return this;
		}
		
		protected override XElement ToXml(string name, XElement xml)
		{
			xml = base.ToXml(name, xml);
			xml.Add(new XAttribute("curStacks", curStacks));
			return xml;
		}
		
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			AttributeMod mod = obj as AttributeMod;
			if ((object)mod == null)
			{
				return false;
			}
			// Equality ignores value, multiplier and stacks, so two mods from the same source and
			// of the same type count as the same mod.
			return ((mod.source == source) && (mod.type == type));
		}
		
		public virtual bool Equals(AttributeMod mod)
		{
			if (mod == null)
			{
				return false;
			}

			return ((mod.source == source) && (mod.type == type));
		}
		
		public static bool operator ==(AttributeMod a, AttributeMod b)
		{
			// When a is null, the result is true only if b is also null, so comparing with null
			// never calls Equals on a null instance.
			if (object.Equals(a, null))
			{
				return object.Equals(a, b);
			}

			return a.Equals(b);
		}

		public static bool operator !=(AttributeMod a, AttributeMod b)
		{
		    return !(a == b);
		}
		
		public override int GetHashCode()
		{
			// Hashes the same two fields that equality compares, so equal mods always hash alike.
			return source.GetHashCode() ^ type.GetHashCode();
		}
		
		public virtual string Source
		{
			get
			{
				return source;
			}
			protected set
			{
				source = value;
			}
		}
		
		public virtual bool Stacks
		{
			get
			{
				return stacks;
			}
			protected set
			{
				stacks = value;
			}
		}
		
		public virtual int MaxStacks
		{
			get
			{
				// A non-stacking mod reports a limit of 1 whatever value is stored in maxStacks.
				if (!stacks)
					return 1;
				
				return maxStacks;
			}
			protected set
			{
				maxStacks = value;
			}
		}
		
		public virtual int CurStacks
		{
			get
			{
				return curStacks;
			}
			set
			{
				// Unlike AddStacks, this setter applies no clamping against MaxStacks or zero.
				curStacks = value;
			}
		}
		
		public virtual double Multiplier
		{
			get
			{
				return CalculateModifier();
			}
		}
		
		public virtual ModifierType Type
		{
			get
			{
				return type;
			}
			protected set
			{
				type = value;
			}
		}
		
		public virtual bool Hidden
		{
			get
			{
				return false;
			}
		}
	}
}
