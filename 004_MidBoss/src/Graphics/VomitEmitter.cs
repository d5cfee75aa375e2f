/*
 * Draws the vomit stream as a single particle rendered as a textured band between two
 * quarter-ellipse arcs, running in screen space from the source's mouth down to the target. Start
 * registers the emitter and emits that particle. UpdateParticle stores the time since emission in
 * the particle's Tag and sets Done once EmitDuration has passed. RenderParticle2D uses that time
 * to fade segments in from the mouth and scroll the texture; after Done it fades them out from the
 * mouth until the particle dies. Splashing and SplashRect tell VomitSplashEmitter when and where
 * the stream meets the ground.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework.Xna;
using MidBoss.Entities;
using MidBoss.Graphics.Sprites;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
    public class VomitEmitter : Emitter, IEmitter
    {
        /// <summary>
        /// Eight segments of two triangles with three vertices each give the 48 vertices and 16
        /// primitives drawn per frame.
        /// </summary>
        const int segments = 8;
        const int vertsPerTri = 3;
        const int trisPerSegment = 2;

        /// <summary>
        /// Spew length in seconds, divided by Engine.AttackAnimSpeed to get EmitDuration; for
        /// example a speed of 1.5 gives 0.5 s.
        /// </summary>
        public const double SpewDuration = 0.75;

        VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[segments * trisPerSegment * vertsPerTri];
        IEntity source;
        IEntity target;
        BasicEffect effect;
        TimeSpan startTime;
        bool isAttack = true;

        public VomitEmitter(IEntity source, IEntity target)
            : base(Engine.ParticleSystem, Renderer.EntityToWorld(source), Resources.GetTexture("texture_vomit"), BlendState.AlphaBlend)
        {
            EmitDuration = TimeSpan.FromSeconds(SpewDuration / Engine.AttackAnimSpeed);

            this.source = source;
            this.target = target;

            Alpha = 0.95f;
        }

        public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
        {
            Vector3D targetWorldPos = Renderer.EntityToWorld(target);
            Vector3 targetScreen = Engine.Renderer.WorldToScreen(targetWorldPos);

            Vector3 mouth = new Vector3((source.Sprite != null && source.Sprite.Mirrored) ? transformed.X - MouthOffset.X : transformed.X + MouthOffset.X, transformed.Y - MouthOffset.Y, transformed.Z);

            List<Vector2D> ellipse = new List<Vector2D>();
            List<Vector2D> ellipse2 = new List<Vector2D>();

            // Angles from π/2 to π give nine unit points from (0, 1) to (-1, 0), one for each
            // segment boundary.
            double from = Calc.HalfPI;
            double to = Calc.PI;

            List<Vector2D> points = new List<Vector2D>();

            double ang = from;

            for (int i = 0; i <= segments; i++)
            {
                points.Add(new Vector2D(Math.Cos(ang), Math.Sin(ang)));
                ang += (to - from) / segments;
            }

            // Arc height and width in pixels from mouth to target; a height under 16 is raised to
            // 16 by moving the target point down.
            float height = (targetScreen.Y - mouth.Y);
            float width = (mouth.X - targetScreen.X);

            if (height < 16)
            {
                targetScreen.Y += (16 - height);
                height = 16;
            }

            // The outer arc is 8 px wider and the inner one 16 px narrower and 2 px lower. Both
            // start at the mouth's x; the outer arc ends at targetScreen.X - 8 and the inner one
            // at targetScreen.X + 16, both on targetScreen.Y.
            for (int i = 0; i < points.Count; i++)
            {
                ellipse.Add(new Vector2D(points[i].X * (width + 8), points[i].Y * height));
                ellipse2.Add(new Vector2D(points[i].X * (width - 16), points[i].Y * (height - 2)));
            }

            int v = 0;

            // Every vertex uses the depth of a point offset 0.15 from the target on X and Z.
            float z = Engine.Renderer.WorldToScreen(targetWorldPos + new Vector3D(0.15, 0, 0.15)).Z;

            // h = 1/4 makes the texture's v advance by 2 over the eight segments, and rise scrolls
            // it by 5 per second; the wrap sampler set below makes it repeat.
            const float h = 1f / 4;

            float part = (float)((TimeSpan)particle.Tag).TotalSeconds;

            float speed = 5;
            float rise = part * speed;
            // fall is counted in segments, advancing 25 per second while spewing; after Done it
            // restarts from the time past EmitDuration.
            float fall = !Done ? part * (float)Math.Pow(speed, 2) : (float)((TimeSpan)particle.Tag - EmitDuration).TotalSeconds * (float)Math.Pow(speed, 2);

            // While spewing, Splashing turns on once fall passes 8, which is after 0.32 s. After
            // Done it stays on until fall reaches 8 again, another 0.32 s, and then the particle
            // is killed.
            Splashing = Calc.Clamp(Done ? segments - fall : -segments + fall, 0, 1) > 0;

            if (Done && !Splashing)
            {
                particle.Dead = true;
            }

            for (int i = 0; i < segments; i++)
            {
                float part1;
                float part2;

                // Segment i's alpha ramps in as fall goes from i to i+1 while spewing, and out as
                // fall goes from i+1 to i+2 after Done, so the stream grows and clears from the
                // mouth end. For example, fall = 2.5 while spewing gives segment 2 an alpha of 0.5
                // at its near end and 0 at its far end.
                if (Done)
                {
                    part1 = Calc.Clamp(i + 1 - fall, 0, 1);
                    part2 = Calc.Clamp(i + 2 - fall, 0, 1);
                }
                else
                {
                    part1 = Calc.Clamp(-i + fall, 0, 1);
                    part2 = Calc.Clamp(-(i + 1) + fall, 0, 1);
                }

                // fuck floating point accuracy
                if (i == segments - 1)
                {
                    // The far end of the last segment is always transparent, so the stream's tip
                    // fades out.
                    part2 = 0;
                }

                // Each segment is two triangles, (outer i, outer i+1, inner i) and (inner i, outer
                // i+1, inner i+1); u is 0 on the outer arc and 1 on the inner one, near-end
                // vertices take part1 and far-end vertices take part2.
                vertices[v] = new VertexPositionColorTexture(
                    new Vector3(mouth.X + (float)ellipse[i].X, targetScreen.Y - (float)ellipse[i].Y, z),
                    Color.White * Alpha * part1,
                    new Vector2(0, (i * h) - rise));

                vertices[v + 1] = new VertexPositionColorTexture(
                    new Vector3(mouth.X + (float)ellipse[i + 1].X, targetScreen.Y - (float)ellipse[i + 1].Y, z),
                    Color.White * Alpha * part2,
                    new Vector2(0, ((i + 1) * h) - rise));

                vertices[v + 2] = new VertexPositionColorTexture(
                    new Vector3(mouth.X + (float)ellipse2[i].X, targetScreen.Y - (float)ellipse2[i].Y, z),
                    Color.White * Alpha * part1,
                    new Vector2(1, (i * h) - rise));

                vertices[v + 3] = new VertexPositionColorTexture(
                    new Vector3(mouth.X + (float)ellipse2[i].X, targetScreen.Y - (float)ellipse2[i].Y, z),
                    Color.White * Alpha * part1,
                    new Vector2(1, (i * h) - rise));

                vertices[v + 4] = new VertexPositionColorTexture(
                    new Vector3(mouth.X + (float)ellipse[i + 1].X, targetScreen.Y - (float)ellipse[i + 1].Y, z),
                    Color.White * Alpha * part2,
                    new Vector2(0, ((i + 1) * h) - rise));

                vertices[v + 5] = new VertexPositionColorTexture(
                    new Vector3(mouth.X + (float)ellipse2[i + 1].X, targetScreen.Y - (float)ellipse2[i + 1].Y, z),
                    Color.White * Alpha * part2,
                    new Vector2(1, ((i + 1) * h) - rise));

                v += trisPerSegment * vertsPerTri;
            }

            // The rasterizer state, sampler 0 and texture slot 0 are saved here and restored after
            // drawing; culling is off because the triangle winding flips when width is negative.
            RasterizerState previousState = batch.GraphicsDevice.RasterizerState;
            SamplerState samplerState = batch.GraphicsDevice.SamplerStates[0];

            batch.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            batch.GraphicsDevice.DepthStencilState = Engine.Renderer.ParticleDepthState;
            batch.GraphicsDevice.BlendState = Blend;
            batch.GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicWrap;

            // The effect is created on the first draw and reused after that.
            if (effect == null)
            {
                effect = new BasicEffect(batch.GraphicsDevice);
                effect.World = Matrix.Identity;
                effect.View = Matrix.Identity;
                effect.TextureEnabled = true;
                effect.VertexColorEnabled = true;
            }

            // The projection is rebuilt on each draw from the current viewport, mapping pixel
            // coordinates with y pointing down onto z from 0 to 1.
            Matrix projection = Matrix.CreateOrthographicOffCenter(0f, (float)batch.GraphicsDevice.Viewport.Width, (float)batch.GraphicsDevice.Viewport.Height, 0f, 0f, 1f);
            effect.Projection = projection;

            var prevTexture = batch.GraphicsDevice.Textures[0];
            batch.GraphicsDevice.Textures[0] = (Texture2D)Texture.Texture;

            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();

                batch.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, 16, VertexPositionColorTexture.VertexDeclaration);
            }

            batch.GraphicsDevice.Textures[0] = prevTexture;

            batch.GraphicsDevice.RasterizerState = previousState;
            batch.GraphicsDevice.SamplerStates[0] = samplerState;
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            // Tag holds the time since the last EmitParticle, and RenderParticle2D reads it as
            // part.
            TimeSpan ttl = Timing.GameTime - startTime;
            particle.Tag = ttl;

            if (ttl >= EmitDuration)
            {
                Done = true;
            }
        }

        public override Particle EmitParticle()
        {
            Particle p = base.EmitParticle();
            p.LastPosition = p.Position;
            p.Tag = TimeSpan.Zero;

            // Resets the clock that UpdateParticle measures from.
            startTime = Timing.GameTime;

            return p;
        }

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
            EmitParticle();
        }

        /// <summary>
        /// The band where the stream meets the ground, used for splash particles: it spans from 8
        /// px left of the target to 16 px right of it, where the outer and inner arcs end, and from
        /// 5 px above targetScreen.Y, 8 px tall. It is measured from the emitter's Position, not
        /// from a particle.
        /// </summary>
        public Rectangle SplashRect
        {
            get
            {
                Vector3 worldScreen = Engine.Renderer.WorldToScreen(Position);
                Vector3 targetScreen = Engine.Renderer.WorldToScreen(Renderer.EntityToWorld(target));

                Vector3 mouth = new Vector3((source.Sprite != null && source.Sprite.Mirrored) ? worldScreen.X - MouthOffset.X : worldScreen.X + MouthOffset.X, worldScreen.Y - MouthOffset.Y, worldScreen.Z);

                float height = (targetScreen.Y - mouth.Y);
                float width = (mouth.X - targetScreen.X);

                if (height < 16)
                {
                    targetScreen.Y += (16 - height);
                    height = 16;
                }

                // x1 works out to -8 and x2 to 16, which gives X = target x - 8 and Width 24.
                int x1 = (width - (width + 8)).Round();
                int x2 = (width - (width - 2 * 8)).Round();

                return new Rectangle { X = (targetScreen.X + Math.Min(x1, x2)).Round(), Y = (targetScreen.Y - 5).Round(), Width = Math.Abs(x1 - x2), Height = 8 };
            }
        }

        /// <summary>
        /// Gets the mouth offset for a given source.
        /// </summary>
        /// <param name="source">The vomiting entity.</param>
        /// <param name="rotated">Whether the offset should take into account the entity's current rotation.</param>
        public static Point GetMouthOffset(IEntity source, bool rotated)
        {
            if (source == null)
                return Point.Zero;

            // Unrotated case: a humanoid sprite's mouth position with half a tile height taken
            // from Y; otherwise 80% of the portrait height (a 40 px portrait gives 32); otherwise
            // zero.
            if (!rotated)
            {
                IHumanoidSprite humanoid = source.Sprite as IHumanoidSprite;

                if (humanoid != null && humanoid.MouthPosition != null)
                {
                    return new Point(humanoid.MouthPosition.Value.X, humanoid.MouthPosition.Value.Y - Engine.TileHeight / 2);
                }
                else if (source.Sprite != null)
                {
                    return new Point(0, (source.Sprite.Portrait.Height * 0.8).Round());
                }

                return Point.Zero;
            }
            else
            {
                // Rotated case: the unrotated offset is turned by the negative of the source's
                // Rotation, rounded, and then 2 is added to Y.
                Point mouth = GetMouthOffset(source, false);

                Vector2 v = new Vector2(mouth.X, mouth.Y);
                v = Vector2Extensions.Rotate(v, -source.Rotation);

                return new Point(v.X.Round(), v.Y.Round() + 2);
            }
        }

        /// <summary>
        /// Set on each draw by RenderParticle2D; VomitSplashEmitter reads it to decide whether to
        /// emit droplets and when it is done.
        /// </summary>
        public bool Splashing { get; set; }

        public Point MouthOffset
        {
            get
            {
                return GetMouthOffset(source, true);
            }
        }

        private Point MouthOffsetUnrotated
        {
            get
            {
                return GetMouthOffset(source, false);
            }
        }

        public bool AlwaysVisible { get; set; }
        
        public bool IsAttackEmitter
        {
            get { return isAttack; }
            set { isAttack = value; }
        }

        Vector3D IEmitter.Position 
        { 
            get { return Position; } 
            set { Position = value; }
        }
    }
}
