/*
 * Applies a stat penalty to every core attribute of the target, sized from the Force of the
 * mobiles that caused it, and shows purple particles while active. Strength is the largest penalty
 * found among the constructor's source and all Sources, and Math.Max keeps it from dropping.
 * ApplyEffects pushes it into one FearMod per core attribute, creating or updating each. End
 * removes those modifiers only when the base reports a natural ending, and strength survives save
 * and load through ToXml and FromXml.
 */
using System;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;
using MidBoss.GUI;

namespace MidBoss.Entities.StatusEffects {
    public class Fear : StatusEffect {
        private const string name = "Fear";
        private const StatusStackType stacking = StatusStackType.Duration;
        private int strength;
        private Emitter emitter;

        /// <summary>
        /// Parameterless form with a one-second duration and no source, so strength stays 0 until
        /// ApplyEffects finds a mobile source.
        /// </summary>
        public Fear() : this(TimeSpan.FromSeconds(1), null) {
        }

        public Fear(TimeSpan duration, IEntity source = null) : base(source, "Fear", "status_fear", StatusStackType.Duration, duration, false, true) {
            var im = source as IMobile;
            if (im != null) {
                // strength is still 0 here, so this simply takes the source's penalty.
                strength = Math.Max(CalculatePenalty(im), strength);
            }
        }

        public override void Start() {
            base.Start();
            ReloadGraphics();
        }

        public override void ReloadGraphics() {
            base.ReloadGraphics();
            if (Target != null) {
                if (emitter != null) {
                    emitter.Done = true;
                }
                var randomEmitter = new RandomEmitter(Target) {
                    Color = Color.Purple,
                    Size = 0.67f
                };
                randomEmitter.Start();
                emitter = randomEmitter;
            }
        }

        public override bool End(bool possessing) {
            // The emitter is stopped whatever the result, but modifiers are stripped only when
            // base.End returns true.
            var endedNaturally = base.End(possessing);
            if (Target != null) {
                if (endedNaturally) {                    
                    if (Target.IsPlayer) {
                        GameLog.Write("Fear's effects have subsided.");
                    }
                    FearMod mod;
                    foreach (var attr in Target.CoreAttributes) {
                        mod = attr.GetModifier<FearMod>();
                        if (mod != null) {
                            attr.RemoveModifier(mod);
                        }
                    }
                }
            }
            if (emitter != null)
                emitter.Done = true;
            return endedNaturally;
        }

        /// <summary>
        /// Does nothing without a target; otherwise re-reads Sources, so a stronger new source
        /// raises the penalty while a weaker one leaves it unchanged.
        /// </summary>
        protected override void ApplyEffects() {
            if (Target == null) {
                return;
            }
            base.ApplyEffects();
            var s = 0;
            foreach (var source in Sources) {
                var im = source as IMobile;
                if (im != null) {
                    var o = CalculatePenalty(im);
                    if (o > s) {
                        s = o;
                    }
                }
            }
            strength = Math.Max(s, strength);
            FearMod mod;
            foreach (var attr in Target.CoreAttributes) {
                mod = attr.GetModifier<FearMod>();
                if (mod == null) {
                    mod = new FearMod(strength);
                    attr.AddModifier(mod);
                }
                else {
                    // Updating the existing modifier in place keeps one FearMod per attribute
                    // instead of adding a new one on every application.
                    mod.BaseValue = -strength;
                }
            }
        }

        protected override string GetDesc() {
            return EffectDesc;
        }

        public override XElement ToXml(string name = null) {
            var container = base.ToXml(name);
            container.Add(IntegralToXml.ToXml(strength, "fearStrength"));
            return container;
        }

        public override StatusEffect FromXml(XElement xml) {
            var item = (Fear)base.FromXml(xml);
            // Copies the saved strength onto the instance built by base.FromXml.
            item.strength = xml.ElementByName("fearStrength").ToInt();
            return item;
        }

        /// <summary>
        /// The penalty is floor((1 + Force × 0.07) × 1.25) if the mobile has a NightmareFuel buff,
        /// and floor(1 + Force × 0.07) otherwise. Force 50 gives floor(4.5) = 4, or floor(5.625) =
        /// 5 with the buff. Force is cast to int before the multiply.
        /// </summary>
        protected virtual int CalculatePenalty(IMobile mobile) {
            var isInNightmare = false;
            foreach (var buff in mobile.Buffs) {
                // IsAssignableFrom also matches subclasses of NightmareFuel.
                if (typeof(NightmareFuel).IsAssignableFrom(buff.GetType())) {
                    isInNightmare = true;
                    break;
                }
            }
            return Calc.Floor((1 + (int)mobile.Force * 0.07) * (isInNightmare ? 1.25 : 1));
        }

        public static string EffectDesc {
            get {
                return "Inflicts a 1 + Affliction * 0.07 penalty to all stats.";
            }
        }
        public static string EffectName {
            get {
                return name;
            }
        }

        public int Strength {
            get {
                return strength;
            }
        }
    }

    /// <summary>
    /// Final-type modifier holding the negated strength; the parameterless form gives -1.
    /// </summary>
    public class FearMod : AttributeMod {
        public FearMod() : base(ModifierType.Final, Fear.EffectName, -1, false) {
        }

        public FearMod(int strength) : base(ModifierType.Final, Fear.EffectName, -strength, false) {
        }
    }
}
