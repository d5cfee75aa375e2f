/*
 * Buff with no icon asset or timer that adds a SuperStealthMod to the target's Stealth attribute
 * while active. It logs when it starts, and again when base.End reports that it ended.
 */
using MidBoss.Entities.Attributes;
using MidBoss.GUI;

namespace MidBoss.Entities.StatusEffects
{
    public class SuperStealth : StatusEffect
    {
        #region Constants

        private const string name = "Super Stealth";
        private const StatusStackType stacking = StatusStackType.Replace;

        #endregion

		#region Constructors

		public SuperStealth() :
            base(null, name, null, stacking, System.TimeSpan.Zero, true) 
		{}

		#endregion

		public override void Start()
        {
            base.Start();
            GameLog.Write("Super stealth engaged");
        }

        public override void Tick()
        {
            base.Tick();
        }

        public override bool End(bool possessing)
        {
            bool result = base.End(possessing);

            if (result)
            {
                GameLog.Write("Super stealth stopped");
            }

            return result;
        }

        protected override void ApplyEffects()
        {
            base.ApplyEffects();

            // Assumes that Target and its Stealth attribute are set, since neither is checked
            // here.
            this.Target.Stealth.AddModifier(new SuperStealthMod());
        }

        protected override void RemoveEffects()
        {
            base.RemoveEffects();

            // A fresh modifier instance is passed for removal instead of the one added.
            this.Target.Stealth.RemoveModifier(new SuperStealthMod());
        }

        /// <summary>
        /// The text scales with Intensity: 1 stack reads 1000 and 2 stacks read 2000.
        /// </summary>
        protected override string GetDesc() => "Increases stealth by " + (this.Intensity * 1000);

        #region Properties

        public static string BuffName => name;

        #endregion
    }
}
