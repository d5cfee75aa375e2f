/*
 * Attributes whose BaseValue is recomputed from other attributes. DerivedAttribute stores its
 * sources by name and refreshes BaseValue before each value calculation. CoreAttribute copies
 * BaseValue from one MetaAttribute. The magic damage pair derives a maximum from Sorcery, and a
 * minimum from Precision and that maximum; both also override CalculateUnmodifiedValue, which
 * writes BaseValue as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using MidBoss.Graphics;

namespace MidBoss.Entities.Attributes
{
    public abstract class DerivedAttribute : ModifiableAttribute
    {
        /// <summary>
        /// Keyed by each source's Name, so two sources that share a name leave only the later one;
        /// null sources are never stored.
        /// </summary>
        protected Dictionary<string, ModifiableAttribute> sources;

        public DerivedAttribute(string name, string description, params ModifiableAttribute[] sources)
            : base(name, 0, 1, description)
        {
            this.sources = new Dictionary<string, ModifiableAttribute>();

            foreach (var source in sources)
                if (source != null)
                    this.sources[source.Name] = source;
        }

        public IEnumerable<ModifiableAttribute> Sources
        {
            get { return sources.Values; }
        }

        /// <summary>
        /// CalculateValue calls this first, so BaseValue reflects the sources' current values
        /// before the inherited calculation runs.
        /// </summary>
        protected abstract void CalculateDerivedValue();

        public override int CalculateValue(bool obfuscated)
        {
            CalculateDerivedValue();
            return base.CalculateValue(obfuscated);
        }

        /// <summary>
        /// These overrides only delegate to the base; nothing about the sources is read from or
        /// written to XML here.
        /// </summary>
        public override BaseAttribute FromXml(System.Xml.Linq.XElement xml)
        {
            base.FromXml(xml);
            return this;
        }

        protected override System.Xml.Linq.XElement ToXml(string name, System.Xml.Linq.XElement xml)
        {
            xml = base.ToXml(name, xml);
            return xml;
        }
    }

    /// <summary>
    /// Mirrors one MetaAttribute under its own BaseMultiplier, with a minimum of 1; BaseValue is
    /// filled at construction, so it is set before the first CalculateValue.
    /// </summary>
    public class CoreAttribute : DerivedAttribute
    {
        public CoreAttribute(string name, string desc, MetaAttribute linkedAttribute, double multiplier)
            : base(name, desc, linkedAttribute)
        {
            MinimumValue = 1;
            BaseMultiplier = multiplier;

            CalculateDerivedValue();
        }

        protected override void CalculateDerivedValue()
        {
            if (Source != null)
                BaseValue = Source.Value;
        }

        /// <summary>
        /// Null when the linked attribute passed in was null, since null sources are never stored.
        /// </summary>
        public MetaAttribute Source
        {
            get
            {
                if (sources == null)
                    return null;

                return sources.Values.FirstOrDefault() as MetaAttribute;
            }
        }
    }

    public class Constitution : CoreAttribute
    {
        private const string name = "Constitution";
        private const string desc = "Increases hitpoints.";
        public const string DisplayName = "Constitution";

        public Constitution(MetaAttribute linkedAttribute, double multiplier)
            : base(name, desc, linkedAttribute, multiplier)
        {

        }
    }

    public class MaxMagicDamage : DerivedAttribute
    {
        private const string name = "MaxMagicDamage";
        private const string desc = "Maximum magic damage.";

        private Power pow;

        public MaxMagicDamage(Power pow)
            : base(name, desc, pow)
        {
            MinimumValue = 1;
            this.pow = pow;
        }

        /// <summary>
        /// Power as a number times 1.2, rounded and floored at 1: a value of 12 gives 14.4, stored
        /// as 14; with no source the value is 1.
        /// </summary>
        protected override void CalculateDerivedValue()
        {
            if (pow != null)
                BaseValue = Math.Max(1, (pow * 1.2).Round());
            else
                BaseValue = 1;
        }

        /// <summary>
        /// Same formula but from Power's unmodified value; it overwrites BaseValue before applying
        /// BaseMultiplier with ceiling.
        /// </summary>
        public override int CalculateUnmodifiedValue()
        {
            if (pow != null)
                BaseValue = Math.Max(1, (pow.UnmodifiedValue * 1.2).Round());
            else
                BaseValue = 1;

            return (BaseValue * BaseMultiplier).Ceiling();
        }
    }

    public class MinMagicDamage : DerivedAttribute
    {
        private const string name = "MinMagicDamage";
        private const string desc = "Minimum magic damage.";

        private Focus foc;
        private MaxMagicDamage maxDmg;

        public MinMagicDamage(Focus foc, MaxMagicDamage maxDmg)
            : base(name, desc, foc, maxDmg)
        {
            MinimumValue = 1;
            this.foc = foc;
            this.maxDmg = maxDmg;
        }

        /// <summary>
        /// Modifiers can push this past the maximum, so the final result is clamped to
        /// MaxMagicDamage as well.
        /// </summary>
        public override int CalculateValue(bool obfuscated)
        {
            return Math.Min(maxDmg, base.CalculateValue(obfuscated));
        }

        protected override void CalculateDerivedValue()
        {
            if (foc != null && maxDmg != null)
            {
                // The fraction rises from 0.5 toward 1 as Precision grows: at 100, 1 - e^-1 ≈
                // 0.632 becomes 0.816, and a maximum of 20 gives 16.32, stored as 16.
                var result = 1 - Math.Pow(Math.E, -0.01 * foc);
                result = 0.5 + result * 0.5;
                var val = result * maxDmg;
                BaseValue = Math.Max(val.Round(), 1);
            }
            else
                BaseValue = 1;

            BaseValue = Math.Min(maxDmg, BaseValue);
        }

        /// <summary>
        /// Repeats the derivation from the sources' current values rather than their unmodified
        /// ones, overwrites BaseValue, then applies BaseMultiplier with ceiling and caps the result
        /// at the maximum.
        /// </summary>
        public override int CalculateUnmodifiedValue()
        {
            if (foc != null && maxDmg != null)
            {
                var result = 1 - Math.Pow(Math.E, -0.01 * foc);
                result = 0.5 + result * 0.5;
                var val = result * maxDmg;
                BaseValue = Math.Max(val.Round(), 1);
            }
            else
                BaseValue = 1;

            return Math.Min(maxDmg, (BaseValue * BaseMultiplier).Ceiling());
        }
    }

    public class Endurance : CoreAttribute
    {
        private const string name = "Endurance";
        private const string desc = "Increases stamina.";
        public const string DisplayName = "Endurance";

        public Endurance(MetaAttribute linkedAttribute, double multiplier)
            : base(name, desc, linkedAttribute, multiplier)
        {

        }
    }

    /// <summary>
    /// Registered under the Name "Precision", which is its key in any derived attribute's sources.
    /// </summary>
    public class Focus : CoreAttribute
    {
        private const string name = "Precision";
        private const string desc = "Increases critical chance and minimum damage.";
        public const string DisplayName = "Precision";

        public Focus(MetaAttribute linkedAttribute, double multiplier)
            : base(name, desc, linkedAttribute, multiplier)
        {

        }
    }

    /// <summary>
    /// Registered under the Name "Affliction", not the class name.
    /// </summary>
    public class Force : CoreAttribute
    {
        private const string name = "Affliction";
        private const string desc = "Increases condition strength.";
        public const string DisplayName = "Affliction";

        public Force(MetaAttribute linkedAttribute, double multiplier)
            : base(name, desc, linkedAttribute, multiplier)
        {

        }
    }
}
