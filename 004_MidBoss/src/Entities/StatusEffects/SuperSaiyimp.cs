/*
 * Buff with no icon asset or timer that puts a SuperSaiyimpMod on every meta attribute of its
 * target while active. It writes log lines when it starts and stops, and a new application
 * replaces an existing one.
 */
using MidBoss.Entities.Attributes;
using MidBoss.GUI;

namespace MidBoss.Entities.StatusEffects
{
    public class SuperSaiyimp : StatusEffect
    {
        #region Constants

        private const string name = "Super Saiyimp";
        private const StatusStackType stacking = StatusStackType.Replace;

        #endregion

		#region Constructors

		public SuperSaiyimp() :
            base(null, name, null, stacking, System.TimeSpan.Zero, true) 
		{}

		#endregion

		public override void Start()
        {
            base.Start();
            GameLog.Write("Super saiyimp engaged");
        }

        public override void Tick()
        {
            base.Tick();
        }

        public override bool End(bool possessing)
        {
            bool result = base.End(possessing);

            // Logs only when base.End reports that the buff actually ended.
            if (result)
            {
                GameLog.Write("Super saiyimp stopped");
            }

            return result;
        }

        protected override void ApplyEffects()
        {
            base.ApplyEffects();

            // Target is used without a null check, so the buff must be attached before its effects
            // are applied.
            foreach (ModifiableAttribute attribute in this.Target.MetaAttributes)
            {
                attribute.AddModifier(new SuperSaiyimpMod());
            }
        }

        protected override void RemoveEffects()
        {
            base.RemoveEffects();

            foreach (ModifiableAttribute attribute in this.Target.MetaAttributes)
            {
                // Removal passes a new instance rather than the one added, so it relies on how
                // RemoveModifier matches modifiers.
                attribute.RemoveModifier(new SuperSaiyimpMod());
            }
        }

        protected override string GetDesc() => "It's over 9000!";

        #region Properties

        public static string BuffName => name;

        #endregion
    }
}
