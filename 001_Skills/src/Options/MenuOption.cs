/*
 * Holds one menu setting: its display name, config key and section, description and a
 * run-time-typed value. The base step and toggle hooks do nothing, and the bool subclass starts at
 * false and flips through SetValue.
 */
namespace MidBossClassic.Options
{
    public class MenuOption
    {
        public string Name;
        public string CfgName;
        public string CfgSection;
        public string Desc;

        public dynamic Value;
        public dynamic AltValue;
        public OptionType Type;

        public MenuOption(string name, string cfgName, string cfgSection, object value, OptionType optType, string desc)
        {
            this.Name = name;
            this.CfgName = cfgName;
            this.CfgSection = cfgSection;
            this.Desc = desc;
            this.Value = value;
            this.AltValue = null;
            this.Type = optType;
        }

        public void SetValue(object value)
        {
            Value = value;
        }

        /// <summary>
        /// Left empty so option types that don't override these ignore the input.
        /// </summary>
        public virtual void StepUp()
        {
        }

        public virtual void StepDown()
        {
        }

        public virtual void Toggle()
        {
        }
    }

    public class MenuOptionBool : MenuOption
    {
        public MenuOptionBool(string name, string cfgName, string cfgSection, string desc)
            : base(name, cfgName, cfgSection, false, OptionType.Bool, desc)
        { }
        
        public override void Toggle()
        {
            // The dynamic cast makes the negation bind at run time, so a non-bool Value set
            // through SetValue throws here.
            SetValue(!(dynamic)Value);
        }
    }
}
