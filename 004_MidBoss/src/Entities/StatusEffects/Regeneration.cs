/*
 * Timed healing buff lasting eight seconds that restores Intensity hit points on each tick and
 * shows a regen particle emitter while active. A new application replaces an existing one rather
 * than stacking.
 */
using System;
using MidBoss.Graphics;

namespace MidBoss.Entities.StatusEffects
{
	public class Regeneration : StatusEffect
	{
		#region Constants

		private const string name = "Regeneration";
		private const StatusStackType stacking = StatusStackType.Replace;

		#endregion

		private RegenEmitter emitter;

        public Regeneration() :
            base(null, name, "status_regeneration", stacking, TimeSpan.FromSeconds(8), true) 
        {}

		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

			if (this.Target != null)
			{
				// The previous emitter is stopped first, so a graphics reload keeps only one
				// running.
				if (this.emitter != null)
				{
					this.emitter.Done = true;
				}

				this.emitter = new RegenEmitter(this.Target);

				this.emitter.Start();
			}
		}

        public override void Start()
        {
            base.Start();

			this.ReloadGraphics();
		}

        public override bool End(bool possessing)
        {
			// The emitter is stopped before base.End runs, whatever that call then returns.
			if (this.emitter != null)
			{
				this.emitter.Done = true;
			}

            return base.End(possessing);
        }

        public override void Tick()
        {
	        // Without a target or a Constitution attribute, the tick heals nothing.
	        if (this.Target == null || this.Target.Constitution == null)
	        {
		        return;
	        }

            this.Target.Heal(this.Intensity, this.Target);
        }

        protected override string GetDesc() => BuffDesc;

        #region Properties

        public static string BuffName => name;

        public static string BuffDesc => "Heals 1 hitpoint at the start of your turn.";

        #endregion
    }
}
