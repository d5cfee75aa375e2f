/*
 * Extends the death hops with a power-transfer phase. Once BounceDuration passes, the body is
 * pinned to its final pose while an emitter runs from it to the player, with camera shake and a
 * layered sound. Finishing hands the entity's first ability to the player's "Lich lords" form,
 * creating that form first if the player lacks it.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using System;
using System.Linq;

namespace MidBoss.Graphics
{
    public class LichDeathAnimation : DeathAnimation
    {
        public LichDeathAnimation(IEntity entity, Microsoft.Xna.Framework.Vector2 impactDir) : base(entity, impactDir)
        {
            Type = AnimationType.Other;
            // Field initializers run before the base constructor, so powerTransferDuration already
            // holds 1.25 s here, and the total length becomes 0.95 + 1.25 = 2.2 s.
            duration += powerTransferDuration;
        }

        private bool powerTransferStarted = false;
        private TimeSpan powerTransferDuration = TimeSpan.FromSeconds(1.25);

        public override void Animate(TimeSpan elapsed)
        {
            if (time < BounceDuration)
            {
                base.Animate(elapsed);
                return;
            }
            else
            {
                // Base Animate is skipped in this phase, so time is advanced here. The flag below
                // makes the setup run once.
                time += elapsed;

                if (!powerTransferStarted)
                {
                    powerTransferStarted = true;

                    Parent.Height = 0;
                    Parent.DisplayPosition = startPos + Microsoft.Xna.Framework.Vector2.Lerp(Microsoft.Xna.Framework.Vector2.Zero, bounceDistance * impactDir, 1);

                    // The emitter is attached to the player's mobile, so the effect travels from
                    // the dying entity to the player over the transfer duration.
                    var em = new PossessEmitter(Parent, Engine.Player.Mobile, powerTransferDuration, null, false) { IsAttackEmitter = false };
                    Engine.Player.Mobile.AttachEmitter(em);
                    em.Start();


                    Engine.Renderer.Camera.Shake(.2f, em.EmitDuration.Multiply(1.25));

                    var sound = Resources.GetSound("sound_depossess");
                    if (sound != null)
                    {
                        sound.Play();
                        // A second copy at pitch -0.5 layers a lower tone under the normal one.
                        sound.Play(1, 0, -.5f);
                    }
                }
            }
        }


        public override void Finish()
        {
            // The ability transfer below runs whether or not the animation was cancelled.
            base.Finish();

            var mobile = Parent as IMobile;

            if (Engine.Player != null && mobile != null)
            {
                var firstAbility = mobile.Abilities.FirstOrDefault();

                if (firstAbility != default(Ability))
                {
                    if (!Engine.Player.HasForm("Lich lords"))
                    {
                        var lord = (IMobile)Spawner.InstanceEntity("Lich lords");
                        Engine.Player.LearnForm(lord);
                    }

                    Engine.Player.LearnAbilityOnForm("Lich lords", firstAbility);
                }

                if (Engine.Player.Mobile != null)
                    ConscriptSpawnAnimation.StartSummonEmitter(Engine.Player.Mobile);
            }
        }
    }
}
