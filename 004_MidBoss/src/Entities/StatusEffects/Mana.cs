/*
 * Defines a non-stacking status effect, created with a zero duration, whose tick gives its target
 * one mana.
 */
namespace MidBoss.Entities.StatusEffects
{
    public class Arcane : StatusEffect
    {
        const string name = "Arcane";
        const StatusStackType stacking = StatusStackType.None;

        public static string BuffName { get { return name; } }
        public static string BuffDesc { get { return "Regenerate 1 mana at the start of your turn."; } }

        public Arcane() : base(null, name, "status_arcane", stacking, System.TimeSpan.Zero, true)
        {
        }

        public override void Tick()
        {
            // A tick does nothing when there is no target or the target has no Spirit, so GainMana
            // is only called on targets that have one.
            if (Target == null || Target.Spirit == null)
            {
                return;
            }

            Target.GainMana(1);
        }

        protected override string GetDesc()
        {
            return BuffDesc;
        }
    }
}
