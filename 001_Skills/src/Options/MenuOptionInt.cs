/*
 * An integer menu option that moves its value by a fixed step and clamps the result into
 * MinValue..MaxValue before handing it to SetValue; the value passed to the base starts at 0.
 */
namespace MidBossClassic.Options
{
    public class MenuOptionInt: MenuOption
    {
        public int MinValue;
        public int MaxValue;
        public int StepValue;

        public MenuOptionInt(int minValue, int maxValue, string name, string cfgName, string cfgSection, string desc, int stepValue=1) :
            base(name, cfgName, cfgSection, 0, OptionType.Int, desc)
        {
            this.MinValue = minValue;
            this.MaxValue = maxValue;
            this.StepValue = stepValue;
        }

        public override void StepUp()
        {
            this.Step(this.StepValue);
        }

        public override void StepDown()
        {
            this.Step(-this.StepValue);
        }

        /// <summary>
        /// Only the sum is clamped. For example, Value 98 with step 5 and MaxValue 100 gives 103,
        /// which is stored as 100. StepDown passes the negated step.
        /// </summary>
        public void Step(int value)
        {
            var v = this.Value + value;
            if (v > this.MaxValue)
            {
                v = this.MaxValue;
            }
            else if (v < this.MinValue)
            {
                v = this.MinValue;
            }
            this.SetValue(v);
        }
    }
}
