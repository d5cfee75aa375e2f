/*
 * Implements a damage-over-time status effect. When it is built, and again on each Tick, it
 * computes per-turn damage from the Force of its IMobile sources and keeps the highest value in
 * minDmg. Tick never lowers that value. The damage is then cut by the target's poison reduction
 * and applied through TakeDamage. ReloadGraphics, which Start calls, keeps one particle emitter
 * attached to the target, and End marks that emitter done. minDmg is saved to and loaded from XML
 * under the element minPoisonDmg.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;
using MidBoss.GUI;
using Microsoft.Xna.Framework;
using MidBoss.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Xna;

namespace MidBoss.Entities.StatusEffects
{
    /// <summary>
    /// Affliction
    /// </summary>
    public class Poison : StatusEffect
    {
        private const String name = "Poison";
        private const String soundAsset = "sound_poison";

        private const StatusStackType stacking = StatusStackType.Duration;

        // Minimum possible damage per turn
        protected int minDmg;

        /// <summary>
        /// Emitter currently attached to Target; ReloadGraphics replaces it, and it is marked Done
        /// when retired.
        /// </summary>
        private Emitter emitter = null;

        /// <summary>
        /// Initializes an unspecified Poison effect.
        /// </summary>
        public Poison() : this(TimeSpan.FromSeconds(1.0)) { }

        /// <summary>
        /// Gets a new instance of a Poison status effect
        /// </summary>
        /// <param name="duration"></param>
        public Poison(TimeSpan duration, IEntity source = null)
            : base(source, name, "status_poison", stacking, duration, false)
        {
            // Only an IMobile source has Force to derive damage from. The target is unknown here,
            // so CalculateDamage gets null; minDmg starts at 0, so the Max simply takes the
            // computed value.
            IMobile mob = source as IMobile;

            if(mob != null)
                this.minDmg = Math.Max(CalculateDamage(mob, null), this.minDmg);
        }

        public override void ReloadGraphics()
        {
            base.ReloadGraphics();

            if (Target != null)
            {
                // Retire the old emitter first so that repeated reloads do not leave several
                // emitters on the target.
                if (emitter != null)
                    emitter.Done = true;

                emitter = new PoisonEmitter(Target);
                Target.AttachEmitter(emitter);
            }
        }

        public override void Start()
        {
            base.Start();

            if (Target != null && Target.IsPlayer)
                GameLog.Write(MidBoss.Engine.Colors.DetrimentalLog, "You have been poisoned!");

            ReloadGraphics();
        }

        public override bool End(bool possessing)
        {
            bool removed = base.End(possessing);

            if (Target != null)
            {
                if (removed)
                {
                    if (Target.IsPlayer)
                        GameLog.Write("Poison's effects have subsided.");
                }
            }

            // The emitter is stopped even when base.End reports that the effect was not removed.
            if (emitter != null)
                emitter.Done = true;
            return removed;
        }

        public override void Tick()
        {
            if (Target == null)
                return;

            base.Tick();

            int dmg = 0;
            IMobile source = null;
            int s;
            IMobile m;
            // Picks the single IMobile source with the highest damage against Target and skips
            // non-mobile sources; if none qualifies, dmg stays 0 and source stays null.
            foreach (IEntity sorc in Sources)
            {
                m = sorc as IMobile;
                if (m != null)
                {
                    s = CalculateDamage(m, Target);
                    if (s > dmg)
                    {
                        dmg = s;
                        source = m;
                    }
                }
            }

            // minDmg only rises here, so a weakened or departed source does not reduce later
            // ticks.
            this.minDmg = Math.Max(dmg, this.minDmg);

            int damage = this.minDmg;

            // The reduction is applied with no attacker, and its result is the figure used by both
            // the log line and TakeDamage.
            damage = BaseAttack.ApplyDamageReduction(null, Target, damage, DamageType.Poison);

            if (Target.IsPlayer)
            {
                GameLog.Write(Engine.Colors.GetLogColor(false, null, Target),
                    "Poison inflicts " + damage + " damage!");
                if (PoisonSound != null)
                    PoisonSound.Play();
            }

            // The strongest source is credited as attacker while the full Sources list is passed
            // along; the impact vector is random.
            Target.TakeDamage(damage, false, false, DamageType.Poison, RandomVector.Vector2(), source, Sources);
        }

        protected override String GetDesc()
        {
            return EffectDesc;
        }

        public static Sound PoisonSound
        {
            get { return Resources.GetSound(soundAsset); }
        }

        public static String EffectDesc
        {
            get
            {
                return "Inflicts Affliction * " + Calc.RoundF(ForceMultiplier, 2) + " damage at the start of every turn.";
            }
        }

        /// <summary>
        /// The Minimum number of damage done each poison tick.
        /// </summary>
        public int MinimumDamage
        {
            get { return minDmg; }
            set { minDmg = value; }
        }

        /// <summary>
        /// Assumes base.FromXml builds a Poison instance; the element name minPoisonDmg must match
        /// the one ToXml writes.
        /// </summary>
        public override StatusEffect FromXml(XElement xml)
        {
            Poison p = (Poison)base.FromXml(xml);

            p.minDmg = xml.ElementByName("minPoisonDmg").ToInt();

            return p;
        }

        public override XElement ToXml(string name=null)
        {
            XElement xml = base.ToXml(name);

            xml.Add(minDmg.ToXml("minPoisonDmg"));

            return xml;
        }

        /// <summary>
        /// Hook used by both the constructor and Tick, so an override changes per-source damage in
        /// both places.
        /// </summary>
        protected virtual int CalculateDamage(IMobile mobile, IAttackable target)
        {
            return GetDamage(mobile, target);
        }

        /// <summary>
        /// Force is truncated to int, multiplied by ForceMultiplier, the caller's multiplier and
        /// one plus the poison damage multiplier, then floored and clamped to at least 1. Example:
        /// Force 50, multiplier 1 and damage multiplier 0.5 give 50*0.2*1*1.5 = 15.
        /// </summary>
        public static int GetDamage(IMobile mobile, IAttackable target = null, float multiplier=1f)
        {
            double addition = 1;

            // A missing mobile yields the minimum value 1 without consulting BaseAttack.
            if (mobile == null)
                return 1;

            addition += BaseAttack.GetDamageMultiplier(mobile, target, DamageType.Poison);
    
            return Math.Max(1,
                (int)Calc.Floor(((int)mobile.Force) * ForceMultiplier * multiplier * addition));
        }

        /// <summary>
        /// Shared by GetDamage and EffectDesc, so the description stays in step with the damage
        /// formula.
        /// </summary>
        public static double ForceMultiplier
        {
            get { return 0.20; }
        }
    }
}
