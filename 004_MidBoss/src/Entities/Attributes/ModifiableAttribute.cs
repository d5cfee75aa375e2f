using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xml;

namespace MidBoss.Entities.Attributes
{
    public abstract class ModifiableAttribute : BaseAttribute
    {
        /// <summary>
        /// Matching modifiers are merged by stacking rather than stored twice, so each entry here
        /// carries its own stack count.
        /// </summary>
        private HashSet<AttributeMod> modifiers;

        public ModifiableAttribute(string name, int value = 0, double multiplier = 1, string description = "")
            : base(value,multiplier,name,description)
        {
            modifiers = new HashSet<AttributeMod>();
        }

        /// <summary>
        /// Returns the first modifier whose runtime type is T or derives from T, or null if there
        /// is none; with several matches, which one comes first follows the set's enumeration
        /// order.
        /// </summary>
        public T GetModifier<T>() where T : AttributeMod
        {
            return modifiers.Where(mod => typeof(T).IsAssignableFrom(mod.GetType())).FirstOrDefault() as T;
        }

        public void AddModifier(AttributeMod modifier)
        {
            // A modifier whose base value and base multiplier are both zero would change nothing,
            // so it is dropped.
            if (modifier.BaseValue == 0 && modifier.BaseMultiplier == 0)
                return;

            // An entry that compares equal under == receives the incoming modifier's stacks
            // instead of a second copy being added.
            var oldMod = modifiers.Where(mod => mod == modifier).FirstOrDefault();
            if (oldMod != null)
                oldMod.AddStacks(modifier);
            else
                modifiers.Add(modifier);
        }

        public void RemoveModifier(AttributeMod modifier)
        {
            var oldMod = modifiers.Where(mod => mod == modifier).FirstOrDefault();
            if (oldMod != null)
            {
                oldMod.RemoveStacks(modifier);
                // The entry leaves the set only once its stack count reaches zero or below; a
                // partial removal just lowers the count.
                if (oldMod.CurStacks <= 0)
                    modifiers.Remove(oldMod);
            }
        }

        protected override int CalculateValue()
        {
            return CalculateValue(false);
        }

        /// <summary>
        /// Flat values and multipliers from the final stage are summed separately, and the
        /// multiplier starts at 1, so percentages add together instead of compounding. For example,
        /// a base-stage result of 20 with final mods +5 / +0.1 and +0 / +0.2 gives 25 × 1.3 = 32.5
        /// before Ceiling.
        /// </summary>
        public virtual int CalculateValue(bool obfuscated)
        {
            double finalVal = CalculateBaseModifiedValue(obfuscated);
            double multiplier = 1;

            foreach (var mod in FinalModifiers)
            {
                bool applyMod = !obfuscated || !mod.Hidden;

                if (applyMod)
                {
                    finalVal += mod.Value;
                    multiplier += mod.Multiplier;
                }
            }

            return (finalVal * multiplier).Ceiling();
        }

        public virtual int CalculateUnmodifiedValue()
        {
            return (BaseValue * BaseMultiplier).Round();
        }

        /// <summary>
        /// Works like the final stage, but starts from the attribute's own BaseValue and
        /// BaseMultiplier. For example, base 10 × 1 with a mod of +5 / +0.5 gives 15 × 1.5 = 22.5
        /// before Round.
        /// </summary>
        public virtual int CalculateBaseModifiedValue(bool obfuscated)
        {
            int baseValue = BaseValue;
            double multiplier = BaseMultiplier;

            foreach (var mod in BaseModifiers)
            {
                bool applyMod = !obfuscated || !mod.Hidden;

                if (applyMod)
                {
                    baseValue += mod.Value;
                    multiplier += mod.Multiplier;
                }
            }

            return (baseValue * multiplier).Round();
        }

        /// <summary>
        /// For each stage, lists multiplier modifiers first and flat-value modifiers after them,
        /// skipping hidden ones. The Modified or Final subtotal line appears only when that stage
        /// has at least one visible line.
        /// </summary>
        public string GetBreakDown()
        {
            string breakDown = "Base = " + UnmodifiedValue;
            string bMulti = "";

            foreach (var mod in BaseModifiers.Where(m => m.Multiplier != 0))
            {
                if (mod.Hidden)
                    continue;

                var modMessage = string.Format(" {0}", mod.Multiplier.ToPercentage(2, true));

                if (!modMessage.IsNullOrEmpty())
                {
                    modMessage += " (" + mod.Source + ")";

                    if (!bMulti.IsNullOrEmpty())
                        bMulti += '\n';

                    bMulti += "   " + modMessage;
                }
            }
            foreach (var mod in BaseModifiers.Where(m => m.Value != 0))
            {
                if (mod.Hidden)
                    continue;

                var modMessage = string.Format(" {1}{0}", mod.Value, (mod.Value > 0 ? "+" : ""));

                if (!modMessage.IsNullOrEmpty())
                {
                    modMessage += " (" + mod.Source + ")";

                    if (!bMulti.IsNullOrEmpty())
                        bMulti += '\n';

                    bMulti += "   " + modMessage;
                }
            }

            if (!bMulti.IsNullOrEmpty())
                breakDown += '\n' + bMulti + "\nModified = " + CalculateBaseModifiedValue(true);

            bMulti = "";

            foreach (var mod in FinalModifiers.Where(m => m.Multiplier != 0))
            {
                if (mod.Hidden)
                    continue;

                var modMessage = string.Format(" {0}", mod.Multiplier.ToPercentage(2, true));

                if (!modMessage.IsNullOrEmpty())
                {
                    modMessage += " (" + mod.Source + ")";

                    if (!bMulti.IsNullOrEmpty())
                        bMulti += '\n';

                    bMulti += "   " + modMessage;
                }
            }
            foreach (var mod in FinalModifiers.Where(m => m.Value != 0))
            {
                if (mod.Hidden)
                    continue;

                var modMessage = string.Format(" {1}{0}", mod.Value, (mod.Value > 0 ? "+" : ""));

                if (!modMessage.IsNullOrEmpty())
                {
                    modMessage += " (" + mod.Source + ")";

                    if (!bMulti.IsNullOrEmpty())
                        bMulti += '\n';

                    bMulti += "   " + modMessage;
                }
            }

            if (!bMulti.IsNullOrEmpty())
                breakDown += '\n' + bMulti + "\nFinal = " + CalculateValue(true);

            return breakDown;
        }

        public override BaseAttribute FromXml(System.Xml.Linq.XElement xml)
        {
            base.FromXml(xml);

            var modsEl = xml.ElementByName("modifiers");

            // Existing modifiers are kept when the XML has no modifiers element and are replaced
            // only when one is present.
            if (modsEl != null)
            {
                modifiers.Clear();
                modifiers.FromXml(modsEl);
            }

            return this;
        }

        protected override System.Xml.Linq.XElement ToXml(string name, System.Xml.Linq.XElement xml)
        {
            xml = base.ToXml(name, xml);

            // An empty set writes no element, which leaves the current modifiers untouched on
            // load.
            if (modifiers != null && modifiers.Count > 0)
                xml.Add(modifiers.ToXml("modifiers"));

            return xml;
        }

        public int UnmodifiedValue
        {
            get
            {
                return CalculateUnmodifiedValue();
            }
        }

        public IEnumerable<AttributeMod> Modifiers
        {
            get
            {
                // Orders the modifiers by stage; this returns a lazy query over the live set.
                return modifiers.OrderBy(m => m.Type);
            }
        }

        public IEnumerable<AttributeMod> BaseModifiers
        {
            get
            {
                return modifiers.Where(m => m.Type == ModifierType.Base);
            }
        }

        public IEnumerable<AttributeMod> FinalModifiers
        {
            get
            {
                return modifiers.Where(m => m.Type == ModifierType.Final);
            }
        }
    }
}
