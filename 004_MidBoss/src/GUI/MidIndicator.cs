/*
 * Shows a clickable portrait that collects reminder objects, queues the flagged ones and shows
 * them one at a time in a speech bubble. Reminders are gathered once into a static set shared by
 * every instance. The set holds Tutorial.Messages entries that implement IReminder, plus one
 * instance of each concrete IReminder type in the assembly. Each Update syncs the queue from that
 * set, closes the bubble when its time runs out, and publishes the queue length. Render drives a
 * fire particle effect that grows with the queue length, then draws a mood frame from one sprite
 * strip that hops while reminders wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Convo;
using MidBoss.GUI.Reminders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace MidBoss.GUI
{
    public class MidIndicator : ImageWidget
    {
        /// <summary>
        /// Shared by all indicators; filled by the first constructor call that finds it null and
        /// never rebuilt after that.
        /// </summary>
        public static HashSet<IReminder> Reminders;

        /// <summary>
        /// One square frame per Mood value, cut left to right from the strip in Enum.GetValues
        /// order.
        /// </summary>
        Dictionary<Mood, SourceTexture> textures;
        /// <summary>
        /// Pending reminders, oldest first; Update adds and removes entries, and GetNextReminder
        /// pops them.
        /// </summary>
        List<IReminder> queue;

        ConvoWindow _speech;
        /// <summary>
        /// Created on first use as a hidden, non-modal child; clicking it goes to the next
        /// reminder, just like clicking the indicator.
        /// </summary>
        ConvoWindow speech
        {
            get
            {
                if (_speech != null) return _speech;

                _speech = new ConvoWindow(this.Font, this.Font.DefaultSize, this.Font);
                _speech.Modal = false;
                _speech.Hide(false);
                _speech.OnMouseUp += new MouseUpEventHandler(_speech_OnMouseUp);
                AddChild(_speech);

                return _speech;
            }
        }

        /// <summary>
        /// Set when a reminder is shown and compared against Timing.RealTime in Update to close the
        /// bubble.
        /// </summary>
        TimeSpan speechStartTime;
        TimeSpan speechDuration;

        ParticleSystem particles;
        /// <summary>
        /// Screen-space origin of the fire effect, recomputed in Render just before the particles
        /// are drawn and read back by TransformParticle.
        /// </summary>
        int particleX;
        int particleY;

        MidFireEmitter emitter;
        public class MidFireEmitter : Emitter
        {
            public float Spread { get; set; }
            public float ParticleOpacity { get; set; }

            public MidFireEmitter(ParticleSystem particles)
                : base(particles, Vector3D.Zero, Resources.GetTexture("particle_fire"), BlendState.Additive)
            {
                EmitInterval = TimeSpan.FromSeconds(0.005);

                Spread = 0.50f;
                Size = 1.1f;
            }

            public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
            {
                base.RenderParticle2D(batch, particle, transformed);
            }

            protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
            {
                // Energy drains at 2 per second, so a particle emitted at energy 1 dies after 0.5
                // s; its colour and size scale with energy, so it fades and shrinks as it goes.
                particle.Energy = Calc.Clamp(particle.Energy - (float)elapsed.TotalSeconds * 2f, 0, 1);

                particle.Rotation += (float)elapsed.TotalSeconds;
                // Tag carries the base colour assigned in EmitParticle, so ParticleOpacity is
                // fixed per particle at birth.
                particle.Color = (Color)particle.Tag * particle.Energy;
                particle.Size = Size * particle.Energy;

                if (particle.Energy <= 0)
                    particle.Dead = true;
            }

            public override Particle EmitParticle()
            {
                var particle = base.EmitParticle();
                particle.Rotation = (float)Random.NextDouble() * Calc.TWOPI;
                // Scatters the start point by a random vector scaled by Spread around the emitter
                // origin.
                particle.Position += (Vector3D)(RandomVector.Vector3(Random) * Spread);

                // Upward speed lies between 1.5×Size and 3×Size; for example, Size 1.1 gives 1.65
                // to 3.3. TransformParticle flips Y, so a positive value moves the particle up the
                // screen.
                particle.Velocity.Y = (Size + (float)Random.NextDouble() * Size) * 1.5f;

                particle.Tag = Color.White * ParticleOpacity;

                return particle;
            }

            /// <summary>
            /// Registers the emitter with its manager; the constructor calls this once.
            /// </summary>
            public void Start()
            {
                Manager.Add(this);
            }
        }

        /// <summary>
        /// Tutorial messages go in first. Then each concrete IReminder type is created through
        /// Activator.CreateInstance, which needs a public parameterless constructor. A type that
        /// fails to construct is logged and skipped rather than aborting the load.
        /// </summary>
        static void LoadReminders()
        {
            Reminders = new HashSet<IReminder>();

            foreach (var message in Tutorial.Messages)
            {
                var reminder = message as IReminder;
                if (reminder != null)
                    Reminders.Add(reminder);
            }

            var asm = Assembly.GetExecutingAssembly();

            foreach (var type in asm.GetTypes())
            {
                if (typeof(IReminder).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                {
                    try
                    {
                        var instance = Activator.CreateInstance(type);

                        var reminder = instance as IReminder;
                        if (reminder != null)
                            Reminders.Add(reminder);
                    }
                    catch (Exception ex)
                    {
                        Log.WriteLine(LogType.Error, "Could not add reminder of type " + type.Name + ": " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// The base size is the texture height minus 4 wide by the texture height tall. Each frame
        /// is a square whose side equals the texture height; with a 64 px strip, frame i starts at
        /// x = 64·i.
        /// </summary>
        public MidIndicator(ContentManager content, Font font)
            : base(null, 0, 0, content.LoadTexture("widgets/mid").Texture.Height - 4, content.LoadTexture("widgets/mid").Texture.Height)
        {
            this.Font = font;

            var texture = content.LoadTexture("widgets/mid").Texture;
            int x = 0;
            textures = new Dictionary<Mood, SourceTexture>();
            foreach (Mood mood in Enum.GetValues(typeof(Mood)))
            {
                textures[mood] = new SourceTexture(texture, new Rectangle(x, 0, texture.Height, texture.Height));
                x += texture.Height;
            }

            // SetSpeechPos places the bubble at a negative y offset, outside this widget's own
            // rectangle.
            EnforceClipping = false;

            if (Reminders == null)
                LoadReminders();
            queue = new List<IReminder>();

            OnClick += new ClickEventHandler(MidIndicator_OnClick);
            
            // The emitter starts at once, but Render sets its interval each frame from the queue
            // length.
            particles = new ParticleSystem(content.GetGraphicsDevice());
            emitter = new MidFireEmitter(particles);
            emitter.Start();

            MinMouseOpacity = 0.5f;
        }

        /// <summary>
        /// With hints enabled the oldest reminder is returned. Otherwise the oldest non-hint is
        /// returned and hints stay queued. Null means nothing is eligible.
        /// </summary>
        IReminder GetNextReminder(bool hintsEnabled)
        {
            if (queue.Count == 0)
                return null;

            if (hintsEnabled)
            {
                var reminder = queue[0];
                queue.RemoveAt(0);
                return reminder;
            }
            else
            {
                for (int i = 0; i < queue.Count; i++)
                {
                    if (!queue[i].IsHint)
                    {
                        var reminder = queue[i];
                        queue.RemoveAt(i);
                        return reminder;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// A click pops the next eligible reminder into the bubble; if nothing is eligible, the
        /// bubble is hidden.
        /// </summary>
        void MidIndicator_OnClick(Widget source)
        {
            var reminder = GetNextReminder(Tutorial.Enabled);

            if (reminder != null)
            {
                // Clearing the flag keeps Update from queueing this reminder again.
                reminder.Reminder = false;

                speech.Text = reminder.ReminderText;
                speech.Show(false);

                // A word is any run of non-whitespace; display time assumes 100 words per minute,
                // so 25 words give 0.25 min = 15 s.
                var regex = new System.Text.RegularExpressions.Regex("[^\\s]+");
                int wordCount = regex.Matches(reminder.ReminderText).Count;
                double wpm = 100;
                double minutes = wordCount / wpm;

                speechStartTime = Timing.RealTime;
                speechDuration = TimeSpan.FromMinutes(minutes);
            }
            else
            {
                speech.Hide(false);
            }
        }

        /// <summary>
        /// The source widget is passed on unchanged; MidIndicator_OnClick ignores it.
        /// </summary>
        void _speech_OnMouseUp(Widget source, int x, int y, MouseButton button)
        {
            MidIndicator_OnClick(source);
        }

        public bool IsActive { get { return Tutorial.Enabled && !Conversation.IsActive && queue.Count > 0; } }

        /// <summary>
        /// Places the bubble's right edge on the indicator's right edge and its bottom 8 px above
        /// the indicator. Update calls this each frame while the bubble is visible, so it follows
        /// changes in size or position.
        /// </summary>
        void SetSpeechPos()
        {
            speech.Target = new Point(Right, Bottom);
            speech.Mirrored = true;
            speech.SetPosition(Width - speech.Width, -8 - speech.Height);
        }

        /// <summary>
        /// Treats emitter-space positions as fractions of the widget size around the origin, with Y
        /// inverted for screen coordinates.
        /// </summary>
        Vector3 TransformParticle(Emitter emitter, Vector3D pos)
        {
            return new Vector3(particleX + (float)pos.X * Width, particleY - (float)pos.Y * Height, 1);
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            // The particle system draws outside the caller's batch; the batch is restarted in
            // immediate alpha-blend mode before the portrait is drawn.
            batch.End();

            if (queue.Count <= 1 || !Tutorial.Enabled)
                emitter.EmitInterval = TimeSpan.Zero;
            else
            {
                // t rises from 0 at two queued reminders to 1 at four or more. With three queued,
                // t = 0.5, which gives interval 0.0075 s, spread 0.45, size 1.025 and opacity 0.9.
                int extra = queue.Count - 2;
                float t = Calc.Clamp(extra / 2f, 0, 1);

                emitter.EmitInterval = TimeSpan.FromSeconds(Calc.Lerp(0.01, 0.005, t));
                emitter.Spread = Calc.Lerp(0.4f, 0.5f, t);
                emitter.Size = Calc.Lerp(0.9f, 1.15f, t);
                emitter.ParticleOpacity = Calc.Lerp(0.8f, 1f, t);
            }
            
            // Centred horizontally, 70 % of the way down the widget.
            particleX = x + Width / 2;
            particleY = y + Height * 7 / 10;

            particles.Update(Timing.RealTime);
            particles.Render2D(ParticleSortQuality.None, TransformParticle, null);

            batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            int hop = 0;
            
            // The animation runs on a 1.5 s cycle. During the first 0.75 s the Oh frame shows and
            // the sprite makes three 0.25 s hops up to 3 px high; at 0.125 s, hopTime = 0.5 and
            // the hop is sin(π/2)·3 = 3 px.
            if (IsActive && !speech.Visible && textures.ContainsKey(Mood.Oh))
            {
                const double interval = 1.5;
                const double half = interval / 2.0;
                double time = Timing.RealTime.TotalSeconds % interval;
                if (time < half)
                {
                    Texture = textures[Mood.Oh];

                    double hopTime = (time / (half / 3.0)) % 1;
                    hop = Calc.Round(Math.Sin(hopTime * Math.PI) * 3);
                }
                else
                    Texture = GetMidTexture();
            }
            else
                Texture = GetMidTexture();
            // Full opacity while reminders are pending, a conversation runs or the bubble is open;
            // otherwise the portrait is dimmed to half.
            SetOpacity(IsActive || Conversation.IsActive || speech.Visible ? 1f : 0.5f, true);

            base.Render(batch, x, y - hop);
        }

        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            // A reminder is queued when its flag is set and its ReminderExperience is at least
            // Engine.Experience. It is dropped only when its flag is cleared, so a queued reminder
            // stays even if the experience test later fails.
            foreach (var reminder in Reminders)
            {
                bool isQueued = queue.Contains(reminder);
                if (reminder.Reminder && reminder.ReminderExperience >= Engine.Experience && !isQueued)
                {
                    queue.Add(reminder);
                }
                else if (!reminder.Reminder && isQueued)
                {
                    queue.Remove(reminder);
                }
            }

            if (speech.Visible)
            {
                SetSpeechPos();

                var speechTime = Timing.RealTime - speechStartTime;
                if (speechTime >= speechDuration)
                {
                    speech.Hide(true);
                }
            }

            // Published each tick so other code can read the number of pending reminders.
            Tutorial.ReminderCount = queue.Count;

            return base.Update(currentTime);
        }

        /// <summary>
        /// Falls back to the first frame when there is no Mid portrait. Otherwise it shows Normal,
        /// unless Mid is the current speaker in an active conversation, in which case it uses the
        /// portrait's mood.
        /// </summary>
        SourceTexture GetMidTexture()
        {
            if (Characters.Mid == null || Characters.Mid.Portrait == null)
                return textures.Values.FirstOrDefault();

            if (!Conversation.IsActive || Conversation.Current == null || Conversation.Current.Character == null || Conversation.Current.Character != Characters.Mid)
                return textures[Mood.Normal];

            return textures[Characters.Mid.Portrait.Mood];
        }
    }
}
