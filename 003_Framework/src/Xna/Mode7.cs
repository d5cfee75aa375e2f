/*
 * Draws a pseudo-3D ground plane in Mode 7 style. SetCamera stores a camera position and yaw, and
 * Draw uses them in four passes: sky strips above a horizon row, shader-driven ground layers below
 * it, an optional fog band at the horizon, and sprite entities projected through
 * TransformPosition. Draw also recomputes aspectRatio, vpMode7 and vpTerrain, which the entity
 * pass and TransformPosition read afterwards, so projections are only meaningful after a Draw.
 * Camera positions are stored already multiplied by terrainScale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// Holds a SpriteBatch and a 1x1 fill texture; Dispose releases the fill texture.
    /// </summary>
    public class Mode7 : IDisposable
    {
        private GameMode mode;
        private Effect2D shader;

        protected SpriteBatch spriteBatch;

        private SourceTexture fogTexture;
        private float fogSpeed = 1f;
        /// <summary>
        /// Yaw in radians. Only the angle overloads of SetCamera change it, wrapped into [-π, π].
        /// It drives horizon scrolling, the shader rotation and entity projection.
        /// </summary>
        private double angle;
        private Color? skyColor = null;
        /// <summary>
        /// Fraction of the viewport height that lies above the horizon; 0.5 on a 240-row viewport
        /// puts the horizon at row 120.
        /// </summary>
        private float horizonSize = 0.5f;
        private float minFogSize = 0.05f;
        private float terrainScale = 1f;
        private float entityScale = 1f;
        private TextureFilter filter = TextureFilter.Point;
        private bool fogEnabled = true;
        private bool skyEnabled = true;
        private List<Mode7Texture> textures;
        private List<HorizonTexture> horizons;
        private Texture2D clearTex;

        protected HashSet<IMode7Entity> entities;

        /// <summary>
        /// Entities at or nearer than zNear are culled, and depths are divided by (zFar - zNear) to
        /// give the Z passed to entities, so zFar must stay above zNear.
        /// </summary>
        private float zNear = 0f;
        private float zFar = 10000;

        protected Viewport vpTerrain;
        protected Viewport vpMode7;

        /// <summary>
        /// Recomputed on every Draw; see the Draw steps for a worked value.
        /// </summary>
        private float aspectRatio;
        private int fov = 90;

        private Vector3D cameraPosition = new Vector3D(0, 50, 0);
        private Vector3D cameraLookAt;

        public Mode7(GameMode mode, SourceTexture texture, SourceTexture sky, SourceTexture fog, string effectName = null)
        {
            this.mode = mode;

            entities = new HashSet<IMode7Entity>();

            // Without an explicit effect name, loads "shaders/Mode7" and falls back to "Mode7"
            // only if that content load fails.
            if (effectName.IsNullOrEmpty())
            {
                try
                {
                    shader = mode.Content.LoadEffect2D("shaders/Mode7");
                }
                catch (ContentLoadException)
                {
                    shader = mode.Content.LoadEffect2D("Mode7");
                }
            }
            else
            {
                shader = mode.Content.LoadEffect2D(effectName);
            }

            spriteBatch = new SpriteBatch(mode.GraphicsDevice);

            fogTexture = fog;

            horizons = new List<HorizonTexture>();
            // The constructor's sky and ground texture become layers with ZOrder 0. Layers added
            // later are sorted with them by ZOrder in Draw.
            horizons.Add(new HorizonTexture(sky, 0f, 0, 0f));
            
            textures = new List<Mode7Texture>();
            textures.Add(new Mode7Texture(texture, 0f));

            CreateClearTexture();
        }

        /// <summary>
        /// Sets the look-at point directly and leaves angle untouched, so the horizon, shader and
        /// entity projection keep the previous yaw.
        /// </summary>
        public void SetCamera(Vector3D cameraPos, Vector3D lookAt)
        {
            cameraLookAt = lookAt * terrainScale;
            cameraPosition = cameraPos * terrainScale;
        }

        /// <summary>
        /// Turns the direction vector into an angle with GetRotation(RotationOrigin.Left) and
        /// defers to the angle overload.
        /// </summary>
        public void SetCamera(Vector3D cameraPos, Vector2 lookAt)
        {
            SetCamera(cameraPos, (double)lookAt.GetRotation(RotationOrigin.Left));
        }

        public void SetCamera(Vector3D cameraPos, double angle)
        {
            this.angle = Calc.Wrap(angle, -Math.PI, Math.PI);
            cameraPosition = cameraPos * terrainScale;
            // Rotating (0,1) by the unwrapped argument gives the same direction as the wrapped
            // angle. The look-at point lies one unit ahead in X/Z at the camera's height.
            var v = Vector2Extensions.Rotate(new Vector2(0, 1), (float)angle);
            cameraLookAt = new Vector3D(cameraPosition.X + v.X, cameraPosition.Y, cameraPosition.Z + v.Y);
        }

        public void Draw(Rectangle? rect = null)
        {
            var vp = mode.Viewport;

            // Example: an 800x600 viewport gives 1.333; with fov 45 this becomes 0.667, and fov 90
            // leaves it unchanged.
            aspectRatio = vp.Width / (float)vp.Height;
            aspectRatio *= fov / 90f;

            if (rect != null)
            {
                // Only the size of rect is used, because its location is replaced by the
                // viewport's origin. Intersecting keeps it inside the viewport: vp (0,0,800,600)
                // with rect (100,100,320,240) gives (0,0,320,240).
                var bounds = vp.Bounds;
                var viewportBounds = rect.Value;
                viewportBounds.Location = bounds.Location;
                vpMode7 = new Viewport(Rectangle.Intersect(bounds, viewportBounds));
            }
            else
            {
                vpMode7 = vp;
            }

            int horizonOffset = (int)(horizonSize * vpMode7.Height);

            // Clamped to [0, Height-1] so the terrain viewport keeps at least one row. A height of
            // 240 with horizonSize 0.5 gives 120, so vpTerrain starts 120 rows lower and is 120
            // high.
            if (horizonOffset < 0) horizonOffset = 0;
            else if (horizonOffset >= vpMode7.Height) horizonOffset = vpMode7.Height - 1;

            vpTerrain = vpMode7;
            vpTerrain.Y += horizonOffset;
            vpTerrain.Height -= horizonOffset;

            mode.GraphicsDevice.SetViewport(vpMode7);

            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointWrap, null, null);

            // Tints the white 1x1 texture to fill the rows above the horizon with skyColor.
            if (skyColor != null)
                spriteBatch.Draw(clearTex, new Rectangle(0, 0, vpMode7.Width, horizonOffset), skyColor.Value);

            if (skyEnabled)
            foreach (var horizon in horizons.OrderBy(h => h.ZOrder))
            {
                var horizonTex = horizon.Texture;

                if (horizonTex != null)
                {
                    // Copies needed to span at least 3200 pixels; a 512-wide texture gives
                    // ceil(6.25)=7 copies and width 3584.
                    int screens = (int)Math.Ceiling((3200 / (float)horizonTex.Width));

                    int width = horizonTex.Width * screens;

                    // Maps angle from [-π, π] onto [0, width], so yaw 0 scrolls by half the width
                    // (1792 in the example above).
                    int offset = Calc.Round((angle + Math.PI) / (Math.PI * 2) * width);

                    // Divides out terrainScale to get the unscaled camera height, then scales it
                    // by the layer's parallax speed.
                    int y = Calc.Round((cameraPosition.Y / terrainScale) * horizon.ParallaxSpeed);

                    // The source rectangle is twice the strip width, and PointWrap repeats the
                    // texture horizontally so the strip continues past the scroll point. Its
                    // bottom edge sits at the horizon minus y plus VerticalOffset.
                    spriteBatch.Draw(horizonTex, new Vector2(vpMode7.Width - width - offset, horizonOffset - horizonTex.Height - y + horizon.VerticalOffset),
                        new Rectangle(0, 0, width * 2, horizonTex.Height), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }
            }

            spriteBatch.End();

            mode.GraphicsDevice.SetViewport(vpTerrain);

            SetParameters(vp);
            
            // Built on every Draw so that the current filter setting applies, with wrap addressing
            // on both axes.
            var sampler = new SamplerState();
            sampler.AddressU = TextureAddressMode.Wrap;
            sampler.AddressV = TextureAddressMode.Wrap;
            sampler.Filter = filter;

            // Layers are drawn in ascending ZOrder. Each layer's _BeginRender and _EndRender hooks
            // run around its own draw.
            foreach (var mTex in textures.OrderBy(tex => tex.ZOrder))
            {
                mTex._BeginRender(mode.GraphicsDevice, this);

                SourceTexture texture = mTex.Texture;

                // Set before Begin. Immediate mode applies the effect at the Draw call, so each
                // layer is rendered with its own values.
                shader.Parameters["TextureSize"].SetValue(new Vector2(texture.Width, texture.Height));
                shader.Parameters["Repeats"].SetValue(mTex.Repeats ? 1f : 0f);
                shader.Parameters["Offset"].SetValue(mTex.Offset);

                spriteBatch.Begin(SpriteSortMode.Immediate, null, sampler, null, null, shader);
                // A single quad covers the whole terrain viewport; the effect decides which texels
                // land on each pixel.
                spriteBatch.Draw(texture, new Rectangle(0, 0, vpTerrain.Width, vpTerrain.Height), Color.White);
                spriteBatch.End();

                mTex._EndRender(mode.GraphicsDevice, this);
            }

            mode.GraphicsDevice.SetViewport(vpMode7);

            if (fogEnabled && fogTexture != null)
            {
                // The fog band starts at the horizon, and its height follows camera height,
                // clamped to [min, max]. With height 240, horizonOffset 120, minFogSize 0.05 and
                // camera Y 50 (all scales 1), min=12, max=120 and the band is 50 rows.
                int min = (int)(vpMode7.Height * minFogSize);
                int max = Math.Max(min, vpMode7.Height - horizonOffset);

                int fogOffset = Calc.Clamp(Calc.Floor(cameraPosition.Y * fogSpeed * terrainScale), min, max);

                spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointWrap, null, null);
                spriteBatch.Draw(fogTexture, new Rectangle(0, horizonOffset, vpMode7.Width, fogOffset), Color.White);
                spriteBatch.End();
            }

            // Skipped when there are no entities, so no empty batch is begun.
            if (entities.Count > 0)
            {
                BeginDrawEntities();
                DrawEntities();
                EndDrawEntities();
            }

            mode.GraphicsDevice.SetViewport(vp);
        }

        protected virtual void BeginDrawEntities()
        {
            // BackToFront sorts by the layer depth each entity passes, and DepthRead tests depth
            // without writing it.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.DepthRead, null);
        }

        protected virtual void DrawEntities()
        {
            foreach (IMode7Entity entity in entities)
            {
                var tf = TransformPosition(entity.Position * terrainScale, vpTerrain);

                // TransformPosition returns exactly zNear/(zFar-zNear) for points at or behind the
                // near plane, so the strict comparison drops them.
                if (tf.Z > zNear / (zFar - zNear))
                {
                    entity.RenderMode7(spriteBatch, cameraPosition, cameraLookAt, tf);
                }
            }
        }

        protected virtual void EndDrawEntities()
        {
            spriteBatch.End();
        }

        /// <summary>
        /// Rotates the camera-relative offset into view space: depth runs along the view direction
        /// and dispx runs sideways. It returns screen X, screen Y, normalized depth and a size
        /// factor. Example: angle 0, camera (0,50,0), point (0,0,100), scales 1, a 320-wide
        /// viewport and aspect 1.333. Then depth=100 and dispx=0, so X is the centre (160),
        /// Y=0.5*Height+vp.Y, Z=100/(zFar-zNear) and W=240/100=2.4.
        /// </summary>
        public virtual Vector4 TransformPosition(Vector3D position, Viewport vp)
        {
            double dx = ((position.X - cameraPosition.X) * terrainScale);
            double dz = ((position.Z - cameraPosition.Z) * terrainScale);

            double depth = -dx * Math.Sin(angle) + dz * Math.Cos(angle);
            double dispx = -dx * Math.Cos(angle) - dz * Math.Sin(angle);

            if (depth <= zNear)
                return new Vector4(0, 0, zNear / (zFar - zNear), 0);

            double screenx = 1d / depth * dispx / aspectRatio;
            double screeny = (cameraPosition.Y - position.Y) * terrainScale / depth;

            double screenz = (vp.Width / aspectRatio) / depth * terrainScale * entityScale;

            return new Vector4((((float)screenx + .5f) * vp.Width),
                               (float)screeny * vp.Height + vp.Y,
                               (float)depth / (zFar - zNear),
                               (float)screenz);
        }

        /// <summary>
        /// The shader receives the camera position with terrainScale divided back out, plus the
        /// precomputed cosine and sine of the yaw. Overrides receive the full viewport.
        /// </summary>
        protected virtual void SetParameters(Viewport vp)
        {
            shader.Parameters["AspectRatio"].SetValue(aspectRatio);
            shader.Parameters["Camera"].SetValue((Vector3)(cameraPosition / terrainScale));
            shader.Parameters["CosAngle"].SetValue((float)Math.Cos(angle));
            shader.Parameters["SinAngle"].SetValue((float)Math.Sin(angle));
        }

        [Obsolete("Use void AddTexture(Mode7Texture) instead")]
        public Mode7Texture AddTexture(SourceTexture texture, float zOrder, bool repeats = false)
        {
            var t = new Mode7Texture(texture, zOrder, repeats);
            AddTexture(t);
            return t;
        }

        public void AddTexture(Mode7Texture texture)
        {
            textures.Add(texture);
        }

        public void AddHorizon(HorizonTexture texture)
        {
            horizons.Add(texture);
        }

        /// <summary>
        /// Any previous fill texture is disposed first, and errors from that are ignored.
        /// </summary>
        private void CreateClearTexture()
        {
            try
            {
                if (clearTex != null && !clearTex.IsDisposed)
                    clearTex.Dispose();
            }
            catch { }
            
            clearTex = new Texture2D(mode.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            clearTex.SetData(new Color[] { Color.White });
        }

        public void Dispose()
        {
            try
            {
                if (clearTex != null && !clearTex.IsDisposed)
                    clearTex.Dispose();
            }
            catch { }
        }

        public void AddEntity(IMode7Entity entity)
        {
            // A HashSet, so adding the same entity twice keeps one entry.
            entities.Add(entity);
        }

        public void RemoveEntity(IMode7Entity entity)
        {
            entities.Remove(entity);
        }

        public bool FogEnabled
        {
            get { return fogEnabled; }
            set { fogEnabled = value; }
        }

        public bool SkyEnabled
        {
            get { return skyEnabled; }
            set { skyEnabled = value; }
        }

        /// <summary>
        /// Applied when SetCamera runs, so changing it afterwards leaves the stored camera in the
        /// old scale until the next SetCamera.
        /// </summary>
        public float TerrainScale
        {
            get { return terrainScale; }
            set { terrainScale = value; }
        }

        public float EntityScale
        {
            get { return entityScale; }
            set { entityScale = value; }
        }

        public float HorizonSize
        {
            get { return horizonSize; }
            set { horizonSize = value; }
        }

        public float MinFogSize
        {
            get { return minFogSize; }
            set { minFogSize = value; }
        }

        /// <summary>
        /// The live list; changes take effect on the next Draw.
        /// </summary>
        public List<Mode7Texture> Textures
        {
            get { return textures; }
        }

        public List<HorizonTexture> Horizons
        {
            get { return horizons; }
        }

        public Color? SkyColor
        {
            get { return skyColor; }
            set { skyColor = value; }
        }

        public TextureFilter Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        /// <summary>
        /// Exposes the live set, so adding or removing entities while enumerating it throws.
        /// </summary>
        public IEnumerable<IMode7Entity> Entities
        {
            get { return entities.AsEnumerable(); }
        }

        public float ZNear
        {
            get { return zNear; }
            set { zNear = value; }
        }

        public float ZFar
        {
            get { return zFar; }
            set { zFar = value; }
        }

        /// <summary>
        /// Already multiplied by terrainScale.
        /// </summary>
        public Vector3D CameraPosition
        {
            get { return cameraPosition; }
        }

        /// <summary>
        /// Whole degrees; applied to the aspect ratio as fov/90.
        /// </summary>
        public int FieldOfView
        {
            get { return fov; }
            set { fov = value; }
        }

        /// <summary>
        /// Updated by Draw; holds the default value until the first Draw.
        /// </summary>
        public Viewport Viewport
        {
            get { return vpMode7; }
        }

        public Viewport TerrainViewport
        {
            get { return vpTerrain; }
        }

        /// <summary>
        /// Multiplies camera height when sizing the fog band.
        /// </summary>
        public float FogSpeed
        {
            get { return fogSpeed; }
            set { fogSpeed = value; }
        }
    }
}
