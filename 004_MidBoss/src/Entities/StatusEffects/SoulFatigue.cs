/*
 * Stacking debuff in which Intensity sets how many SoulFatigueMod modifiers sit on each of the
 * target's core attributes. Applying it also sets the tutorial flag, and from the second stack on
 * it sets the tutorial reminder. RemoveStack strips one modifier from each attribute, and
 * RemoveEffects removes the modifier found on each attribute.
 */
using System.Linq;
using MidBoss.Entities.Attributes;
using MidBoss.GUI;

namespace MidBoss.Entities.StatusEffects
{
    public class SoulFatigue : StatusEffect
    {
        #region Constants

        private const string name = "Soul Fatigue";
        private const StatusStackType stacking = StatusStackType.Intensity;

        #endregion

		#region Constructors

		public SoulFatigue() : 
			base(null, name, "status_soulfatigue", stacking, System.TimeSpan.Zero, false)
		{}

		#endregion

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			if (this.Target == null)
			{
				return;
			}

	        Tutorial.SoulFatigue = true;

	        if (this.Intensity > 1)
	        {
		        Tutorial.GetMessage<GUI.TutorialMessages.SoulFatigueMessage>().SetReminder(true);
	        }

	        foreach (CoreAttribute attribute in this.Target.CoreAttributes)
			{
				// One modifier is added per stack, so 3 stacks put three modifiers on every core
				// attribute.
				for (int i = 0; i < this.Intensity; i++)
				{
					attribute.AddModifier(new SoulFatigueMod());
				}
			}
        }

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			if (this.Target == null)
			{
				return;
			}

			foreach (CoreAttribute attribute in this.Target.CoreAttributes)
			{
				SoulFatigueMod mod = attribute.GetModifier<SoulFatigueMod>();

				if (mod != null)
				{
					attribute.RemoveModifier(mod);
				}
			}
        }

        protected override bool RemoveStack()
        {
            if (this.Target == null)
            {
                return true;
            }

            foreach (CoreAttribute attribute in this.Target.CoreAttributes)
            {
                // A fresh instance is passed, so what gets removed depends on how RemoveModifier
                // matches modifiers.
                attribute.RemoveModifier(new SoulFatigueMod());
            }

            // The first core attribute serves as the check for leftover modifiers. First throws if
            // the target has no core attributes.
            SoulFatigueMod mod = this.Target.CoreAttributes.First().GetModifier<SoulFatigueMod>();

            // Returns true when base.RemoveStack returns true or when no modifier is left on that
            // attribute.
            return base.RemoveStack() || mod == null;
        }

        /// <summary>
        /// The first stack carries no penalty. Intensity 3 gives −0.05 × 2 = −0.10, shown as a
        /// percentage, and Intensity 1 or less shows None.
        /// </summary>
        protected override string GetDesc() => BuffDesc + System.Environment.NewLine + "Current penalty: " +
                                 (this.Intensity <= 1 ? "None" : (-0.05 * (this.Intensity - 1)).ToPercentage(0));

        #region Properties

        public static string BuffName => name;

        public static string BuffDesc => "Incurred when changing equipped forms. Reduces all stats by 5% per stack " +
		                                 "AFTER the first. Cleared when changing forms.";

        #endregion
    }
}
