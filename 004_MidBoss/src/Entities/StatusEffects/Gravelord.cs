/*
 * Raises the target's Critical by 15 and reports a 0.2 damage multiplier for physical damage
 * during a five-second effect, with a red palette tint and an attached particle emitter. Start
 * builds the emitter through ReloadGraphics, and End marks it Done. ApplyEffects and RemoveEffects
 * add and remove the Critical modifier.
 */
using System;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;

namespace MidBoss.Entities.StatusEffects {
    public class Gravelord : StatusEffect {
        private const string name = "Gravelord";
        private const StatusStackType stacking = StatusStackType.Replace;
        private Emitter emitter;

        public Gravelord() : base(null, "Gravelord", "status_gravelord", StatusStackType.Replace, TimeSpan.FromSeconds(5), true, true) {
            // The tint is fixed once here rather than recomputed on each read.
            entityColor = Engine.Palette.GetPaletteColor(Color.Red, Color.Red, Color.Red, 0.35f);
        }

        public override void ReloadGraphics() {
            base.ReloadGraphics();
            // The emitter is both started and attached to Target; any earlier one is flagged Done
            // first so that reloads don't leave two running.
            if (Target != null) {
                if (emitter != null) {
                    emitter.Done = true;
                }
                emitter = new GravelordEmitter(Target);
                ((GravelordEmitter)emitter).Start();
                Target.AttachEmitter(emitter);
            }
        }

        public override void Start() {
            base.Start();
            ReloadGraphics();
        }

        public override bool End(bool possessing) {
            if (emitter != null)
                emitter.Done = true;
            return base.End(possessing);
        }

        protected override void ApplyEffects() {
            base.ApplyEffects();
            // No null check: Target and its Critical attribute must exist when effects apply.
            Target.Critical.AddModifier(new GravelordMod());
        }

        protected override void RemoveEffects() {
            base.RemoveEffects();
            if (Target != null && Target.Critical != null) {
                Target.Critical.RemoveModifier(new GravelordMod());
            }
        }

        /// <summary>
        /// Only physical damage returns a non-zero multiplier; magical and all other types return
        /// 0.
        /// </summary>
        public override double GetDamageMultiplier(IAttackable victim, DamageType damageType, bool critical, bool isProc, bool isRanged) {
            if (damageType == DamageType.Physical) {
                return 0.2;
            }
            return 0;
        }

        protected override string GetDesc() {
            return BuffDesc;
        }

        public static string BuffName {
            get {
                return name;
            }
        }
        public static string BuffDesc {
            get {
                return "+15 Critical, physical damage increased by 20% for 5 turns.";
            }
        }
    }

    public class GravelordMod : AttributeMod {
        /// <summary>
        /// Final-type +15 modifier tagged with the buff's name.
        /// </summary>
        public GravelordMod() : base(ModifierType.Final, Gravelord.BuffName, 15, false) {
        }
    }
}
