/*
 * Tracks particle emitters and a global list of emitted particles, advances them over game time
 * and draws them through one shared SpriteBatch. Update first drops particles flagged dead, then
 * gives each emitter the time since the previous call and removes emitters that are done and
 * empty. ParticleEmitted appends new particles and, when the cap is reached, kills overflowable
 * particles from the oldest end. Render2D orders emitters by texture and blend or by transformed
 * depth, then draws per emitter or per particle, restarting the batch only when texture or blend
 * changes.
 */
using Galsavel.Framework.Random;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galsavel.Framework.Xna.Particles
{
    /// <summary>
    /// The particle system is basically the particle manager (only 1 per world
    /// should exist at a time) that creates the various particle emitters and
    /// maintains the existing ParticleSystems.
    /// </summary>
    public class ParticleSystem
    {
        // The list of all the emitters
        private LinkedList<Emitter> emitters;
        /// <summary>
        /// Every particle reported through ParticleEmitted, in emission order, so the first node is
        /// the oldest; used to enforce the cap.
        /// </summary>
        private LinkedList<Particle> particles;
        
        private int maxParticles = 16000;
        /// <summary>
        /// Null until the first Update, which only records the time.
        /// </summary>
        private TimeSpan? lastTime;
        private SpriteBatch batch;
        /// <summary>
        /// Used when Render2D gets no depth state: depth test with LessEqual, but no depth writes.
        /// </summary>
        private DepthStencilState defaultDepthState;

        /// <summary>
        /// Cleared and refilled on each per-particle render, so the same list is reused across
        /// frames.
        /// </summary>
        private List<SortedParticle> sortedParticles;

        public LinkedList<Emitter> Emitters { get { return emitters; } }
        public int MaxParticles
        {
            get { return this.maxParticles; }
            set
            {
                this.maxParticles = value;

                // Trims from the oldest particle forward; particles that cannot overflow are
                // skipped and stay.
                var node = this.particles.First;
                LinkedListNode<Particle> next;

                // Because of >= the loop trims to one below the cap: five overflowable particles
                // with a new cap of 3 lose three, leaving 2.
                while(node != null && this.particles.Count >= this.maxParticles)
                {
                    // Next must be read before Remove, since a removed LinkedList node no longer
                    // links to its neighbours.
                    next = node.Next;

                    if (node.Value.CanOverflow)
                    {
                        // Sets the same Dead flag that Update uses to drop particles.
                        node.Value.Dead = true;
                        this.particles.Remove(node);
                    }

                    node = next;
                }
            }
        }

        /// <summary>
        /// Static, so every ParticleSystem instance draws from the same generator, a Xorshift
        /// unless replaced through Random.
        /// </summary>
        private static System.Random random = new Xorshift();

        public static System.Random Random { get { return random; } set { random = value; } }

        public ParticleSystem(GraphicsDevice graphicsDevice)
        {
            this.particles = new LinkedList<Particle>();
            this.emitters = new LinkedList<Emitter>();
            this.batch = new SpriteBatch(graphicsDevice);
            this.defaultDepthState = new DepthStencilState();
            this.defaultDepthState.DepthBufferEnable = true;
            this.defaultDepthState.DepthBufferWriteEnable = false;
            this.defaultDepthState.DepthBufferFunction = CompareFunction.LessEqual;
            this.sortedParticles = new List<SortedParticle>();
        }

        public ParticleSystem(GraphicsDevice graphicsDevice, int maxParticles)
            : this(graphicsDevice)
        {
            // Set directly without trimming; the particle list is still empty here.
            this.maxParticles = maxParticles;
        }

        public void Update(TimeSpan totalGameTime)
        {
            // The first call has no earlier time to measure from, so it only records the time and
            // updates nothing.
            if (!this.lastTime.HasValue)
            {
                this.lastTime = totalGameTime;
                return;
            }

            LinkedListNode<Particle> pnode = this.particles.First;
            LinkedListNode<Particle> next;

            // We have to go through the particles, we can't do it indirectly
            // because otherwise we'll remove a particle from the emitters, but
            // then it won't be removed from the system.
            while (pnode != null)
            {
                // next holds the current node; pnode is advanced before any removal so the walk
                // can continue.
                next = pnode;
                pnode = pnode.Next;

                if (next.Value.Dead)
                {
                    this.particles.Remove(next);
                }
            }

            // For example, a previous time of 10.000 s and a current one of 10.016 s give an
            // elapsed time of 16 ms.
            TimeSpan elapsed = totalGameTime - this.lastTime.Value;
            this.lastTime = totalGameTime;

            var toRemove = new HashSet<Emitter>();

            // Must track the next node or we'll lose it if the emitter has to
            // be removed.
            LinkedListNode<Emitter> node = this.emitters.First;
            Emitter em;
            while (node != null)
            {
                em = node.Value;
                node = node.Next;

                em.Update(elapsed);

                // An emitter is retired only once it is finished and has no remaining particles,
                // so particles still alive keep it drawn.
                if (em.Done && em.Count == 0)
                {
                    toRemove.Add(em);
                }
            }

            // Remove the emitters flagged for removal.
            foreach (var remove in toRemove)
            {
                // Emitters are removed after every emitter has been updated for this frame.
                this.Remove(remove);
            }
        }

        #region Rendering

        public void Render2D(ParticleSortQuality sortQuality, TransformDelegate transformFunc, DepthStencilState depthState = null, Effect effect = null)
        {
            IOrderedEnumerable<Emitter> sorted;

            switch (sortQuality)
            {
                // Empty emitters are skipped; ordering by texture hash only groups equal textures
                // together so fewer batch restarts are needed.
                case ParticleSortQuality.None:
                    // First group by texture
                    // Then group by blend state
                    sorted = this.emitters.Where(e => e.Count > 0).OrderBy(e => e.Texture.Texture.GetHashCode()).ThenBy(e => e.Blend.GetIdentifier());
                    break;

                case ParticleSortQuality.Emitter:
                case ParticleSortQuality.Particle:
                    // Then sort by Z descending.
                    sorted = this.emitters.Where(e => e.Count > 0).OrderByDescending(e => transformFunc(e, e.Position).Z);
                    break;
                
                default:
                    // Any other enum value throws.
                    throw new NotImplementedException("Unrecognized ParticleSortQuality '" + sortQuality.ToStringInvariant() + "'.");
            }

            if (sortQuality == ParticleSortQuality.None || sortQuality == ParticleSortQuality.Emitter)
            {
                this.Render2DByEmitter(sorted, transformFunc, depthState, effect);
            }
            else
            {
                this.Render2DByParticle(sorted, transformFunc, depthState, effect);
            }
        }

        private void Render2DByParticle(IOrderedEnumerable<Emitter> sortedEmitters, TransformDelegate transformFunc, DepthStencilState depthState, Effect effect)
        {
            this.sortedParticles.Clear();

            foreach (var em in sortedEmitters)
            {
                // Each emitter appends its own particles, with their transformed positions, to the
                // shared list.
                em.Sort2D(transformFunc, this.sortedParticles);
            }

            // The list is sorted by SortedParticle's own ordering and then walked in reverse.
            this.sortedParticles.Sort();

            Texture2D lastTexture = null;
            int? lastBlend = null;
            bool hasBegun = false;
            DepthStencilState dstate = depthState ?? this.defaultDepthState;

            Emitter lastEmitter = null;
            foreach (var particle in this.sortedParticles.Reversed())
            {
                // Batch state is checked only when the emitter changes; consecutive particles from
                // one emitter reuse it.
                if (particle.Emitter != lastEmitter)
                {
                    lastEmitter = particle.Emitter;
                    int bIdentifier = lastEmitter.Blend.GetIdentifier();

                    // A null lastBlend means no batch has begun yet; emitters sharing both texture
                    // and blend identifier draw in the same batch.
                    if (lastBlend == null || lastTexture != lastEmitter.Texture.Texture || lastBlend.Value != bIdentifier)
                    {
                        if (hasBegun)
                        {
                            this.batch.End();
                        }

                        lastTexture = lastEmitter.Texture.Texture;
                        lastBlend = bIdentifier;
                        hasBegun = true;

                        // Deferred mode draws in submission order, which keeps the sorted order on
                        // screen.
                        this.batch.Begin(SpriteSortMode.Deferred, lastEmitter.Blend, null, dstate, null, effect);
                    }
                }

                lastEmitter.RenderParticle2D(this.batch, particle.Particle, particle.Transformed);
            }

            // With nothing to draw Begin was never called, and SpriteBatch.End without Begin would
            // throw.
            if (hasBegun)
            {
                this.batch.End();
            }
        }

        private void Render2DByEmitter(IOrderedEnumerable<Emitter> sortedEmitters, TransformDelegate transformFunc, DepthStencilState depthState, Effect effect)
        {
            Texture2D lastTexture = null;
            int? lastBlend = null;
            bool hasBegun = false;
            DepthStencilState dstate = depthState ?? this.defaultDepthState;

            foreach (var emitter in sortedEmitters)
            {
                int bIdentifier = emitter.Blend.GetIdentifier();

                if (lastBlend == null || lastTexture != emitter.Texture.Texture || lastBlend.Value != bIdentifier)
                {
                    if (hasBegun)
                    {
                        this.batch.End();
                    }

                    lastTexture = emitter.Texture.Texture;
                    lastBlend = bIdentifier;
                    hasBegun = true;

                    this.batch.Begin(SpriteSortMode.Deferred, emitter.Blend, null, dstate, null, effect);
                }

                // Each emitter draws all of its particles inside the current batch.
                emitter.Render2D(transformFunc, this.batch);
            }

            if (hasBegun)
            {
                this.batch.End();
            }
        }

        #endregion Rendering

        #region Manipulation

        public void Add(Emitter emitter)
        {
            // Contains scans the whole list; an emitter already present is ignored, so Remove
            // never has duplicates to deal with.
            if (!this.emitters.Contains(emitter))
            {
                this.emitters.AddLast(emitter);
            }
        }

        public void Remove(Emitter emitter)
        {
            this.emitters.Remove(emitter);
        }

        public void RemoveByTag(object tag)
        {
            var node = this.emitters.First;

            while(node != null)
            {
                var next = node.Next;

                // Tags are compared by reference because both sides are typed as object.
                if (node.Value.Tag == tag)
                {
                    this.emitters.Remove(node);
                }

                node = next;
            }
        }

        public void ParticleEmitted(Particle particle)
        {
            // The new particle counts toward the cap at once, so the trim below can remove it too
            // if it is first and can overflow.
            this.particles.AddLast(particle);

            var node = this.particles.First;
            LinkedListNode<Particle> next;

            // With the default cap of 16000, adding the 16000th particle removes the oldest
            // overflowable one, leaving 15999.
            while(node != null && particles.Count >= maxParticles)
            {
                next = node.Next;

                if (node.Value.CanOverflow)
                {
                    node.Value.Dead = true;
                    this.particles.Remove(node);
                }

                node = next;
            }
        }

        public void Clear()
        {
            // lastTime is kept, so the next Update measures elapsed time from the previous call.
            this.emitters.Clear();
            this.particles.Clear();
        }

        #endregion Manipulation
    }
}
