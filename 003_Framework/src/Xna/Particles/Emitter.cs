/*
 * An abstract particle source that keeps its live particles in a linked list and spawns new ones
 * at a fixed interval from an accumulating timer. Update scales elapsed time by TimeScalar, emits
 * until Done or inactive, and sets Done once EmitDuration has passed. It then runs the subclass
 * hook on every particle, removes dead ones and moves the rest by their velocity. A positive
 * MaxParticles kills the oldest particles to make room. Rendering and sorting pass each live
 * particle's position through a caller's transform and use the resulting Z as layer depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna.Particles
{
    /// <summary>
    /// A particle emitter.
    /// </summary>
    public abstract class Emitter
    {
        /// <summary>
        /// Zero or below means no cap; the four-argument constructor leaves it at zero.
        /// </summary>
        private int maxParticles;
        private LinkedList<Particle> particles;

        // TEXTURE
        private SourceTexture texture;

        // STATE
        private BlendState blend;

        private Vector3D position;

        private bool active = true;

        /// <summary>
        /// This particle system's binding to its particle manager. You can
        /// add or remove emitters from the particle system using this variable.
        /// </summary>
        private ParticleSystem manager;
        private Color color = Color.White;
        private float alpha = 1f;
        private float size = 1;
        
        /// <summary>
        /// Scales every elapsed time, so 0.5 runs emission, lifetime and movement at half speed.
        /// </summary>
        private double timeScalar = 1;

        /// <summary>
        /// Zero or below turns emission off.
        /// </summary>
        private TimeSpan emitInterval;
        /// <summary>
        /// Zero or below means emit forever; otherwise Done is set once the total scaled time
        /// reaches it.
        /// </summary>
        private TimeSpan emitDuration;

        /// <summary>
        /// Total scaled time since creation, checked against emitDuration.
        /// </summary>
        private TimeSpan time;
        /// <summary>
        /// Time gathered toward the next emission; it can exceed emitInterval after a long frame.
        /// </summary>
        private TimeSpan emitTime;

        private object tag;

        /// <summary>
        /// Called on every listed particle each update, before the dead check; setting Dead here
        /// removes the particle in the same update without moving it.
        /// </summary>
        protected abstract void UpdateParticle(Particle particle, TimeSpan elapsed);

        public Emitter(ParticleSystem manager, Vector3D position, SourceTexture texture, BlendState blendMode, int maxParticles)
            : this(manager, position, texture, blendMode)
        {
            this.maxParticles = maxParticles;
        }

        public Emitter(ParticleSystem manager, Vector3D position, SourceTexture texture, BlendState blendMode)
        {
            this.texture = texture;
            this.blend = blendMode;
            this.position = position;
            this.manager = manager;

            particles = new LinkedList<Particle>();
        }

        // Randomizes the time before the next particle is emitted.
        public void RandomizeEmitInterval()
        {
            // Adds 0 to 1 intervals to the accumulator, so the next particle comes sooner by a
            // random amount.
            this.emitTime += this.emitInterval.Multiply(this.Random.NextDouble());
        }

        public virtual void Update(TimeSpan elapsed)
        {
            // This way, the timeScalar will apply to everything automatically.
            elapsed = elapsed.Multiply(this.timeScalar);

            // Update the system's total time
            this.time += elapsed;

            if (!this.Done && this.Active)
            {
                // update the emitter
                this.emitTime += elapsed;

                if (this.emitInterval > TimeSpan.Zero)
                {
                    // Several particles can be emitted in one update; for example, a 10 ms
                    // interval with 35 ms elapsed emits three and carries 5 ms forward.
                    while (this.emitTime >= this.emitInterval)
                    {
                        // emit particle. take note that EmitParticle may turn the Done property on.
                        this.EmitParticle();

                        // use subtraction for having more accuracy with emitInterval.
                        this.emitTime -= this.emitInterval;

                        if (this.Done || !this.Active)
                        {
                            break;
                        }
                    }
                }
            }

            // Checked after emitting, so the update that crosses the duration still emits.
            if (this.emitDuration > TimeSpan.Zero && this.time >= this.emitDuration)
            {
                this.Done = true;
            }

            LinkedListNode<Particle> node = particles.First;

            while(node != null)
            {
                Particle particle = node.Value;
                UpdateParticle(particle, elapsed);

                // The current node is kept because Remove breaks its Next link, so node must
                // advance before removal.
                LinkedListNode<Particle> next = node;
                node = node.Next;

                if (particle.Dead)
                {
            
                    particles.Remove(next);
                }
                else
                {
                    // update positions
                    particle.LastPosition = particle.Position;
                    // Moves by the scaled elapsed time; LastPosition keeps the position before the
                    // move.
                    particle.Position += (Vector3D)(particle.Velocity * (float)elapsed.TotalSeconds);
                }
            }
        }

        public virtual Particle EmitParticle()
        {
            // Starts at the emitter position with zero velocity, and takes the emitter's color
            // times alpha and its size.
            Particle particle = new Particle(this.position, Vector3.Zero, Color.White);
            particle.Color = this.Color * this.Alpha;
            particle.Size = this.Size;

            // The manager is told before the cap runs and before the particle is listed; if it is
            // marked Dead, it is returned but never added.
            this.manager.ParticleEmitted(particle);

            if (this.maxParticles > 0)
            {
                // Use a while because maxParticles might be changed
                while(this.particles.First != null && this.particles.Count >= this.maxParticles)
                {
                    // With a cap of 3 and three particles listed, the oldest is killed and
                    // unlinked, leaving room for the new one.
                    Particle first = this.particles.First.Value;
                    first.Dead = true;
                    this.particles.RemoveFirst();
                }
            }
        
            if (!particle.Dead)
            {
                this.particles.AddLast(particle);
            }

            return particle;
        }

        #region Rendering

        public virtual void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
        {
            // Drawn centered on the texture's middle, scaled by the particle size, with the
            // transformed Z as layer depth.
            batch.Draw(
                this.Texture,
                new Vector2(transformed.X, transformed.Y),
                null,
                particle.Color,
                particle.Rotation,
                new Vector2(this.Texture.Width / 2f, this.Texture.Height / 2f),
                particle.Size,
                SpriteEffects.None,
                transformed.Z);
        }

        public void Render2D(TransformDelegate transformFunc, SpriteBatch batch)
        {
            foreach (Particle particle in this.particles)
            {
                if (!particle.Dead)
                {
                    this.RenderParticle2D(batch, particle, transformFunc(this, particle.Position));
                }
            }
        }

        public void Sort2D(TransformDelegate transformFunc, List<SortedParticle> sortList)
        {
            foreach (Particle particle in this.particles)
            {
                if (!particle.Dead)
                {
                    // Only collects the particles; the caller sorts the list, and SortedParticle
                    // orders entries by transformed Z.
                    sortList.Add(new SortedParticle(this, particle, transformFunc(this, particle.Position)));
                }
            }
        }

        #endregion Rendering

        #region Accessors

        public Vector3D Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public SourceTexture Texture
        {
            get { return this.texture; }
            set { this.texture = value; }
        }

        public bool Done { get; set; }

        public int Count { get { return particles.Count; } }

        public BlendState Blend { get { return this.blend; } }

        public TimeSpan EmitInterval 
        { 
            get { return this.emitInterval; }
            set 
            {
                if (value != this.emitInterval)
                {
                    // Reset the time if we started up
                    if (this.emitInterval <= TimeSpan.Zero && value > TimeSpan.Zero)
                    {
                        // emitTime keeps growing in Update even while the interval is zero, so it
                        // is reset here to stop a burst when emission starts.
                        this.emitTime = TimeSpan.Zero;
                    }

                    this.emitInterval = value;
                }
            }
        }

        public TimeSpan EmitDuration 
        {
            get { return this.emitDuration; }
            set { this.emitDuration = value; }
        }

        public int MaxParticles
        {
            get { return this.maxParticles; }
            set
            {
                this.maxParticles = value;

                if (this.maxParticles > 0)
                {
                    // Use a while because maxParticles might be changed
                    while(this.particles.First != null && this.particles.Count >= this.maxParticles)
                    {
                        Particle first = this.particles.First.Value;
                        first.Dead = true;
                        this.particles.RemoveFirst();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Emitter"/> is enabled. When disabled, don't emit particles.
        /// </summary>
        public bool Active 
        {
            get { return this.active; }
            set { this.active = value; }
        }

        public System.Random Random
        {
            // One generator shared from ParticleSystem, not one per emitter.
            get { return ParticleSystem.Random; }
        }

        public object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }

        public float Alpha
        {
            get { return this.alpha; }
            set { this.alpha = value; }
        }

        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        public float Size
        {
            get { return this.size; }
            set { this.size = value; }
        }

        public ParticleSystem Manager
        {
            get { return this.manager; }
        }

        public double TimeScalar
        {
            get { return this.timeScalar; }
            set { this.timeScalar = value; }
        }

        #endregion
    }
}
