/*
 * Debuff ability that tries to inflict Fear on a mobile target. Target validates the target and
 * queues a fear animation. When the animation starts, Started rechecks the target, plays the sound
 * and rolls a success chance from the two Force values. A hit adds the Fear status with log,
 * particle and shake feedback, and a miss logs a resist.
 */
using System;

using Galsavel.Framework;
using Galsavel.Framework.Xna;

using MidBoss.Combat;
using MidBoss.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Keening")]
    public class Fear : Ability
    {
        public Fear(IMobile owner)
            : base(owner, "Fear", "abilityicon_fear", false, false, true, 3, 0, 11)
        {
        }

        protected override string UseSoundAsset => "sound_fear";

        public override bool IsValidTarget(IAttackable target, IMobile source)
        {
            if (!base.IsValidTarget(target, source)) return false;

            // Only mobiles can be feared. Other attackables are rejected, and the log line is
            // written only when a player is the caster, so NPC attempts stay silent.
            IMobile mobileTarget = target as IMobile;
            if (mobileTarget is null)
            {
                if (!(source is null) && source.IsPlayer)
                {
                    GUI.GameLog.Write("Cannot fear that.");
                }
                return false;
            }

            return true;
        }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!this.IsValidTarget(target, source)) return false;

            IMobile mobileTarget = target as IMobile;
            // Repeats the type check so the callback captures a mobileTarget that is known to be
            // non-null.
            if (mobileTarget is null) return false;

            FearAnimation animation = new FearAnimation(source);
            AnimationAction action = new AnimationAction(source, animation);
            action.OnStart += (GameAction a) => this.Started(a, source, mobileTarget);
            ActiveActions.AddToQueue(action);

            return true;
        }

        private void Started(GameAction action, IMobile source, IMobile target)
        {
            if (!this.IsValidTarget(target, source))
            {
                action.Cancel();
                return;
            }

            this.UseSound?.Play();

            // The chance starts at 0.6 and moves by the relative Force gap: a stronger caster
            // gains half the gap divided by the target's Force, and a weaker one loses a quarter
            // of the gap divided by its own Force. With source 10 and target 5, x = 5/5/2 = 0.5,
            // giving 1.1, clamped to 0.8. With source 5 and target 10, x = -(5/5)/4 = -0.25,
            // giving 0.35. Equal Force gives 0.6.
            double diff = Math.Abs((int)target.Force - (int)source.Force);
            double x = 0;
            if ((int)source.Force > (int)target.Force)
            {
                // Math.Max with 1 keeps a zero Force from dividing by zero.
                x = (diff / Math.Max((int)target.Force, 1)) / 2.0;
            }
            else
            {
                x = -(diff / Math.Max((int)source.Force, 1)) / 4.0;
            }
            // The clamp keeps the chance between 0.2 and 0.8, so fear never always succeeds or
            // always fails.
            double successChance = (0.6 + x).Clamp(0.2, 0.8);

            if (source.Random.NextDouble() < successChance)
            {
                // The feedback runs only if Buffs.Add reports the effect as added; otherwise
                // nothing is logged, not even a resist.
                if (target.Buffs.Add(new StatusEffects.Fear(TimeSpan.FromSeconds(8.0), source)))
                {
                    DebuffEmitter emitter = new DebuffEmitter(target);
                    emitter.Start();
                    GUI.GameLog.Write(Engine.Colors.GetLogColor(false, source, target), $"{Entity.FormatName(source, false)} inflicted fear on {Entity.FormatName(target, true, source)}.");
                    Engine.DamageParticles.AddStatus("Feared", target);
                    target.Shake(5.0f, TimeSpan.FromSeconds(0.9));

                    // With the EyeOfEternity unique bonus, a player caster also pushes the
                    // target's next turn back by one full turn time.
                    if (source.IsPlayer && Engine.Player.HasUniqueBonus(Items.UniqueBonusType.EyeOfEternity))
                    {
                        target.NextTurn += target.TurnTime;
                    }
                }
            }
            else
            {
                GUI.GameLog.Write(Engine.Colors.GetLogColor(false, target, source), $"{Entity.FormatName(target, false)} resisted fear from {Entity.FormatName(source, true, target)}.");
            }
        }

        protected override string GetDesc()
        {
            return "Inflicts the Fear debuff for 8 turns on target if an Affliction-based to-hit roll succeeds. " + StatusEffects.Fear.EffectDesc;
        }

        public override string CardText => $"Scaring everyone around";
    }
}
