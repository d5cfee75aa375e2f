/*
 * Tracks a current amount that sits between zero and a maximum, where the maximum is the computed
 * attribute value, held to at least one. Each time the maximum is read or the value is
 * recalculated, a change in the maximum rescales the current amount to keep the same fraction of
 * it. The current amount and the last maximum are saved together, so that a load does not trigger
 * rescaling.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities.Attributes
{
    public class ResourceAttribute : DerivedAttribute
    {
        /// <summary>
        /// The maximum from the previous calculation; zero means none has been taken yet.
        /// </summary>
        private int lastMax;

        protected int minimum;

        private float current;

        public ResourceAttribute(string name, string desc, params ModifiableAttribute[] sources)
            : base(name, desc, sources)
        {
            MinimumValue = null;
            minimum = 1;
        }

        public override int CalculateValue(bool obfuscated)
        {
            CalculateDerivedValue();
            // The maximum is never below minimum, which the constructor sets to 1, so the division
            // in the percentage step never divides by zero.
            var val = Math.Max(base.CalculateValue(obfuscated), minimum);

            if (lastMax != val)
            {
                // On the first calculation the resource starts full.
                if (lastMax == 0)
                {
                    lastMax = val;
                    current = val;
                }
                else
                {
                    // Rescaling keeps the same fraction: 30 of 50 with a new maximum of 80 becomes
                    // 0.6 × 80 = 48.
                    var percentage = (double)current / lastMax;
                    lastMax = val;
                    current = RecalculateCurrent(percentage, val);
                }
            }

            // Returns the current amount, cut down to an integer, rather than the maximum.
            return (int)current;
        }

        protected virtual float RecalculateCurrent(double percentage, double newMax)
        {
            return (float)(percentage * newMax);
        }

        protected override void CalculateDerivedValue()
        {
        }

        public override BaseAttribute FromXml(System.Xml.Linq.XElement xml)
        {
            base.FromXml(xml);
            current = xml.AttributeToInt("current", (int)current);
            // The saved maximum is restored along with current, so the next calculation finds no
            // change and keeps the loaded amount as it is.
            lastMax = xml.AttributeToInt("max", lastMax);
            return this;
        }

        protected override System.Xml.Linq.XElement ToXml(string name, System.Xml.Linq.XElement xml)
        {
            xml = base.ToXml(name, xml);
            xml.Add(new System.Xml.Linq.XAttribute("current", Value));
            xml.Add(new System.Xml.Linq.XAttribute("max", Max));
            return xml;
        }

        public virtual float Current
        {
            get
            { 
                // Recalculating first applies any change in the maximum before current is read.
                CalculateValue();
                
                return current; 
            }
            set
            {
                current = value;
                // Values set here are held between zero and Max, and reading Max recalculates
                // first.
                if (current > Max)
                    current = Max;
                else if (current < 0)
                    current = 0;
            }
        }

        public int Max
        {
            get
            {
                CalculateValue();
                return lastMax;
            }
        }
    }
}
