/*
 * Defines a status effect that, while active, returns negative stamina and mana regeneration
 * multipliers and shows particles on its target. Start runs the base start and then builds the
 * emitter. ReloadGraphics can rebuild it later, retiring the previous one first, and End retires
 * it before deferring to the base. Static properties expose the name and description without an
 * instance.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Graphics;

namespace MidBoss.Entities.StatusEffects
{
    public class Diseased : StatusEffect
    {
        private const string name = "Diseased";
        private const StatusStackType stacking = StatusStackType.Duration;
        /// <summary>
        /// Shared by both regen overrides and the description text, so changing it changes all
        /// three.
        /// </summary>
        public const double RegenReduction = 0.5;

        private Emitter emitter;

        /// <summary>
        /// Passes a null source to the main constructor.
        /// </summary>
        public Diseased()
            : this(null)
        {}

        public Diseased(IEntity source)
            : base(source, name, "status_diseased", stacking,
                   System.TimeSpan.FromSeconds(10), false)
        {
        }

        public override void ReloadGraphics()
        {
            base.ReloadGraphics();
            // With no target, no emitter is created.
            if (Target != null)
            {
                // Retiring the old emitter before replacing it keeps repeated reloads from leaving
                // earlier emitters behind.
                if (emitter != null)
                    emitter.Done = true;

                emitter = new RandomEmitter(Target, Resources.GetTexture("particle_vomit"), BlendState.AlphaBlend)
                {
                    SizeRandomMin = 0.33f,
                    SizeRandomMax = 0.67f,
                    Alpha = 0.4f,
                    RotationSpeed = 0.05f,
                    RandomizedEmit = true
                };
                // Halving the interval doubles the emission rate compared with the emitter's
                // default.
                emitter.EmitInterval = emitter.EmitInterval.Multiply(0.5);
                ((IEmitter)emitter).Start();
            }
        }

        protected override string GetDesc()
        {
            return BuffDesc;
        }

        public override void Start()
        {
            base.Start();
            ReloadGraphics();
        }

        public override bool End(bool possessing)
        {
            if (emitter != null)
                emitter.Done = true;
            return base.End(possessing);
        }

        public override double GetStaminaRegenMultiplier()
        {
            // With RegenReduction at 0.5 this returns -0.5, the same value as the mana override.
            return -RegenReduction;
        }

        public override double GetManaRegenMultiplier()
        {
            return -RegenReduction;
        }

        public static string BuffName
        {
            get { return name; }
        }

        public static string BuffDesc
        {
            get { return "You feel unwell. " + BuffDescPartial + "."; }
        }

        public static string BuffDescPartial
        {
            get
            {
                return "Disease reduces stamina regeneration by " + RegenReduction.ToPercentage();
            }
        }
    }
}
