/*
 * Renders an isometric tile level each frame: it recomputes the lit, targetable and area tiles
 * from the camera and the selected ability, writes them into a one-texel-per-tile texture, draws a
 * shadow pass into off-screen targets, then draws the scene and multiplies the shadows over it.
 * Static floors and walls come from per-chunk vertex buffers built from VerticesFromTile, while
 * entities, overlays and the path are drawn tile by tile with sprite batches in diamond order.
 * Depth is one float per sprite or vertex from GetZ, whose scale fields are set at the start of
 * Draw. The class also converts between world, screen and particle space and exposes the targeting
 * state to callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Audio;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Environments;
using MidBoss.GameModes;
using MidBoss.Graphics.Sprites;
using MidBoss.PC;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics {
	/// <summary>
	/// Draws the level, its entities, shadows and overlays.
	/// </summary>
	public class Renderer {
		/// <summary>
		/// Divisor for the shadow target size when smooth shadows are on; Draw uses 1 otherwise.
		/// For example, a 1280x720 view gives a 320x180 shadow base target.
		/// </summary>
		private const int smoothShadowScale = 4;
		/// <summary>
		/// Tile types that DoesTileObscure treats as blocking the view of a wall.
		/// </summary>
		private static readonly List<TileType> obscures = new List<TileType> { TileType.Wall, TileType.Concrete, TileType.Metal, TileType.Impassable };

		private GameMode parent;
		private Level level; //store level locally for easier access
		private int tileWidth; //X axis distance between one tile and another
		private int tileHeight; //Y axis distance between one tile and another
		private SpriteBatch spriteBatch;
		private Camera camera;
		private bool showAllEntities;
		/// <summary>
		/// Maps a tile's normalized distance from the view centre (0 to 1) to how strongly it is
		/// darkened, both in the lit/obscure texture and in GetTileColor.
		/// </summary>
		private EasingFormula shadowEase;
		private bool smoothShadows;
		/// <summary>
		/// Full-scene shadow raster at 1/Scale resolution; it is multiplied over the scene directly
		/// when smooth shadows are off.
		/// </summary>
		private RenderTarget2D shadowBaseTarget;
		/// <summary>
		/// Intermediate target of the Gaussian blur; it and shadowBlurTarget are 1/8 of the view
		/// size.
		/// </summary>
		private RenderTarget2D shadowHBlurTarget;
		private RenderTarget2D shadowBlurTarget;
		private ShadowShader shadowEffect;
		private ShadowShader chunkShadowEffect;
		private GaussianBlur blur;

		private IMiniMap miniMap;
		private TargetFlame targetFlame;

		private bool useLevelColor = true;

		/// <summary>
		/// Chunks holding at least one lit tile, rebuilt by SetLitTiles every frame.
		/// </summary>
		private HashSet<Chunk> litChunks;
		/// <summary>
		/// Tiles visible from the view origin this frame; the same set object is reused and also
		/// published as level.LitTiles.
		/// </summary>
		private HashSet<Point> litTiles;
		/// <summary>
		/// Walkable, lit tiles within the ability's range and line of sight, rebuilt each frame
		/// while an ability is selected.
		/// </summary>
		private HashSet<Point> targetTiles;
		/// <summary>
		/// Tiles within the ability's area around targetPos; empty unless targetPos is one of
		/// targetTiles.
		/// </summary>
		private HashSet<Point> areaTiles;
		private LinkedList<Point> path;
		/// <summary>
		/// Tile under the keyboard target, or else under the mouse; null when neither applies.
		/// </summary>
		private Point? targetPos;
		private bool renderPath;

		private MidSprite midSprite;

		private Ability ability;

		private DepthStencilState sceneDepthState;
		private DepthStencilState particleDepthState;
		/// <summary>
		/// Starts at (-1, -1) so the first frame normally counts as a mouse move.
		/// </summary>
		private Point lastMousePos = new Point(-1, -1);

		private BasicShader basicEffect;
		private StaticsShader staticsEffect;

		/// <summary>
		/// Depth step for one depth slot inside a pixel; tileZ is pixelZ / 11, so slots 0 to 10
		/// stay within one pixel step.
		/// </summary>
		private float tileZ;
		/// <summary>
		/// Depth step between adjacent screen pixels, sized so a whole layer's pixel range fits in
		/// layerZ.
		/// </summary>
		private float pixelZ;
		private int pixelWidth;
		private int pixelHeight;
		/// <summary>
		/// Pixel count of the drawn area for the current frame, used to size pixelZ.
		/// </summary>
		private float maxZ;
		/// <summary>
		/// Depth span of one layer; 0.5 with the two layers Draw sets up.
		/// </summary>
		private float layerZ;

		private SpriteRot spriteRot;

		private DamageParticles damageParticles;

		/// <summary>
		/// 16x16 all-white texture tinted to draw the screen fade and single texels of the
		/// lit/obscure texture.
		/// </summary>
		private Texture2D solidColor;

		//Red is lit or targeted
		//Green is obscured
		private RenderTarget2D litObscureTarget;

		/// <summary>
		/// Builds the camera, shaders, depth states and render targets that Draw reuses every
		/// frame; the level and tile sizes are fixed for the renderer's lifetime.
		/// </summary>
		public Renderer(GameMode parent, Level level, int tileWidth, int tileHeight, IMiniMap miniMap) {
			this.parent = parent;
			this.level = level;
			this.tileWidth = tileWidth; //horizontal distance between one tile and another
			this.tileHeight = tileHeight; //vertical distance between one tile and another
			this.miniMap = miniMap;

			camera = new Camera(parent, tileWidth, tileHeight);
			// The camera is also published on Engine so other code reads the same instance.
			Engine.Camera = camera;

			spriteBatch = new SpriteBatch(GraphicsDevice);

			shadowEffect = new ShadowShader(Content);
			chunkShadowEffect = new ShadowShader(Content);
			// Draw overwrites this scale every frame from smoothShadows before any shadow target
			// is sized.
			shadowEffect.Scale = chunkShadowEffect.Scale = 4;
			// The chunk shadow shader uses its Buffered technique because chunks are drawn from
			// vertex buffers rather than sprite batches.
			chunkShadowEffect.CurrentTechnique = chunkShadowEffect.Buffered;
			shadowEase = new QuadraticEase(EaseMode.Out);

			blur = new GaussianBlur(parent.Manager);
			// Kernel is computed once; the sample offsets depend on the target size and are
			// recomputed in Draw before each blur.
			blur.ComputeKernel(3, 2f);

			targetFlame = new TargetFlame(Content, tileWidth, tileHeight, 3f);
			targetTiles = new HashSet<Point>();
			areaTiles = new HashSet<Point>();

			basicEffect = new BasicShader(Content);
			staticsEffect = new StaticsShader(Content);
			staticsEffect.CurrentTechnique = staticsEffect.Default;

			// Scene state writes depth and keeps a fragment when its depth is greater than or
			// equal to the stored one; Draw clears depth to 0 before each raster so the first
			// fragment at a pixel passes.
			sceneDepthState = new DepthStencilState();
			sceneDepthState.CopyFrom(DepthStencilState.Default);
			sceneDepthState.DepthBufferWriteEnable = true;
			sceneDepthState.DepthBufferEnable = true;
			sceneDepthState.DepthBufferFunction = CompareFunction.GreaterEqual;

			// Particles are tested against the scene's depth but write none, so scenery hides them
			// without particles hiding each other.
			particleDepthState = new DepthStencilState();
			particleDepthState.CopyFrom(DepthStencilState.Default);
			particleDepthState.DepthBufferWriteEnable = false;
			particleDepthState.DepthBufferEnable = true;
			particleDepthState.DepthBufferFunction = CompareFunction.GreaterEqual;

			// Deferred sorting with the scene depth state lets depth, not submission order, decide
			// overlap for rotated sprites.
			spriteRot = new SpriteRot(parent);
			spriteRot.SpriteSortMode = SpriteSortMode.Deferred;
			spriteRot.DepthStencilState = sceneDepthState;

			midSprite = (MidSprite)Resources.GetSprite("mid_small");

			if (Engine.HighContrastFont) {
				var dmgFont = Resources.GetFont("Damage Font Medium");
				dmgFont.GetFont(false, false);

				var dmgFontLarge = Resources.GetFont("Damage Font Large");
				dmgFontLarge.GetFont(false, false);
			}
			else {
				var dmgFont = Resources.GetFont("Damage Font Medium");
				dmgFont.GetFont(false, false);

				var dmgFontLarge = Resources.GetFont("Damage Font Large");
				dmgFontLarge.GetFont(false, false);
			}

			// Gives the shared damage particle system a back reference to this renderer.
			damageParticles = Engine.DamageParticles;
			damageParticles.Renderer = this;

			solidColor = new Texture2D(GraphicsDevice, 16, 16);
			solidColor.SetData(Enumerable.Repeat(Color.White, 16 * 16).ToArray());

			litChunks = new HashSet<Chunk>();
			// One texel per level tile plus a one-tile border on each side; tile (x, y) is written
			// at texel (x + 1, y + 1). PreserveContents keeps the texels while other targets are
			// bound.
			litObscureTarget = new RenderTarget2D(GraphicsDevice, level.TileWidth + 2, level.TileHeight + 2, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

			FadeColor = Color.Black;
		}

		/// <summary>
		/// Reports whether any obscuring tile lies up to three steps diagonally toward lower x and
		/// y. Each step i checks (x-i, y-i) and its east and south neighbours; for (10, 10) step 1
		/// checks (9,9), (10,9) and (9,10). With litTiles given, an obscuring tile only counts if
		/// it is lit.
		/// </summary>
		private bool DoesTileObscure(int x, int y, HashSet<Point> litTiles = null) {
			for (int i = 1; i < 4; i++) {
				int otherX = x - i;
				int otherY = y - i;

				if (obscures.Contains(level[otherX, otherY].Type) && (litTiles == null || litTiles.Contains(new Point(otherX, otherY))) ||
					obscures.Contains(level[otherX + 1, otherY].Type) && (litTiles == null || litTiles.Contains(new Point(otherX + 1, otherY))) ||
					obscures.Contains(level[otherX, otherY + 1].Type) && (litTiles == null || litTiles.Contains(new Point(otherX, otherY + 1))))
					return true; //This wall is obscured.
			}

			return false;
		}

		/// <summary>
		/// Releases the render targets and textures.
		/// </summary>
		public void Unload() {
			// Shadow targets first, then the owned textures; each field is nulled so a second call
			// does nothing.
			UnloadShadowTargets();

			if (solidColor != null) {
				// Disposal errors are ignored and the field is cleared regardless.
				try {
					solidColor.Dispose();
				}
				catch { }

				solidColor = null;
			}

			if (litObscureTarget != null) {
				try {
					litObscureTarget.Dispose();
				}
				catch { }

				litObscureTarget = null;
			}
		}

		/// <summary>
		/// Nulling the targets makes the next Draw recreate them through its null check.
		/// </summary>
		private void UnloadShadowTargets() {
			if (shadowBaseTarget != null) {
				shadowBaseTarget.Dispose();
				shadowBaseTarget = null;
			}

			if (shadowBlurTarget != null) {
				shadowBlurTarget.Dispose();
				shadowBlurTarget = null;
			}

			if (shadowHBlurTarget != null) {
				shadowHBlurTarget.Dispose();
				shadowHBlurTarget = null;
			}
		}

		/// <summary>
		/// Recreates all three shadow targets for a view size, disposing old ones first. The base
		/// target gets a 24-bit depth buffer for depth-tested shadow drawing. For 1280x720 with
		/// Scale 4: base 320x180, both blur targets 160x90.
		/// </summary>
		private void CreateShadowTargets(int width, int height) {
			if (shadowBaseTarget != null)
				shadowBaseTarget.Dispose();

			shadowBaseTarget = new RenderTarget2D(GraphicsDevice, width / shadowEffect.Scale, height / shadowEffect.Scale, false, SurfaceFormat.Color, DepthFormat.Depth24, 0, RenderTargetUsage.PreserveContents);

			if (shadowBlurTarget != null)
				shadowBlurTarget.Dispose();

			shadowBlurTarget = new RenderTarget2D(GraphicsDevice, width / 8, height / 8);

			if (shadowHBlurTarget != null)
				shadowHBlurTarget.Dispose();

			shadowHBlurTarget = new RenderTarget2D(GraphicsDevice, width / 8, height / 8);
		}

		/// <summary>
		/// Runs one frame: refresh visibility and targeting, update particles and the minimap, draw
		/// shadows off-screen, then draw the scene, shadows, particles, health bars, damage numbers
		/// and fade onto the current target. The steps must stay in this order because later ones
		/// read sets the earlier ones rebuild.
		/// </summary>
		public void Draw(TimeSpan totalGameTime, Point mousePos, RenderTarget2D target) {
			#region Compute iteration size and pixel defaults
			// Compared with the previous frame's position; a moved mouse may override a keyboard
			// target below.
			bool mouseMoved = mousePos != lastMousePos;
			lastMousePos = mousePos;
			camera.Update();

			// A null target means drawing to the back buffer, so the parent's viewport size is
			// used.
			int viewWidth = target?.Width ?? parent.Viewport.Width;
			int viewHeight = target?.Height ?? parent.Viewport.Height;

			shadowEffect.Scale = chunkShadowEffect.Scale = smoothShadows ? smoothShadowScale : 1;

			// Recreates the targets when missing or when view size or scale changed; toggling
			// smooth shadows changes the scale and so triggers this.
			if (shadowBaseTarget == null || shadowBaseTarget.Width != viewWidth / shadowEffect.Scale || shadowBaseTarget.Height != viewHeight / shadowEffect.Scale)
				CreateShadowTargets(viewWidth, viewHeight);

			//Compute the number of tiles to draw.
			int tilesWide = Calc.Ceiling(viewWidth * 1.25 / tileWidth);
			// The view is over-covered so no tile edges show; rows are doubled because each
			// diamond row only advances half a tile. With 64x32 tiles and a 1280x720 view:
			// tilesWide = ceil(1600 / 64) = 25, tilesHigh = ceil(1915.2 / 32) = 60.
			int tilesHigh = Calc.Ceiling((viewHeight * 1.33) * 2 / tileHeight);

			//Find the highest drawXY, as that can be attained
			//Or would be the absolute highest if every tile was
			//Drawn diagonally.
			int pixelLayers = 2;
			int tilePixels = 10;
			pixelWidth = tilesWide * tileWidth;
			pixelHeight = tilesHigh * tileHeight;
			int pixels = pixelWidth * pixelHeight;

			// With the example above, pixels = 1600 * 1920 = 3,072,000, layerZ = 0.5, pixelZ ≈
			// 1.63e-7 and tileZ ≈ 1.48e-8, so layer outweighs position and position outweighs
			// depth slot in GetZ.
			maxZ = pixels;
			layerZ = 1f / pixelLayers;
			pixelZ = layerZ / maxZ;
			tileZ = pixelZ / (tilePixels + 1);
			
			Color darkColor = Engine.Colors.DarkTile;
			#endregion
			#region Check for updates
			// Lit tiles come first: target tiles are filtered by them, and the lit/obscure texture
			// and the emitters read both.
			SetLitTiles();

			if (ability != null)
				SetTargetTiles(camera.LogicPosition.X, camera.LogicPosition.Y);
			else
				targetTiles.Clear();

			UpdateTileInfoTexture();

			// Emitters tagged with an entity follow it; mobile ones only emit while their tile is
			// lit, others once their tile is explored. Emitters whose entity left this level are
			// paused when they have no emit duration, otherwise removed.
			foreach (Emitter emitter in Engine.ParticleSystem.Emitters.SafeEnumerate()) {
				var ent = emitter.Tag as IEntity;
				if (ent != null) {
					if (ent.World == level) {
						emitter.Position = EntityToWorld(ent);
						if (ent is IMobile)
							emitter.Active = litTiles.Contains(ent.Position);
						else
							emitter.Active = ent.World[ent.X, ent.Y].Explored;
					}
					else {
						if (emitter.EmitDuration == TimeSpan.Zero)
							emitter.Active = false;
						else
							Engine.ParticleSystem.Remove(emitter);
					}
				}
			}

			Engine.ParticleSystem.Update(totalGameTime);

			if (KeyboardTarget != null) {
				if (!targetTiles.Contains(CurrentTarget.Position))
					KeyboardTarget = null;

				if (mouseMoved && camera.MouseHasTarget && targetTiles.Contains(camera.MouseTarget))
					KeyboardTarget = null;

				if (KeyboardTarget != null)
					targetPos = KeyboardTarget.Position;
			}

			// Without a keyboard target, the mouse tile becomes the target position, or none when
			// the mouse has no tile.
			if (KeyboardTarget == null) {
				if (camera.MouseHasTarget)
					targetPos = camera.MouseTarget;
				else
					targetPos = null;
			}

			// Must run after targetPos is settled, since the area is centred on it.
			if (ability != null)
				SetAreaTiles();
			else
				areaTiles.Clear();

			miniMap.DrawTiles(spriteBatch, litTiles);
			miniMap.ViewPos = camera.ViewVector;

			#endregion

			#region Draw Shadows
			//Render the scene depthwise, for shadows, to multiple render targets (deferred lighting).
			var currentRenderTargets = GraphicsDevice.ChangeState();

			try {
				// Shadow pass: chunks, then floors, then walls and entities are rasterized into
				// shadowBaseTarget; whatever ChangeState returned is disposed in the finally block
				// even if drawing throws.
				GraphicsDevice.SetRenderTarget(shadowBaseTarget);
				// Depth is cleared to 0 to suit the GreaterEqual comparison of sceneDepthState.
				GraphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Target, Color.Black, 0f, 0); //Must clear the depth buffer to perform a new raster.

				DrawChunks(sceneDepthState, chunkShadowEffect, true);

				spriteBatch.Begin(SpriteSortMode.Deferred, null, null, sceneDepthState, null, shadowEffect);
				// Floors go in their own batch so every floor is submitted before walls and
				// entities.
				DrawTiles(totalGameTime, spriteBatch, tilesWide, tilesHigh, darkColor, true, true, true, true); //Draw the floor shadows
				spriteBatch.End();

				spriteBatch.Begin(SpriteSortMode.Deferred, null, null, sceneDepthState, null, shadowEffect);
				DrawTiles(totalGameTime, spriteBatch, tilesWide, tilesHigh, darkColor, false, true, true, true); //Draw the remaining shadows
				spriteBatch.End();
				
				// The blur reads the base target and writes through the horizontal target into
				// shadowBlurTarget, whose size sets the sample offsets.
				if (smoothShadows) {
					blur.ComputeOffsets(shadowBlurTarget.Width, shadowBlurTarget.Height);
					blur.PerformGaussianBlur(shadowBaseTarget, shadowHBlurTarget, shadowBlurTarget, spriteBatch);
				}
			}
			finally {
				if (currentRenderTargets != null)
					currentRenderTargets.Dispose();
			}

			#endregion

			#region Draw scene
			// Scene pass on the caller's target or back buffer, again cleared to depth 0.
			GraphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Target, Color.Black, 0f, 0); //Must clear the depth buffer to perform a new raster.

			//Render the scene depthwise
			
			DrawChunks(sceneDepthState, staticsEffect, false);

			basicEffect.CurrentTechnique = basicEffect.Default;
			spriteBatch.Begin(SpriteSortMode.Deferred, null, null, sceneDepthState, null, basicEffect);
			DrawTiles(totalGameTime, spriteBatch, tilesWide, tilesHigh, darkColor, true, false, true, true); //Draw floors
			spriteBatch.End();

			//These two have to be seperated in different passes
			basicEffect.CurrentTechnique = basicEffect.Default;
			spriteBatch.Begin(SpriteSortMode.Deferred, null, null, sceneDepthState, null, basicEffect);
			// walls = true and entities = false: draws only non-palettized entities and wall
			// sprites.
			DrawTiles(totalGameTime, spriteBatch, tilesWide, tilesHigh, darkColor, false, false, true, false); //Draw the unpalettized entities
			spriteBatch.End();

			// Palettized entities need the palette texture in sampler slot 1 and their own
			// technique, hence a separate batch.
			basicEffect.CurrentTechnique = basicEffect.Palettized;
			GraphicsDevice.Textures[1] = basicEffect.Palette.Texture;
			spriteBatch.Begin(SpriteSortMode.Deferred, null, null, sceneDepthState, null, basicEffect);
			DrawTiles(totalGameTime, spriteBatch, tilesWide, tilesHigh, darkColor, false, false, false, true); //Draw the palettized entities
			spriteBatch.End();

			//Draw a shadow layer on top (multiply renderswith shadows)
			if (smoothShadows) {
				// Multiply blending darkens the finished scene by the shadow raster, stretched
				// from its reduced size to the full view.
				spriteBatch.Begin(SpriteSortMode.Immediate, BlendMode.Multiply);
				spriteBatch.Draw(shadowBlurTarget, new Rectangle(0, 0, viewWidth, viewHeight), Color.White);
				spriteBatch.End();
			}
			else {
				spriteBatch.Begin(SpriteSortMode.Immediate, BlendMode.Multiply);
				spriteBatch.Draw(shadowBaseTarget, new Rectangle(0, 0, viewWidth, viewHeight), Color.White);
				spriteBatch.End();
			}

			basicEffect.CurrentTechnique = basicEffect.Default;
			// Particles are projected through ParticleToScreen, which hides those on unlit tiles.
			Engine.ParticleSystem.Render2D(Engine.ParticleSortQuality, ParticleToScreen, particleDepthState, basicEffect);

			RenderMobHealthbars();

			damageParticles.Render(spriteBatch);

			// Tiny fade values are skipped; otherwise a full-screen quad is drawn in FadeColor
			// scaled by Fade.
			if (Fade > 0.002f) {
				spriteBatch.Begin();
				spriteBatch.Draw(solidColor, new Rectangle(0, 0, viewWidth, viewHeight), FadeColor * Fade);
				spriteBatch.End();
			}
			#endregion
		}

		public DepthStencilState ParticleDepthState {
			get {
				return particleDepthState;
			}
		}

		/// <summary>
		/// Writes one texel per tile near the camera into litObscureTarget for the chunk shaders:
		/// red holds targeting or eased light, green marks walls hidden by lit obscuring tiles,
		/// blue stays 0. The loop covers camera position -11 to +10 on each axis, so camera (20,
		/// 20) writes tiles 9 to 30.
		/// </summary>
		private void UpdateTileInfoTexture() {
			//Whether or not this tile is in the tile viewport, and whether or not this tile is obscured, respectively
			var currentRenderTargets = GraphicsDevice.ChangeState();

			try {
				GraphicsDevice.SetRenderTarget(litObscureTarget);
				GraphicsDevice.Clear(Color.Black);

				// Opaque blending makes each texel replace the cleared black instead of mixing
				// with it.
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointWrap, null, null);
				for (int x = camera.LogicPosition.X - 7 - 4; x < camera.LogicPosition.X + 7 + 4; ++x) {
					for (int y = camera.LogicPosition.Y - 7 - 4; y < camera.LogicPosition.Y + 7 + 4; ++y) {
						if (x >= 0 && y >= 0 && x < level.TileWidth && y < level.TileHeight) {
							var tilePos = new Point(x, y);
							float r = 0;
							float g = 0;
							float b = 0;

							if (targetTiles.Contains(tilePos)) {
								r = 255;
							}
							else if (litTiles.Contains(tilePos)) {
								// Distance in tiles from the view centre divided by 9 and capped
								// at 1; a tile 4.5 tiles away gives 0.5, and red becomes 255 minus
								// the eased value times 255.
								float dist = Math.Min((new Vector2(x + 0.5f, y + 0.5f) - camera.ViewVector).Length() / 9, 1);
								r = 255 - Calc.Round(shadowEase.EaseF(dist) * 255);
							}

							var tile = level[x, y];

							// Obscures is computed once per wall and stored back into the level so
							// later frames reuse it.
							if (tile.Type == TileType.Wall && tile.Obscures == null) {
								tile.Obscures = DoesTileObscure(x, y);
								level[x, y] = tile;
							}

							if (tile.Type == TileType.Wall && tile.Obscures.Value && DoesTileObscure(x, y, litTiles))
								g = 255;

							// All-zero texels are skipped because the target was just cleared to
							// black.
							if (r > 0 || g > 0 || b > 0)
								spriteBatch.Draw(solidColor, new Rectangle(x + 1, y + 1, 1, 1), new Color((byte)r, (byte)g, (byte)b));
						}
					}
				}
				spriteBatch.End();
			}
			finally {
				if (currentRenderTargets != null)
					currentRenderTargets.Dispose();
			}
		}

		/// <summary>
		/// Draws health bars under damaged mobiles on lit tiles when the player or enemy option
		/// allows it. Mobiles whose form the player lacks, without Appraisal and not a Chimera, get
		/// the unknown overlay instead of a filled bar.
		/// </summary>
		private void RenderMobHealthbars() {
			MainGame game = parent as MainGame;
			int viewWidth = game.Width;
			int viewHeight = game.Height;

			spriteBatch.Begin(SpriteSortMode.Deferred, null);
			SourceTexture frame = Resources.GetTexture("mobhealth_frame");
			SourceTexture bar = Resources.GetTexture("mobhealth_bar");
			SourceTexture unknown = Resources.GetTexture("mobhealth_unknown");

			foreach (IMobile mobile in level.GetMobiles(visibleOnly:true, anyTile:true, explicitVisibility:level.LitTiles)) {
				if (mobile.Health < mobile.Health.Max && mobile.Sprite != null &&
					(mobile.IsPlayer && Engine.OnscreenPlayerHealthbar || !mobile.IsPlayer && Engine.OnscreenHealthbars)) {
					Vector2 position = camera.Transform(mobile.DisplayPosition, viewWidth, viewHeight);
					
					// The frame is centred horizontally on the mobile's screen position and placed
					// 8 pixels below it.
					var pos = new Vector2((float)Calc.Round(position.X - frame.Width / 2), (float)Calc.Round(position.Y + 8));
					spriteBatch.Draw(frame, pos, Color.White);

					if (!Engine.Player.Appraisal && !(mobile is Chimera) && Engine.Player.Forms.Where(f => f.FormName == mobile.FormName).FirstOrDefault() == null) {
						spriteBatch.Draw(unknown, pos, Color.White);
						continue;
					}
					// Bar width is the health fraction clamped to 0..1 times the bar width,
					// rounded up: 30 of 120 health with a 40-pixel bar gives 10 pixels.
					int width = Calc.Ceiling(Calc.Clamp((int)mobile.Health / (float)mobile.Health.Max, 0, 1) * bar.Width);
					spriteBatch.Draw(bar, new Rectangle((int)pos.X, (int)pos.Y, width, bar.Height), Color.White);
				}
			}

			spriteBatch.End();
		}

		/// <summary>
		/// Gets the tiles that can be seen from a position by casting rays towards it.
		/// </summary>
		/// <param name="fromPosition">Position from which to get all tiles that can be seen.</param>
		/// <param name="range">For how many tiles outward from the origin.</param>
		public static HashSet<Point> GetVisibleTiles(Level level, Point fromPosition, int range, bool ability = false, HashSet<Point> litTiles = null) {
			HashSet<Point> visible;

			if (litTiles != null)
				visible = litTiles;
			else
				visible = new HashSet<Point>();

			Vector2 origin = fromPosition.ToVector2();

			for (int dy = -range - 3; dy <= range + 3; ++dy) {
				for (int dx = -range - 3; dx <= range + 3; ++dx) {
					int x = dx + fromPosition.X;
					int y = dy + fromPosition.Y;

					Tile t = level[x, y];

					if (!t.IsWalkable)
						continue;

					if (Calc.Round(new Vector2(x, y).Distance(origin)) > range)
						continue;

					GridRay ray = new GridRay(new Point(x, y), fromPosition);

					//Search for an obstruction, one tile at a time, going back to the origin.
					while (!ray.Done) {
						Point pos = ray.Step();

						if (ability) {
							Tile level_t = level[pos.X, pos.Y];

							if (level_t.BlocksAbilities)
								break;
						}

						if (level[pos.X, pos.Y].BlocksSight)
							break; //An obstruction was found and reached. No line of sight.
					}

					// The loop ends either by break at a blocking tile or with the ray done; done
					// means it reached the origin.
					if (ray.Done) { //Reached origin. Nothing in the way. Line of sight.
						foreach (var p in ray.Points) {
							visible.Add(p);
						}
					}
				}
			}

			//Go through all lit tiles. For each one, light up the tiles surrounding it.
			var orLitTiles = new HashSet<Point>();

			// Neighbours go into a separate set first because adding to visible while enumerating
			// it would throw. Adding all 8 neighbours of every visible tile makes walls bordering
			// visible floor visible too.
			foreach (Point p in visible) {
				for (int i = -1; i <= 1; i++) {
					for (int j = -1; j <= 1; j++) {
						if (j == 0 && i == 0)
							continue;

						orLitTiles.Add(new Point(p.X + j, p.Y + i));
					}
				}
			}

			foreach (Point p in orLitTiles)
				visible.Add(p);

			return visible;
		}


		/// <summary>
		/// Rebuilds the lit set from the view target mobile's tile, or the camera's logic position
		/// when there is none, with range 7. It then records lit tiles holding mobiles for the
		/// minimap, publishes the set on the level, marks lit tiles explored and collects their
		/// chunks.
		/// </summary>
		private void SetLitTiles() {
			if (litTiles != null)
				litTiles.Clear();
			else
				litTiles = new HashSet<Point>();

			var litEntityTiles = new HashSet<Point>();
			litChunks.Clear();

			// GetVisibleTiles fills and returns the cleared litTiles object, so the field keeps
			// the same instance.
			litTiles = GetVisibleTiles(level, camera.ViewTarget != null && camera.ViewTarget.Mobile != null ? camera.ViewTarget.Mobile.Position : camera.LogicPosition, 7, false, litTiles);

			foreach (Point p in litTiles) {
				if (level[p.X, p.Y].ContainsMobiles(true)) {
					litEntityTiles.Add(p);
				}
			}
			
			level.LitTiles = litTiles;

			foreach (Point p in litTiles) {
				var tile = level[p.X, p.Y];

				if (!tile.Explored) {
					tile.Explored = true;

					// The neighbour expansion can add tiles off the level edge, so only in-bounds
					// tiles are written back.
					if (p.X >= 0 && p.Y >= 0 && p.X < level.TileWidth && p.Y < level.TileHeight)
						level[p.X, p.Y] = tile;
				}

				Point chunkPos = level.GetChunkPos(p.X, p.Y);
				litChunks.Add(level.Chunks[chunkPos.X, chunkPos.Y]);
			}

			miniMap.SetEntities(litEntityTiles);
		}

		/// <summary>
		/// Fills targetTiles with walkable, lit tiles within the ability's rounded range and line
		/// of sight of the given tile. Range 3 from (10, 10) scans 7..13 on both axes. Also empties
		/// areaTiles, which SetAreaTiles refills later in Draw.
		/// </summary>
		private void SetTargetTiles(int camX, int camY) {
			targetTiles.Clear();
			areaTiles.Clear();

			Vector2 origin = new Vector2(camX, camY);
			int range = ability.Range;
			for (int dy = camY - range; dy <= camY + range; ++dy) {
				for (int dx = camX - range; dx <= camX + range; ++dx) {
					if (!litTiles.Contains(new Point(dx, dy)))
						continue;

					//Check distance is within range and a direct line of sight exists.
					if (Calc.Round(new Vector2(dx, dy).Distance(origin)) <= range
						&& level.LineOfSight(new Point(dx, dy), new Point(camX, camY), true, true)) {
						//Add this tile. It is within range, and can be seen from where the PC is now.
						if (level[dx, dy].IsWalkable)
							targetTiles.Add(new Point(dx, dy));
					}
				}
			}
		}

		/// <summary>
		/// Only an area-of-effect ability aimed at a valid target tile gets an area: walkable tiles
		/// within rounded distance Area of targetPos and in line of sight of it. These tiles need
		/// not be lit.
		/// </summary>
		private void SetAreaTiles() {
			if (ability.IsAreaOfEffect && targetPos != null && targetTiles.Contains(targetPos.Value)) {
				Vector2 origin = new Vector2(targetPos.Value.X, targetPos.Value.Y);

				for (int dy = targetPos.Value.Y - ability.Area; dy <= targetPos.Value.Y + ability.Area; ++dy) {
					for (int dx = targetPos.Value.X - ability.Area; dx <= targetPos.Value.X + ability.Area; ++dx) {
						if (Calc.Round(new Vector2(dx, dy).Distance(origin)) <= ability.Area
							&& level.LineOfSight(new Point(dx, dy), targetPos.Value, true, true)) {
							if (level[dx, dy].IsWalkable)
								areaTiles.Add(new Point(dx, dy));
						}
					}
				}
			}
			else {
				areaTiles.Clear();
			}
		}

		/// <summary>
		/// Walks the view as diamond rows: each row steps x + 1, y - 1 along one screen line, and
		/// rows alternately advance startY (even rows) or startX (odd rows). Camera (50, 50),
		/// tilesX 25, tilesY 60 gives start (23, 47); row 0 runs to (47, 23), row 1 starts at (23,
		/// 48) with 26 tiles. renderFloor picks floors and overlays; otherwise walls, entities and
		/// the target flame.
		/// </summary>
		private void DrawTiles(TimeSpan totalGameTime, SpriteBatch spriteBatch, int tilesX, int tilesY, Color darkColor, bool renderFloor, bool renderShadows = false, bool walls = true, bool entities = true) {
			int tiles = 0;
			int startXOffset = Calc.Floor(camera.Position.X);
			int startYOffset = Calc.Floor(camera.Position.Y);
			startXOffset -= tilesX / 2;
			startYOffset += tilesX / 2;
			startXOffset -= tilesY / 4;
			startYOffset -= tilesY / 4;

			var game = parent as MainGame;
			int viewWidth = game.Width;
			int viewHeight = game.Height;
			
			// targetAnim swings 0..1 over two seconds; areaAnim then runs 0.13..0.26 and pathAnim
			// 0.7..1.0.
			float targetAnim = (float)((Math.Sin(totalGameTime.TotalSeconds * Math.PI) / 2) + 0.5);
			float areaAnim = (targetAnim * 0.13f) + 0.13f;
			float pathAnim = (targetAnim * 0.3f) + 0.7f;
			Color pathColor = Color.Lerp(Engine.Colors.PathDark, Engine.Colors.PathBright, targetAnim) * pathAnim;
			for (int y = 0; y < tilesY; ++y) {
				//Draws a perfect diamond shape.
				if (y % 2 != 0)
					tiles = tilesX + 1;
				else
					tiles = tilesX;

				for (int x = 0; x < tiles; ++x) {
					int xx = startXOffset + x;
					int yy = startYOffset - x;

					var tilePos = new Point(xx, yy);

					var tile = level[xx, yy];

					//Skip over unexplored tiles.
					if (!tile.Explored)
						continue;

					Vector2 drawXYFloat = camera.Transform(new Vector2(xx, yy) + new Vector2(0.5f, 0.5f), viewWidth, viewHeight);
					int drawX = Calc.Round(drawXYFloat.X);
					int drawY = Calc.Round(drawXYFloat.Y);

					// Caches whether the tile is obscured, storing it back so DoesTileObscure runs
					// once per tile.
					if (tile.Obscures == null) {
						tile.Obscures = DoesTileObscure(xx, yy);
						level[xx, yy] = tile;
					}

					bool targeted = targetTiles.Contains(tilePos);
					bool area = areaTiles.Contains(tilePos);

					bool drawTargetFlame = false;

					// The flame only goes on the chosen target tile, in content passes, and only
					// when that tile is targetable.
					if (!renderFloor && ability != null && targetPos != null && xx == targetPos.Value.X && yy == targetPos.Value.Y && targetTiles.Contains(tilePos))
						drawTargetFlame = true;

					if (drawTargetFlame) {
						// The flame draws outside the batch, so the batch is ended and restarted
						// with the effect matching the current pass.
						spriteBatch.End();
						targetFlame.DrawBack(drawX - tileWidth / 2, drawY - tileHeight / 2, totalGameTime, renderShadows, renderShadows ? shadowEffect.Scale : 1);

						if (renderShadows)
							spriteBatch.Begin(SpriteSortMode.Deferred, null, null, sceneDepthState, null, shadowEffect);
						else
							spriteBatch.Begin(SpriteSortMode.Deferred, null, null, sceneDepthState, null, basicEffect);
					}

					if (renderFloor) {
						// Floor colour, used as the starting colour for non-palettized floor
						// entities.
						Color color = GetTileColor(xx, yy, darkColor, renderShadows, false, true);

						//Draw the floor tile entities.
						foreach (var tileEnt in tile.TileEntities.Where(t => t.IsFloor)) {
							Color tileEntColor = GetTileColor(xx, yy, darkColor, renderShadows, true, false, tileEnt.Palettized, tileEnt.Color);

							if (renderShadows) {
								// In the shadow pass a targeted tile casts white, so targeted
								// floors are not darkened.
								if (targeted)
									tileEntColor = Color.White; //Override and draw the shadow tile even if it was darkened
							}

							Color entStartColor = tileEnt.Palettized ? tileEntColor : color;

							if (!tileEnt.FogOfWar)
								entStartColor.A = 255;

							// Non-palettized colours are premultiplied by alpha; (255, 255, 255,
							// 128) becomes about (128, 128, 128, 128).
							if (!renderShadows && !tileEnt.Palettized) {
								var ec = entStartColor.ToVector4();
								entStartColor = new Color(ec.X * ec.W, ec.Y * ec.W, ec.Z * ec.W, ec.W);
							}

							Vector2 position = this.Camera.Transform(tileEnt.DisplayPosition, viewWidth, viewHeight);
							DrawEntity(spriteBatch, tileEnt, Calc.Round(position.X), Calc.Round(position.Y), entStartColor, false, 0/*layer*/, 1, renderShadows);
						}

						//Draw a targeted tile overlay.
						//(Shadows were already calculated to cast white)
						if (!renderShadows) {
							if (targeted)
								DrawTile(spriteBatch, Resources.GetTexture("blanktile"), drawX, drawY, Engine.Colors.TileHighlight * areaAnim, 0, 1);
						}

						//Draw an area-of-effect tile overlay.
						//(Shadows were already calculated to cast white)
						if (!renderShadows) {
							if (area)
								DrawTile(spriteBatch, Resources.GetTexture("blanktile"), drawX, drawY, Engine.Colors.TileAreaHighlight * areaAnim * 1.5f, 0, 1);
						}

						// Each path tile draws the half-segment toward its previous node and
						// toward its next node; the last node gets the end marker.
						if (path != null && renderPath && !renderShadows && path.Contains(tilePos)) {
							LinkedListNode<Point> pathNode = path.Find(tilePos);

							if (pathNode.Previous != null) {
								Point offset;
								SourceTexture pastPath = GetPathTexture(pathNode.Previous, pathNode, out offset);

								if (pastPath != null)
									DrawTile(spriteBatch, pastPath, drawX, drawY, pathColor, 0, 2, offset);
							}

							if (pathNode.Next != null) {
								Point offset;
								SourceTexture nextPath = GetPathTexture(pathNode.Next, pathNode, out offset);

								if (nextPath != null)
									DrawTile(spriteBatch, nextPath, drawX, drawY, pathColor, 0, 2, offset);
							}
							else
								DrawTile(spriteBatch, Resources.GetTexture("path_end"), drawX, drawY, pathColor, 0, 2);
						}

						// The mouse tile marker only shows in the colour pass, on sight-passable
						// tiles that are not already highlighted as targets.
						if (Engine.ShowMouseTile && Engine.MouseMovement && camera.MouseHasTarget && camera.MouseTarget == tilePos && !renderShadows && !tile.BlocksSight && !targeted) {
							DrawTile(spriteBatch, Resources.GetTexture("targettile"), drawX, drawY, pathColor * pathAnim, 0, 1);
						}
					}
					else {
						//Draw this tile's content, including entities.
						var obscures = tile.Obscures.Value && DoesTileObscure(xx, yy, litTiles);
						// obscures marks entities on walls hidden behind lit obscuring tiles; seen
						// decides whether mobiles on this tile are drawn at all.
						var seen = litTiles.Contains(tilePos) || ShowAllEntities;


						if (tile.Entities.Count > 0) {
							var outColor = GetTileColor(xx, yy, darkColor, renderShadows, false, true); //No entity color.

							// Each entity drawn on the tile gets the next depth slot, starting at
							// 2 and capped at 10 so it stays below one pixel step; tile entities
							// are ordered first.
							int layer = 2;

							foreach (IEntity ent in tile.Entities.OrderBy(e => e is TileEntity ? 0 : 1)) {
								var tileEnt = ent as ITileEntity;

								if (tileEnt != null && tileEnt.IsFloor)
									continue; //Already drew floor tileEntities earlier.

								Color tileEntColor = GetTileColor(xx, yy, darkColor, renderShadows, true, false, ent.Palettized, ent.Color);

								if (renderShadows) {
									if (targeted)
										tileEntColor = Color.White; //Override and draw the shadow tile even if it was darkened
								}

								bool tileEntity = ent is ITileEntity;
								bool mobile = ent is IMobile;

								// Mobiles on unseen tiles are skipped without using up a depth
								// slot.
								if (!seen && mobile) {
									continue;
								}

								// The walls flag selects non-palettized entities and the entities
								// flag palettized ones, so each pass draws its own share.
								if (entities && ent.Palettized || walls && !ent.Palettized) {
									Color entStartColor;

									// Non-palettized tile entities take the tile colour; other
									// entities take their own.
									if (tileEntity)
										entStartColor = ent.Palettized ? tileEntColor : outColor;
									else
										entStartColor = tileEntColor;

									if (!ent.FogOfWar)
										entStartColor.A = 255;

									if (!renderShadows && !ent.Palettized) {
										var ec = entStartColor.ToVector4();
										entStartColor = new Color(ec.X * ec.W, ec.Y * ec.W, ec.Z * ec.W, ec.W);
									}

									Vector2 position = this.Camera.Transform(ent.DisplayPosition, viewWidth, viewHeight);

									// Portals are drawn with a state that also writes the stencil
									// buffer, copying the scene depth settings and the stencil
									// settings of Plasma.StencilWrite. spriteBatch.Tag carries
									// that state and effect during the portal draw and is cleared
									// afterwards.
									if (ent is Portal) {
										spriteBatch.End();

										DepthStencilState writeStencil = new DepthStencilState();
										writeStencil.CopyFrom(this.sceneDepthState);
										writeStencil.CopyStencilFrom(Plasma.StencilWrite);
										spriteBatch.Tag = new Tuple<DepthStencilState, Effect>(writeStencil, renderShadows ? (Effect)shadowEffect : (Effect)basicEffect);

										if (renderShadows)
											spriteBatch.Begin(SpriteSortMode.Deferred, null, null, writeStencil, null, shadowEffect);
										else
											spriteBatch.Begin(SpriteSortMode.Deferred, null, null, writeStencil, null, basicEffect);
									}

									DrawEntity(spriteBatch, ent, Calc.Round(position.X), Calc.Round(position.Y), entStartColor, obscures, 1/*layer*/, layer, renderShadows);

									if (ent is Portal) {
										spriteBatch.End();

										if (renderShadows)
											spriteBatch.Begin(SpriteSortMode.Deferred, null, null, sceneDepthState, null, shadowEffect);
										else
											spriteBatch.Begin(SpriteSortMode.Deferred, null, null, sceneDepthState, null, basicEffect);

										spriteBatch.Tag = null;
									}

									// The mid sprite is drawn right after the camera's view target
									// mobile, using its screen position from GetMidPosition.
									if (ent == this.camera.ViewTarget.Mobile) {
										if (!mobile || ((IMobile)ent).ShowMid || midSprite.IsConvo || midSprite.Movement.IsConvoAnim) {
											Vector3? midPos = GetMidPosition();

											if (midPos != null) {
												midSprite.Render(spriteBatch, new Vector2(midPos.Value.X, midPos.Value.Y), Direction.Down, entStartColor, obscures, midPos.Value.Z);
											}
										}
									}
								}

								layer++;

								if (layer > 10) //Hit a limit, don't go deeper
									layer = 10;
							}
						}

						// The front half of the flame goes after the tile's content so entities
						// sit between the back and front halves.
						if (drawTargetFlame) {
							spriteBatch.End();
							targetFlame.DrawFront(drawX - tileWidth / 2, drawY - tileHeight / 2, totalGameTime, renderShadows, renderShadows ? shadowEffect.Scale : 1);

							if (renderShadows)
								spriteBatch.Begin(SpriteSortMode.Deferred, null, null, sceneDepthState, null, shadowEffect);
							else
								spriteBatch.Begin(SpriteSortMode.Deferred, null, null, sceneDepthState, null, basicEffect);
						}
					}
				}

				if (y % 2 != 0)
					startXOffset = startXOffset + 1;
				else
					startYOffset = startYOffset + 1;
			}
		}

		/// <summary>
		/// Draws every chunk whose screen rectangle meets the view, building chunks lazily. The
		/// view is sized at viewport times Scale: in a shadow target of view/Scale pixels this
		/// restores full view size, so full-resolution chunk geometry fits the smaller target.
		/// </summary>
		private void DrawChunks(DepthStencilState depthState, Effect2D effect, bool shadows) {
			//Projection matrix
			var projection = Matrix.CreateOrthographicOffCenter(0, GraphicsDevice.Viewport.Width * effect.Scale, GraphicsDevice.Viewport.Height * effect.Scale, 0, 0, 1);

			//View matrix
			float x = 0;
			float y = 0;
			// Isometric projection of the camera: x = (cx - cy) * tileWidth / 2 and y = (cx + cy)
			// * tileHeight / 2. Camera (10, 4) with 64x32 tiles gives (192, 224).
			x += camera.Position.X * tileWidth / 2;
			y += camera.Position.X * tileHeight / 2;
			x += camera.Position.Y * -tileWidth / 2;
			y += camera.Position.Y * tileHeight / 2;

			// Centres the camera pixel on screen. The z term adds back GetZ at the view's top row,
			// so depths VerticesFromTile computes from world pixels are measured from the view
			// top, as sprite depths from screen pixels are.
			var translate = new Vector3(GraphicsDevice.Viewport.Width * effect.Scale / 2 - Calc.Round(x), GraphicsDevice.Viewport.Height * effect.Scale / 2 - Calc.Round(y), -GetZ(0, x, y + 1 - GraphicsDevice.Viewport.Height * effect.Scale / 2, 0));
			var view = Matrix.CreateTranslation(translate);

			if (effect is ITransformableEffect)
				((ITransformableEffect)effect).Matrix = view * projection;

			var viewArea = new Rectangle(0, 0, GraphicsDevice.Viewport.Width * effect.Scale, GraphicsDevice.Viewport.Height * effect.Scale);
			// An 8-pixel margin keeps chunks just outside the view edge in the draw.
			viewArea.Inflate(8, 8);
			
			for (int yy = 0; yy < level.Chunks.GetHeight(); yy++) {
				for (int xx = 0; xx < level.Chunks.GetWidth(); xx++) {
					Chunk chunk = level.Chunks[xx, yy];

					if (!chunk.IsReady)
						chunk.GenerateFrom(GraphicsDevice, level, level.GetChunkArea(xx, yy));
					
					if (chunk.Vertices.VertexCount != 0 && chunk.Screen != null) {
						var rect = chunk.Screen.Value;
						
						rect.Location = new Point(rect.X + (int)translate.X, rect.Y + (int)translate.Y);

						if (rect.Intersects(viewArea)) {
							// Shadow passes use the chunk's shadow vertices, the colour pass its
							// normal vertices.
							var vertices = shadows ? chunk.ShadowVertices : chunk.Vertices;

							GraphicsDevice.SetVertexBuffer(vertices);
							GraphicsDevice.Indices = chunk.Indices;

							GraphicsDevice.DepthStencilState = depthState;
							GraphicsDevice.RasterizerState = RasterizerState.CullNone;
							GraphicsDevice.BlendState = BlendState.AlphaBlend;

							GraphicsDevice.Textures[0] = Resources.GetTexture("floor").Texture;
							// The lit/obscure texture goes in slot 1 so the shader samples each
							// tile's texel through the vertex's normalized world coordinate.
							GraphicsDevice.Textures[1] = litObscureTarget;

							foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
								pass.Apply();

								// Each tile is a four-vertex quad of two triangles, so the
								// primitive count is VertexCount / 4 * 2 = VertexCount / 2.
								GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices.VertexCount, 0, vertices.VertexCount / 2);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Yields the quads for one explored tile: walls from their tileset, or default back and
		/// front pieces chosen by neighbouring wall borders; other floors from the floor tileset or
		/// the default floor. Neighbors outside 0..255 means not yet computed; the index is then
		/// calculated and stored back into the level.
		/// </summary>
		public IEnumerable<VertexBufferedStatic> VerticesFromTile(Tile tile, int x, int y, bool shadows) {
			if (tile.Explored) {
				if (tile.IsWall) {
					// Shadow geometry uses the flat dark colour; colour geometry gets the level
					// tint through GetTileColor.
					Color color = shadows ? Engine.Colors.DarkTile : GetTileColor(x, y, Engine.Colors.DarkTile, shadows, false, true);
					// Graphics 0 means no custom wall tileset.
					var tileset = tile.Graphics == 0 ? null : Resources.GetTileset(false, tile.Graphics);

					//If this wall has a defined tileset, use it
					if (tileset != null) {
						if (tile.Neighbors < 0 || tile.Neighbors > 255) {
							tile.Neighbors = tileset.IndexFromTiles(level, x, y);
							level[x, y] = tile;
						}

						SourceTexture texture = tileset[tile.Neighbors];

						if (texture != null) {
							int layer, depth;
							// Z-ordered tilesets supply their own layer and depth; others default
							// to layer 1, depth 1.
							var zordered = tileset as IZOrderedTileset;

							if (zordered != null) {
								layer = zordered.Layer;
								depth = zordered.Depth;
							}
							else {
								layer = 1;
								depth = 1;
							}

							foreach (var v in VerticesFromTile(texture, texture, x, y, color, shadows, layer, depth)) {
								yield return v;
							}
						}
					}
					else { //Default wall styles
						//Back walls: the corner if both the west and north neighbors are wall borders,
						//otherwise the west or the north wall.
						if (level[x - 1, y].IsExploredWallBorder && level[x, y - 1].IsExploredWallBorder) {
							foreach (var v in VerticesFromTile(Resources.GetTexture("wall_t_nw"), Resources.GetTexture("wall_s_nw"), x, y, color, shadows, 1, 0)) {
								yield return v;
							}
						}
						else if (level[x - 1, y].IsExploredWallBorder) {
							foreach (var v in VerticesFromTile(Resources.GetTexture("wall_t_w"), Resources.GetTexture("wall_s_w"), x, y, color, shadows, 1, 0)) {
								yield return v;
							}
						}
						else if (level[x, y - 1].IsExploredWallBorder) {
							foreach (var v in VerticesFromTile(Resources.GetTexture("wall_t_n"), Resources.GetTexture("wall_s_n"), x, y, color, shadows, 1, 0)) {
								yield return v;
							}
						}

						//Front walls: the corner if both the east and south neighbors are wall borders,
						//otherwise the east or the south wall.
						if (level[x + 1, y].IsExploredWallBorder && level[x, y + 1].IsExploredWallBorder) {
							foreach (var v in VerticesFromTile(Resources.GetTexture("wall_t_se"), Resources.GetTexture("wall_s_se"), x, y, color, shadows, 1, 1)) {
								yield return v;
							}
						}
						else if (level[x + 1, y].IsExploredWallBorder) {
							foreach (var v in VerticesFromTile(Resources.GetTexture("wall_t_e"), Resources.GetTexture("wall_s_e"), x, y, color, shadows, 1, 1)) {
								yield return v;
							}
						}
						else if (level[x, y + 1].IsExploredWallBorder) {
							foreach (var v in VerticesFromTile(Resources.GetTexture("wall_t_s"), Resources.GetTexture("wall_s_s"), x, y, color, shadows, 1, 1)) {
								yield return v;
							}
						}
					}
				}
				else if (tile.Type != TileType.None && tile.Type != TileType.Wall && tile.Type != TileType.Impassable) { //Don't make floor tiles under not explored tiles nor walls
					// Floors use layer 0, beneath walls and entities.
					Color floorStartColor = shadows ? Engine.Colors.DarkTile : GetTileColor(x, y, Engine.Colors.DarkTile, shadows, false, false);
					var tileset = Resources.GetTileset(true, tile.Graphics);
					SourceTexture texture;

					if (tileset == null) { //Default floor tile
						texture = Resources.GetTexture("floor");
					}
					else {  //Custom floor tile
						if (tile.Neighbors < 0 || tile.Neighbors > 255) {
							tile.Neighbors = tileset.IndexFromTiles(level, x, y);
							level[x, y] = tile;
						}

						// A tileset without an image for this neighbour index falls back to the
						// default floor.
						texture = tileset[tile.Neighbors] ?? Resources.GetTexture("floor"); //If this tile has no data set, draw the default tile
					}
						
					foreach (var v in VerticesFromTile(texture, texture, x, y, floorStartColor, shadows, 0, 0)) {
						yield return v;
					}
				}
			}
		}

		/// <summary>
		/// Emits one quad anchored at the tile's bottom centre in world pixels. For tile (3, 1)
		/// with 64x32 tiles, the centre is (64, 80); a 64x48 texture gives rectangle X 32, Y 47.
		/// Vertices go top-left, bottom-left, bottom-right, top-right, with UVs from the source
		/// rectangles of both textures.
		/// </summary>
		private IEnumerable<VertexBufferedStatic> VerticesFromTile(SourceTexture texture, SourceTexture altTexture, int x, int y, Color c, bool shadows, int layer, int depth) {
			int drawX = 0;
			int drawY = tileHeight / 2;
			drawX += x * tileWidth / 2;
			drawY += x * tileHeight / 2;
			drawX += y * -tileWidth / 2;
			drawY += y * tileHeight / 2;
			
			Rectangle drawRect = new Rectangle(drawX - texture.Width / 2, drawY - (texture.Height + 1) + tileHeight / 2, texture.Width, texture.Height);
			
			float z = GetZ(layer, drawX, drawY, depth);

			Rectangle source = texture.GetSource(true);
			Vector4 uvRect = new Vector4((float)source.X / texture.Texture.Width,
									(float)source.Y / texture.Texture.Height,
									(float)source.Width / texture.Texture.Width,
									(float)source.Height / texture.Texture.Height);

			Rectangle altSource = altTexture.GetSource(true);
			Vector4 altUvRect = new Vector4((float)altSource.X / altTexture.Texture.Width,
									(float)altSource.Y / altTexture.Texture.Height,
									(float)altSource.Width / altTexture.Texture.Width,
									(float)altSource.Height / altTexture.Texture.Height);

			// Offsetting by 1.25 texels skips the border and lands inside the tile's texel: tile 0
			// of a 30-wide level gives 1.25 / 32, inside texel 1.
			Vector2 normalizedWorld = new Vector2((x + 1.25f) / (level.TileWidth + 2), (y + 1.25f) / (level.TileHeight + 2));

			yield return new VertexBufferedStatic(new Vector3(drawRect.X, drawRect.Y, z), c, normalizedWorld, new Vector2(uvRect.X,					uvRect.Y), new Vector2(altUvRect.X,					altUvRect.Y));
			yield return new VertexBufferedStatic(new Vector3(drawRect.X, drawRect.Bottom, z), c, normalizedWorld, new Vector2(uvRect.X,					uvRect.Y + uvRect.W), new Vector2(altUvRect.X,					altUvRect.Y + altUvRect.W));
			yield return new VertexBufferedStatic(new Vector3(drawRect.Right, drawRect.Bottom, z), c, normalizedWorld, new Vector2(uvRect.X + uvRect.Z,	uvRect.Y + uvRect.W), new Vector2(altUvRect.X + altUvRect.Z,	altUvRect.Y + altUvRect.W));
			yield return new VertexBufferedStatic(new Vector3(drawRect.Right, drawRect.Y, z), c, normalizedWorld, new Vector2(uvRect.X + uvRect.Z,	uvRect.Y), new Vector2(altUvRect.X + altUvRect.Z,	altUvRect.Y));
		}

		/// <summary>
		/// World anchor of the mid sprite, or zero without a view target mobile. With ShowMid,
		/// height comes from the portrait: a 48-pixel portrait with 32-pixel tiles gives 48 - 16 +
		/// 8 = 40 and 40 / 31 ≈ 1.29. Standing mobiles use the tile centre, moving ones their
		/// display position.
		/// </summary>
		public Vector3D GetMidOrigin() {
			if (camera.ViewTarget == null || camera.ViewTarget.Mobile == null)
				return (Vector3D)Vector3.Zero;

			IMobile mobile = camera.ViewTarget.Mobile;

			Vector3D position;

			if (mobile.ShowMid) {
				int portraitMidHeight = mobile.Sprite.Portrait.Height - tileHeight / 2 + tileHeight / 4;
				
				if (!mobile.Moving)
					position = new Vector3D(mobile.Position.X + 0.5, (float)portraitMidHeight / (float)(tileHeight - 1), mobile.Position.Y + 0.5);
				else
					position = new Vector3D(mobile.DisplayPosition.X, (float)portraitMidHeight / (float)(tileHeight - 1), mobile.DisplayPosition.Y);

				return (Vector3D)(Vector3)position;
			}
			else {
				Vector3 pos = new Vector3(mobile.DisplayPosition.X, 0, mobile.DisplayPosition.Y);

				if (mobile.Sprite != null)
					pos += mobile.Sprite.Mirrored ? new Vector3(-0.33f, 0.1f, 0f) : new Vector3(0, 0.1f, -0.33f);

				return (Vector3D)pos;
			}
		}

		/// <summary>
		/// Same anchor as GetMidOrigin plus the mid sprite's movement offset, returned in world
		/// space or as a rounded screen position with depth. During conversation the offset is
		/// applied to the mobile's display position at ground height instead.
		/// </summary>
		public Vector3? GetMidPosition(bool world = false) {
			if (camera.ViewTarget == null || camera.ViewTarget.Mobile == null)
				return null;

			IMobile mobile = camera.ViewTarget.Mobile;

			if (midSprite.IsConvo || midSprite.Movement.IsConvoAnim) {
				var convoPos = midSprite.Movement.Offset + new Vector3D(camera.ViewTarget.Mobile.DisplayPosition.X, 0, camera.ViewTarget.Mobile.DisplayPosition.Y);

				if (world)
					return (Vector3)convoPos;

				Vector3 drawPos = WorldToScreen(convoPos);
				return new Vector3(Calc.Round(drawPos.X), Calc.Round(drawPos.Y), drawPos.Z);
			}
			
			if (mobile.ShowMid) {
				int portraitMidHeight = mobile.Sprite.Portrait.Height - tileHeight / 2 + tileHeight / 4;
				Vector3D position;

				if (!mobile.Moving)
					position = new Vector3D(mobile.Position.X + 0.5, (float)portraitMidHeight / (float)(tileHeight - 1), mobile.Position.Y + 0.5);
				else
					position = new Vector3D(mobile.DisplayPosition.X, (float)portraitMidHeight / (float)(tileHeight - 1), mobile.DisplayPosition.Y);

				if (world)
					return (Vector3)(position + midSprite.Movement.Offset);

				Vector3 drawPos = WorldToScreen(position + midSprite.Movement.Offset);
				return new Vector3(Calc.Round(drawPos.X), Calc.Round(drawPos.Y), drawPos.Z);
			}
			else {
				Vector3 pos = new Vector3(mobile.DisplayPosition.X, 0, mobile.DisplayPosition.Y);

				if (mobile.Sprite != null)
					pos += mobile.Sprite.Mirrored ? new Vector3(-0.33f, 0.1f, 0f) : new Vector3(0, 0.1f, -0.33f);

				if (world)
					return pos;

				var drawPos = WorldToScreen((Vector3D)pos);
				return new Vector3(Calc.Round(drawPos.X), Calc.Round(drawPos.Y), drawPos.Z);
			}
		}

		/// <summary>
		/// Chooses the sheet, sub-rectangle and pixel offset for the half-segment linking a path
		/// tile to a neighbouring node, by the direction from that neighbour to this tile.
		/// Directions without a case return null and nothing is drawn.
		/// </summary>
		private SourceTexture GetPathTexture(LinkedListNode<Point> from, LinkedListNode<Point> to, out Point offset) {
			Direction pathDir = Entity.GetDirection(from.Value, to.Value);
			offset = Point.Zero;

			switch (pathDir) {
				case Direction.DownRight:
					offset = new Point(0, -15);
					return new SourceTexture(Resources.GetTexture("path_eastwest"), new Rectangle(0, 0, 64, 16));
				case Direction.UpLeft:
					return new SourceTexture(Resources.GetTexture("path_eastwest"), new Rectangle(0, 16, 64, 15));
				case Direction.DownLeft:
					offset = new Point(0, -15);
					return new SourceTexture(Resources.GetTexture("path_northsouth"), new Rectangle(0, 0, 64, 16));
				case Direction.UpRight:
					return new SourceTexture(Resources.GetTexture("path_northsouth"), new Rectangle(0, 16, 64, 15));
				case Direction.Right:
					return new SourceTexture(Resources.GetTexture("path_leftright"), new Rectangle(0, 0, 33, 31));
				case Direction.Left:
					offset = new Point(31, 0);
					return new SourceTexture(Resources.GetTexture("path_leftright"), new Rectangle(31, 0, 33, 31));
				case Direction.Down:
					offset = new Point(0, -15);
					return new SourceTexture(Resources.GetTexture("path_updown"), new Rectangle(0, 0, 64, 17));
				case Direction.Up:
					return new SourceTexture(Resources.GetTexture("path_updown"), new Rectangle(0, 16, 64, 15));
			}

			return null;
		}

		/// <summary>
		/// Shadow passes darken lit tiles by eased distance and unlit ones fully; entities start
		/// from their own colour, the palette default or white. Past 0.8 of the distance, entity
		/// alpha fades to 0 at 1: dist 0.9 gives 1 - 0.1 / 0.2 = 0.5, about alpha 127. Non-entity
		/// colour-pass tiles take the level colour, or a blue wall tint.
		/// </summary>
		private Color GetTileColor(int x, int y, Color darkColor, bool shadow, bool entity = false, bool wall = false, bool palettized = false, Color? entColor = null) {
			Color startColor;
			float dist = Math.Min((new Vector2(x + 0.5f, y + 0.5f) - camera.ViewVector).Length() / 9, 1);

			//Set the tile's darkness.
			if (shadow) {
				bool seen = litTiles.Contains(new Point(x, y));
				Color lit = Color.Lerp(Color.White, darkColor, shadowEase.EaseF(dist));

				startColor = seen ? lit : darkColor;
			}
			else if (entity) {
				if (entColor != null)
					startColor = entColor.Value;
				else if (palettized)
					startColor = basicEffect.Palette.DefaultColor;
				else
					startColor = Color.White;
			}
			else {
				startColor = Color.White;
			}

			//For entities, apply a fade effect as they leave the viewport
			const float fadeBorder = 0.2f; //Range before the edge of the viewport at which to fade the entity

			if (entity) {
				if (!showAllEntities) {
					if (dist > 1f - fadeBorder)
						//from (1f - fadeBorder) -> 1 : 1f - fadeBorder such that range 1 maps to 0
						startColor.A = (byte)(MathHelper.Clamp(1f - (dist - (1f - fadeBorder)) / fadeBorder, 0f, 1f) * 255);
				}
			}
			else if (!shadow) { //For non entity tile graphics (walls, floors)
				if (useLevelColor) {
					startColor = new Color(startColor.ToVector4() * level.Color.ToVector4());
				}
				else if (wall) {
					//Tint the walls
					startColor = new Color(startColor.ToVector4() * new Vector4(0.85f, 0.85f, 1.15f, 1));
				}
			}

			return startColor;
		}

		/// <summary>
		/// Layer dominates, then row-major pixel position, then depth slot. With the numbers from
		/// Draw, layer 1 at (100, 200) with depth 2 gives about -(0.5 + 0.0521 + 3e-8) ≈ -0.5521.
		/// </summary>
		private float GetZ(int layer, float x, float y, int depth) {
			return -((layer * layerZ) + (y * pixelWidth + x) * pixelZ + depth * tileZ);
		}

		private void DrawTile(SpriteBatch spriteBatch, SourceTexture texture, int x, int y, Color color, int layer, int depth) {
			DrawTile(spriteBatch, texture, x, y, color, layer, depth, Point.Zero);
		}

		/// <summary>
		/// Bottom-centre anchor: a 32-pixel texture at y = 300 with 32-pixel tiles has its top at
		/// 300 - 33 + 16 = 283.
		/// </summary>
		private void DrawTile(SpriteBatch spriteBatch, SourceTexture texture, int x, int y, Color color, int layer, int depth, Point offset) {
			float z = GetZ(layer, x, y, depth);

			spriteBatch.Draw(texture,
				new Vector2(x - (tileWidth / 2) + offset.X, y - (texture.Height + 1) + (tileHeight / 2) + offset.Y), //Anchor at bottom-center
				null, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, z);
		}

		/// <summary>
		/// Entities are drawn only in colour passes; the shadow passes call it but it draws nothing
		/// there.
		/// </summary>
		private void DrawEntity(SpriteBatch spriteBatch, IEntity entity, int x, int y, Color color, bool occludes, int layer, int depth, bool shadow) {
			float z = GetZ(layer, x, y, depth);

			if (!shadow) {
				entity.Render(spriteBatch,
					new Vector2(x, y + (tileHeight / 2) - entity.Height - 1), //Anchor at bottom-center, accounting for the entity's origin
					color, occludes, z, shadow ? null : spriteRot);
			}
		}

		/// <summary>
		/// Emitters flagged AlwaysVisible project normally; other particles on unlit tiles are sent
		/// to -32768 so they land off-screen. World X and Z pick the tile.
		/// </summary>
		public Vector3 ParticleToScreen(Emitter emitter, Vector3D worldPos) {
			var emitterEnt = emitter as IEmitter;

			if (emitterEnt != null && emitterEnt.AlwaysVisible)
				return WorldToScreen(worldPos);

			if (!litTiles.Contains(new Point((int)Math.Floor(worldPos.X), (int)Math.Floor(worldPos.Z)))) {
				return new Vector3(-32768f, -32768f, -32768f);
			}

			return WorldToScreen(worldPos);
		}

		/// <summary>
		/// World X and Z map through the camera to screen; world Y lifts the point by Y tile
		/// heights, so 0.5 with 32-pixel tiles is 16 pixels up. Depth uses layer 1 and slot 8.
		/// </summary>
		public Vector3 WorldToScreen(Vector3D worldPos) {
			Vector2 pos = camera.Transform(new Vector2((float)worldPos.X, (float)worldPos.Z), false);
			float z = GetZ(1, pos.X, pos.Y, 8);

			Vector3 drawPos = new Vector3(pos.X, pos.Y - ((float)worldPos.Y * tileHeight), z);
			
			return drawPos;
		}

		public static Vector3D EntityToWorld(IEntity entity) {
			// Entity height in pixels becomes world Y in tile heights, the inverse of the lift
			// WorldToScreen applies.
			return new Vector3D(entity.DisplayPosition.X, (float)entity.Height / (float)Engine.TileHeight, entity.DisplayPosition.Y);
		}

		public static Vector3D PositionToWorld(Vector2D position, float height = 0) {
			return new Vector3D(position.X, height / Engine.TileHeight, position.Y);
		}

		/// <summary>
		/// Gets an entity's height in world units (flytrap is approximately 1 high).
		/// </summary>
		public static float EntityWorldHeight(IEntity entity) {
			if (entity == null || entity.Sprite == null || entity.Sprite.Portrait == null)
				return 0f;

			return EntityWorldHeight(entity.Sprite.Portrait.Height);
		}

		/// <summary>
		/// Gets height of a 2D integer point in a world unit space (actual height of field is 0.707f as opposed to 1).
		/// </summary>
		public static float EntityWorldHeight(int portraitHeight) {
			// Pixels to world units, divided by √2: 48 pixels at tile height 32 gives 1.5 / 1.414
			// ≈ 1.06.
			return (float)portraitHeight / (float)Engine.TileHeight / (float)Math.Sqrt(2);
		}

		/// <summary>
		/// Gets an entity's width in world units (flytrap is approximately 1 wide).
		/// </summary>
		public static float EntityWorldWidth(IEntity entity) {
			if (entity == null || entity.Sprite == null || entity.Sprite.Portrait == null)
				return 0f;

			return (float)entity.Sprite.Portrait.Width / (float)Engine.TileHeight / (float)Math.Sqrt(2);
		}

		public static Vector2 EntityWorldSize(IEntity entity) {
			return new Vector2(EntityWorldWidth(entity), EntityWorldHeight(entity));
		}

		public static float HeightToWorld(float height) {
			return height / Engine.TileHeight / (float)Math.Sqrt(2);
		}

		/// <summary>
		/// Projects the world origin and the direction to screen and takes the angle between them,
		/// rotated by -π/4 and wrapped into -π..π. A zero direction keeps the previous rotation.
		/// </summary>
		public float OrientParticle(Vector3 direction, float previousRotation = 0) {
			if (direction.Length() == 0f)
				return previousRotation;

			Vector3 origin = WorldToScreen(Vector3D.Zero);

			Vector3 destination = WorldToScreen((Vector3D)direction);

			Vector2 diff = new Vector2(destination.X, destination.Y) - new Vector2(origin.X, origin.Y);

			return (float)Calc.Wrap(Math.Atan2(diff.Y, diff.X) - Math.PI / 4, -Math.PI, Math.PI);
		}

		public bool TileKillsParticle(Point tilePos) {
			var tile = level[tilePos.X, tilePos.Y];

			// Particles die on tiles that block sight or are unexplored.
			return tile.BlocksSight || !tile.Explored;
		}

		public ContentManager Content {
			get {
				return parent.Content;
			}
		}

		public GraphicsDevice GraphicsDevice {
			get {
				return parent.GraphicsDevice;
			}
		}

		public bool UseLevelColor {
			get {
				return useLevelColor;
			}
			set {
				useLevelColor = value;
			}
		}

		public int TileWidth {
			get {
				return tileWidth;
			}
		}

		public int TileHeight {
			get {
				return tileHeight;
			}
		}

		public IMiniMap MiniMap {
			get {
				return miniMap;
			}
			set {
				miniMap = value;
			}
		}

		public Camera Camera {
			get {
				return camera;
			}
		}

		public bool ShowAllEntities {
			get {
				return showAllEntities;
			}
			set {
				showAllEntities = value;
			}
		}

		public Ability TargetAbility {
			get {
				return ability;
			}
			set {
				ability = value;
			}
		}

		/// <summary>
		/// The live set, cleared and refilled every Draw; callers should not keep it across frames.
		/// </summary>
		public HashSet<Point> TargetTiles {
			get {
				return targetTiles;
			}
		}

		public HashSet<Point> AreaTiles {
			get {
				return areaTiles;
			}
		}

		/// <summary>
		/// Set by keyboard targeting; Draw clears it when the tile becomes untargetable or the
		/// mouse moves onto a targetable tile.
		/// </summary>
		public IAttackable KeyboardTarget { get; set; }

		/// <summary>
		/// The keyboard target wins; otherwise the first target in the 1x1 area at targetPos, which
		/// is not checked against targetTiles.
		/// </summary>
		public IAttackable CurrentTarget {
			get {
				if (KeyboardTarget != null)
					return KeyboardTarget;
				else if (targetPos != null)
					return level.GetTargets(targetPos.Value.X, targetPos.Value.Y, 1, 1, true).FirstOrDefault();
				else
					return null;
			}
		}

		/// <summary>
		/// Unlike CurrentTarget, the mouse position only counts when it is a targetable tile.
		/// </summary>
		public Point? TargetPosition {
			get {
				if (KeyboardTarget != null)
					return new Point(KeyboardTarget.X, KeyboardTarget.Y);
				else if (targetPos != null && targetTiles.Contains(targetPos.Value))
					return targetPos;
				else
					return null;
			}
		}

		public bool RenderPath {
			get {
				return renderPath;
			}
			set {
				renderPath = value;
			}
		}

		public LinkedList<Point> Path {
			get {
				return path;
			}
			set {
				path = value;
			}
		}

		public bool SmoothShadows {
			get {
				return smoothShadows;
			}
			set {
				// Turning smooth shadows off frees the shadow targets; the next Draw recreates
				// them at the new scale.
				if (!value && smoothShadows)
					UnloadShadowTargets();

				smoothShadows = value;
			}
		}

		public MidSprite MidSprite {
			get {
				return midSprite;
			}
		}

		public BasicShader BasicEffect {
			get {
				return basicEffect;
			}
		}

		/// <summary>
		/// Opacity of the full-screen FadeColor overlay Draw adds; values up to 0.002 draw nothing.
		/// </summary>
		public float Fade { get; set; }
		public Color FadeColor { get; set; }

		public RenderTarget2D LitObscureTarget {
			get {
				return litObscureTarget;
			}
		}
	}
}
