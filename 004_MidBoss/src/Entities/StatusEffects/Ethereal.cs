/*
 * Reroutes half of each physical or magical hit on the target into mana loss for a fixed duration,
 * and draws a shield and sparkle particles plus a pulsing tint while active. Start calls
 * ReloadGraphics, which builds both emitters on Target, and End flags them Done so they stop.
 * OnTakeDamage changes the incoming damage by reference, and EntityColor recomputes the tint each
 * time it is read.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Combat;
using MidBoss.Graphics;

namespace MidBoss.Entities.StatusEffects {
    public class Ethereal : StatusEffect {
        private const string name = "Ethereal";
        private const StatusStackType stacking = StatusStackType.Replace;
        /// <summary>
        /// Shared by every instance and used only to pick the phase offset in the constructor.
        /// </summary>
        private static MersenneTwister random = new MersenneTwister();
        private TimeSpan startTime;
        private ShieldEmitter shieldEmitter;
        private RandomEmitter sparkleEmitter;

        public Ethereal() : base(null, "Ethereal", "status_ethereal", StatusStackType.Replace, TimeSpan.FromSeconds(8), true, true) {
            // Offsets the pulse phase by a random fraction of the current game time; for example,
            // GameTime 100 s and a draw of 0.3 give 30 s.
            startTime = TimeSpan.FromSeconds(random.NextDouble() * Timing.GameTime.TotalSeconds);
        }

        /// <summary>
        /// Marks any existing emitters Done before replacing them, so repeated calls leave one live
        /// pair; Target must already be set because there is no null check.
        /// </summary>
        public override void ReloadGraphics() {
            base.ReloadGraphics();
            if (shieldEmitter != null) {
                shieldEmitter.Done = true;
            }
            shieldEmitter = new ShieldEmitter(Target) {
                MinOpacity = 0,
                OpacityRange = 0.5
            };
            shieldEmitter.Start();
            if (sparkleEmitter != null) {
                sparkleEmitter.Done = true;
            }
            sparkleEmitter = new RandomEmitter(Target, Resources.GetTexture("particle_aether_sparkle"), BlendState.Additive) {
                Padding = new Vector2(12, 12),
                EmitInterval = TimeSpan.FromSeconds(0.4)
            };
            sparkleEmitter.Start();
        }

        public override void OnTakeDamage(IMobile source, DamageType damageType, bool critical, bool isProc, ref int damage) {
            if (damageType == DamageType.Physical || damageType == DamageType.Magical) {
                // Mana absorbed is half the damage, capped at current mana: damage 30 with 10 mana
                // gives min(15, 10) = 10, so 20 damage lands and mana drops to 0.
                var manaLost = Math.Min(Calc.Round(damage * 0.5), (int)Target.Mana);
                damage -= manaLost;
                Target.Mana.Current -= manaLost;
            }
        }

        public override void Start() {
            base.Start();
            ReloadGraphics();
        }

        public override bool End(bool possessing) {
            if (sparkleEmitter != null)
                sparkleEmitter.Done = true;
            if (shieldEmitter != null)
                shieldEmitter.Done = true;
            return base.End(possessing);
        }

        protected override string GetDesc() {
            return BuffDesc;
        }

        public override Color? EntityColor {
            get {
                var dt = Timing.GameTime - startTime;
                var gray = Engine.Palette.ColorToIndex(Color.Cyan);
                var cg = new Color(gray, gray, gray);
                // Alpha starts at 255 from the three-channel constructor and is scaled by 0.1 plus
                // half the wave value of the elapsed time; a wave value of 1 gives 255 × 0.6 =
                // 153.
                cg.A = (byte)(cg.A * (0.1 + 0.5 * Calc.Wave(dt, 4)));
                // Stores the tint in the inherited field, which the base getter then returns.
                entityColor = cg;
                return base.EntityColor;
            }
        }

        public static string BuffName {
            get {
                return name;
            }
        }
        public static string BuffDesc {
            get {
                return "50% of physical and magic damage taken is converted to mana lost for 8 turns.";
            }
        }
    }
}
