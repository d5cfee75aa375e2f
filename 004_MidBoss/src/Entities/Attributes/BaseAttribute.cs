/*
 * Abstract stat that stores a base value and base multiplier, leaving the final number to
 * CalculateValue in subclasses. Value clamps that result to an optional minimum. The class
 * round-trips only the base value and multiplier through XML elements named after the concrete
 * type. Static maps translate attribute names to aliases and back, and the implicit int conversion
 * lets attributes be used directly in arithmetic.
 */
namespace MidBoss.Entities.Attributes
{
	using Galsavel.Framework;
	using Galsavel.Framework.Xml;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Xml.Linq;
	
	public abstract class BaseAttribute : IXSerializable<BaseAttribute>
	{
		/// <summary>
		/// Defaults to 0, so Value cannot go negative unless a caller sets this to null.
		/// </summary>
		private int? minimumValue = 0;
		private int baseValue;
		private double baseMultiplier;
		private string name;
		private string description;
		
		public static Dictionary<string, string> AttributeAliases = new Dictionary<string, string>()
		{
			{"Power", "Sorcery"},
			{"Focus", "Precision"},
			{"Force", "Affliction"}
		};
		public static Dictionary<string, string> AttributeAliasesReversed;
		
		static BaseAttribute()
		{
			// Built once by inverting AttributeAliases. This works because its values are
			// distinct, giving for example "Sorcery" → "Power".
			AttributeAliasesReversed = new Dictionary<string, string>();
			foreach (var item in AttributeAliases)
			{
				AttributeAliasesReversed[item.Value] = item.Key;
			}
		}
		
		public BaseAttribute(string name=null, string desc=null)
		{
			this.name = name;
			description = desc;
		}
		
		public BaseAttribute(int value, double multiplier, string name=null, string desc=null) : this(name, desc)
		{
			baseValue = value;
			baseMultiplier = multiplier;
		}
		
		public BaseAttribute(int value, string name=null, string desc=null) : this(name, desc)
		{
			baseValue = value;
			// A value-only attribute starts with a multiplier of 0.
			baseMultiplier = 0;
		}
		
		public BaseAttribute(double multiplier, string name=null, string desc=null) : this(name, desc)
		{
			baseValue = 0;
			baseMultiplier = multiplier;
		}
		
		protected abstract int CalculateValue();
		
		public override string ToString()
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}
		
		public static implicit operator int(BaseAttribute attribute)
		{
			// A null attribute converts to 0 instead of throwing.
			if (attribute != null)
				return attribute.Value;
			
			return 0;
		}
		
		public virtual BaseAttribute FromXml(XElement xml)
		{
			// The current fields are passed as the fallback arguments, and the method returns this
			// so it can be chained.
			baseValue = xml.AttributeToInt("baseValue", baseValue);
			baseMultiplier = xml.AttributeToDouble("baseMultiplier", baseMultiplier);
			
			return this;
		}
		
		public object FillFromXml(XElement xml)
		{
			return FromXml(xml);
		}
		
		protected virtual XElement ToXml(string name, XElement xml)
		{
			// The incoming xml argument is replaced, so the element is always named after the
			// runtime subclass.
			xml = new XElement(GetType().Name);
			xml.AddNameTo(name);
			xml.Add(new XAttribute("baseValue", baseValue));
			xml.Add(new XAttribute("baseMultiplier", baseMultiplier));
			
			return xml;
		}
		
		public XElement ToXml(string name = null)
		{
			return ToXml(name, null);
		}

		public virtual int BaseValue
		{
			get
			{
				return baseValue;
			}
			set
			{
				baseValue = value;
			}
		}
		
		public virtual double BaseMultiplier
		{
			get
			{
				return baseMultiplier;
			}
			set
			{
				baseMultiplier = value;
			}
		}
		
		public int Value
		{
			get
			{
				// CalculateValue runs on every read. With the default minimum of 0, a calculated
				// -3 reads as 0.
				if (MinimumValue != null)
					return Math.Max(MinimumValue.Value, CalculateValue());
				else
					return CalculateValue();
			}
		}
		
		public string Name
		{
			get
			{
				return name;
			}
		}
		
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}
		
		public int? MinimumValue
		{
			get
			{
				return minimumValue;
			}
			set
			{
				minimumValue = value;
			}
		}
		
		public static int ScaleLogarithmic(int value)
		{
			// Blends a linear curve toward 5·log10(value)+50 as value rises to 600. For 300, t=0.5
			// blends 32.05 and 62.39 to 47; from 600 on, only the log curve applies, giving 64 at
			// 600.
			double t = Calc.Clamp(value / 600.0, 0, 1.0);
			return Calc.Round(Calc.Lerp((double)value * 0.10682522364375983, Math.Log10(Math.Max(1, value)) * 5 + 50, t));
			
		}
	}
}
