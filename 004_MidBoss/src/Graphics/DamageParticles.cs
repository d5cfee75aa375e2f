/*
 * Keeps a list of short-lived floating text particles, for damage numbers and for proc, status and
 * reroll labels, and draws them each frame. All the Add overloads lead into one private method,
 * which skips any particle whose tile is not lit for the player and stamps each new one with the
 * current real time. Render works out each particle's age from that stamp and removes the ones
 * past their lifetime. It eases the rest upward, holds them, then fades them out. Render draws
 * nothing until a renderer is set.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework.Xna;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using System.Linq;
using TextureFontLib;

namespace MidBoss.Graphics
{
	public class DamageParticles
	{
		/// <summary>
		/// The phases run in order: rise over leadTime, hold for stayTime, then fade over fadeTime.
		/// </summary>
		private static readonly TimeSpan leadTime = TimeSpan.FromSeconds(0.33);
		private static readonly TimeSpan stayTime = TimeSpan.FromSeconds(0.25);
		private static readonly TimeSpan fadeTime = TimeSpan.FromSeconds(0.2);

		/// <summary>
		/// 0.33 + 0.25 + 0.2 = 0.78 s; Render removes a particle once its age reaches this.
		/// </summary>
		private static readonly TimeSpan totalTime = leadTime + stayTime + fadeTime;

		private const int floatHeight = 22;

		private static EasingFormula floatEase = new BackEase(1.0);
		private static EasingFormula textFloatEase = new CircleEase();
		private static EasingFormula fadeEase = new QuadraticEase(EaseMode.Out);

		private Renderer renderer;
		private TextureFont proc, small, medium, large;
		private List<DamageParticle> particles;

		public DamageParticles(Renderer renderer, TextureFont small, TextureFont medium, TextureFont large, TextureFont proc)
		{
			this.renderer = renderer;
			this.small = small;
			this.medium = medium;
			this.large = large;
			this.proc = proc;
			particles = new List<DamageParticle>();
		}

		/// <summary>
		/// Zero or negative damage makes no particle.
		/// </summary>
		public void Add(int damage, DamageColor color, Vector2 worldPos, int height)
		{
			if (damage > 0)
			{
				Add(damage, damage.ToStringInvariant(), color, worldPos, height, DamageParticleType.Damage);
			}
		}

		public void AddStatus(string text, IEntity entity)
		{
			if (!Engine.ShowProcDebuffParticles)
				return;
			// Half the portrait height lifts the label toward the sprite's middle; it is 0 with no
			// entity, sprite or portrait. The 0.5 offsets centre the label on the entity's tile.
			int height = entity != null && entity.Sprite != null && entity.Sprite.Portrait != null ? entity.Sprite.Portrait.Height / 2 : 0;
			Add(text, entity != null ? new Vector2(entity.Position.X + 0.5f, entity.Position.Y + 0.5f) : Vector2.Zero, height, DamageParticleType.Status);
		}

		public void Add(string text, IEntity entity, bool isReroll = false)
		{
			if (!Engine.ShowProcDebuffParticles)
				return;
			int height = entity != null && entity.Sprite != null && entity.Sprite.Portrait != null ? entity.Sprite.Portrait.Height / 2 : 0;
			Add(text, entity != null ? new Vector2(entity.Position.X + 0.5f, entity.Position.Y + 0.5f) : Vector2.Zero, height, DamageParticleType.Proc);
			if (isReroll)
				Add("Reroll", entity != null ? entity.DisplayPosition : Vector2.Zero, height, DamageParticleType.Reroll);
		}

		private void Add(string text, Vector2 worldPos, int height, DamageParticleType type)
		{
			Add(0, text, DamageColor.Health, worldPos, height, type);
		}

		private void Add(int damage, string text, DamageColor color, Vector2 worldPos, int height, DamageParticleType type = DamageParticleType.Damage)
		{
			// A particle is added only if the floored tile under worldPos is among the player's
			// lit tiles; with no player, mobile or world, nothing is added.
			if (Engine.Player == null || Engine.Player.Mobile == null || Engine.Player.Mobile.World == null || !Engine.Player.Mobile.World.LitTiles.Contains(new Point((int)Calc.Floor(worldPos.X), (int)Calc.Floor(worldPos.Y))))
				return;
			particles.Add(new DamageParticle(damage, text, color, worldPos, height - 14)
			{ Time = Timing.RealTime, Type = type });
			if (particles[particles.Count - 1].Type != DamageParticleType.Damage)
			{
				// Text particles sit floatHeight + 4 lower than damage ones: a height of 40 gives
				// 40 - 22 - 4 = 14, against 40 - 14 = 26 for damage.
				particles[particles.Count - 1].Height = height - floatHeight - 4;
				if (particles[particles.Count - 1].Type == DamageParticleType.Reroll)
					particles[particles.Count - 1].Time += TimeSpan.FromSeconds(0.125);
			}
		}

		public void Render(SpriteBatch batch)
		{
			if (renderer == null)
				return;
			batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
			// Sorting by X + Y draws particles further along the diagonal later, so they land on
			// top; ties go by time, so newer text covers older.
			foreach (DamageParticle particle in particles.OrderBy(p => p.WorldPosition.X + p.WorldPosition.Y).ThenBy(p => p.Time).SafeEnumerate())
			{
				var dt = Timing.RealTime - particle.Time;
				if (dt >= totalTime)
				{
					particles.Remove(particle);
					continue;
				}
				var opacity = 1.0f;
				var pos = renderer.WorldToScreen(new Vector3D(particle.WorldPosition.X, 0, particle.WorldPosition.Y));
				pos.Y -= particle.Height;
				if (particle.Type == DamageParticleType.Damage)
				{
					if (dt < leadTime)
					{
						// The eased fraction of leadTime scales floatHeight and is floored to
						// whole pixels.
						float yOffset = (float)Math.Floor(floatEase.EaseF(dt.Divide(leadTime)) * floatHeight);
						pos.Y -= yOffset;
					}
					else
					{
						// Stay put for a moment.
						dt -= leadTime;
						pos.Y -= floatHeight;
						if (dt > stayTime)
						{
							dt -= stayTime;
							// dt now counts from the start of the fade; Min keeps opacity from
							// dropping below zero.
							opacity = 1.0f - Math.Min(1f, fadeEase.EaseF(dt.Divide(fadeTime)));
						}
					}

					// Check bounds:
					// < 10: Small
					// < 50: Medium
					// Else: Large.
					TextureFont font;
					// Damage of 7 uses small, 42 uses medium, and 50 or more uses large.
					if (particle.Damage < 10)
						font = small;
					else if (particle.Damage < 50)
						font = medium;
					else
						font = large;
					// Now set color:
					Color color;
					int extraLines;
					switch (particle.Color)
					{
						case DamageColor.ManaGain: // Mana.
							color = Engine.Colors.ManaGain;
							// Mana gains move down two scaled large-font lines and healing moves
							// down one: with a LineSize of 20 that is 32 or 16 pixels, so they
							// clear the damage text.
							extraLines = large.LineSize * 8 / 10 * 2;
							break;
						case DamageColor.Healing: // Health.
							color = Engine.Colors.Healing;
							extraLines = large.LineSize * 8 / 10;
							break;
						case DamageColor.Health: // Damage to Health by default.
						default:
							color = Engine.Colors.HealthDamage;
							extraLines = 0;
							break;
					}

					// Draw the text.
					int x = (int)pos.X;
					int y = (int)pos.Y;
					string text = particle.Text;
					var width = font.CalcWidth(text);
					if (dt >= TimeSpan.Zero)
						font.DrawString(batch, text, new Vector2(x - width / 2, y - font.LineSize / 2 + extraLines), color * opacity);
				}
				else
				{
					// Other Calcs
					TextureFont font = proc;
					if (dt < leadTime)
					{
						float yOffset = (float)Math.Floor(textFloatEase.EaseF(dt.Divide(leadTime)) * floatHeight);
						pos.Y -= yOffset;
					}
					else
					{
						// Stay put for a moment.
						dt -= leadTime;
						pos.Y -= floatHeight;
						if (dt > stayTime)
						{
							dt -= stayTime;
							opacity = 1.0f - Math.Min(1f, fadeEase.EaseF(dt.Divide(fadeTime)));
						}
					}
					int extraLines;
					if (particle.Type == DamageParticleType.Reroll)
					{
						// Reroll text sits 0.7 lines below proc text and status text 0.7 lines
						// above it.
						extraLines = font.LineSize * 7 / 10;
					}
					else if (particle.Type == DamageParticleType.Status)
					{
						extraLines = -font.LineSize * 7 / 10;
					}
					else
						extraLines = 0;

					Color color = particle.Type == DamageParticleType.Status ? Engine.Colors.StatusText : Engine.Colors.ProcText;

					// Draw the text.
					int x = (int)pos.X;
					int y = (int)pos.Y;
					string text = particle.Text;
					var width = font.CalcWidth(text);
					// A negative age, which only a delayed reroll has, keeps the text hidden.
					if (dt >= TimeSpan.Zero)
						font.DrawString(batch, text, new Vector2(x - width / 2, y - font.LineSize / 2 + extraLines), color * opacity);
				}
			}
			batch.End();
		}

		public Renderer Renderer
		{
			get { return this.renderer; }
			set { this.renderer = value; }
		}
	}
}
