/*
 * Void portal that ends the game when its prompt is accepted. ReloadGraphics replaces a continuous
 * impact emitter at the portal's position. Update pulses that emitter's colour and fires short
 * electric shocks at random intervals. Accepting the finish-game prompt unlocks an achievement,
 * closes the dialog, stops the portal from blocking movement and starts the end game.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Steam;
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Random;
using MidBoss.Graphics;
using MidBoss.Convo;
using MidBoss.GUI;


namespace MidBoss.Entities
{
    [Spawnable("Void Portal")]
    public class VoidPortal : Portal
    {
        private ImpactEmitter emitter;

        private ElectricEmitter shock;
        private TimeSpan nextShockTime;

        public override string GraphicsResource
        {
            get { return "void_portal"; }
        }
        public override string OverlayGraphicsResource
        {
            get { return "void_portal_overlay"; }
        }
        public override string StaticGraphicsResource
        {
            get { return "texture_void"; }
        }
        public override string CloudsGraphicsResource
        {
            get { return "texture_black_clouds"; }
        }

        public VoidPortal(long? id = new long?())
            : base(id)
        {
        }

        public override void ReloadGraphics()
        {
            base.ReloadGraphics();

            // The previous emitter is removed first, so repeated reloads leave only one running.
            if (this.emitter != null)
            {
                Engine.ParticleSystem.Remove(this.emitter);
                this.emitter = null;
            }

            this.emitter = new ImpactEmitter(
                Renderer.PositionToWorld(this.DisplayPosition, 0),
                null)
                {
                    IsAttackEmitter = false
                };
            AttachEmitter(this.emitter);

            this.emitter.Speed = 0.125f;
            this.emitter.EmitInterval = TimeSpan.FromSeconds(0.02);
            this.emitter.EmitDuration = TimeSpan.Zero;
            this.emitter.AlwaysVisible = true;
            this.emitter.Start();
        }

        public override void Update(TimeSpan totalGameTime)
        {
            base.Update(totalGameTime);

            if (this.emitter != null)
            {
                // The colour swings between black and the dark purple (43, 28, 43), driven by real
                // time rather than game time.
                emitter.Color = Color.Lerp(
                    Color.Black,
                    new Color(43, 28, 43),
                    Calc.WaveF(Timing.RealTime, 1f));
            }

            if (this.shock == null || this.shock.Done)
            {
                // Zero means no shock is pending; a new time is picked 1 to 3.5 seconds ahead of
                // the current game time.
                if (this.nextShockTime == TimeSpan.Zero)
                    this.nextShockTime = Timing.GameTime + TimeSpan.FromSeconds(new MersenneTwister().NextDouble() * 2.5 + 1f);

                if (Timing.GameTime >= this.nextShockTime)
                {
                    // Only one shock runs at a time, starting once the previous one is done and
                    // the scheduled time has passed; it lasts 0.75 s at 0.67 alpha with a 1.5×
                    // longer emit interval.
                    this.shock = new ElectricEmitter(this, TimeSpan.FromSeconds(0.75));
                    this.shock.Alpha = 0.67f;
                    this.shock.EmitInterval = this.shock.EmitInterval.Multiply(1.5);
                    this.shock.AlwaysVisible = true;
                    this.shock.Start();

                    // Clearing the time makes the next check after this shock finishes schedule a
                    // fresh random delay.
                    this.nextShockTime = TimeSpan.Zero;
                }
            }
        }

        public override IPortalPrompt CreatePrompt()
        {
            return new FinishGamePrompt();
        }

        protected override void OnAccept(Widget source)
        {
            Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_VOID_KEEPER]);
            source.Close();
            // After acceptance the portal no longer blocks movement.
            this.blocksMovement = false;

            Conversation.Game.StartEndGame();
        }
    }
}
