/*
 * Specializes the weapon-trail effect for slashing attacks, with a side variant and an overhead
 * variant. Each constructor passes a vertical direction limit of 0 for overhead swings and 0.1
 * otherwise. SetProperties then sets the offset and squash for the chosen variant.
 * CreateHitSparkEmitters turns the hit spark type into impact effects at the emitter's position.
 * Each impact effect is either a rotated slash mark or a smash-star burst, and each is followed by
 * a generic spark emitter.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.IO;
using Galsavel.Framework.Collections;
using Galsavel.Framework.Easing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Entities;
using MidBoss.Graphics.Sprites;

namespace MidBoss.Graphics
{
	public class SlashWeaponEmitter : WeaponTrailEmitter
	{
		/// <summary>
		/// Overhead swings are raised by 24 and squashed to half width. Side swings are squashed to
		/// half height and leave HeightOffset unchanged.
		/// </summary>
		protected void SetProperties(bool overhead)
		{
			Overhead = overhead;

			if (overhead)
			{
				HeightOffset = 24;
				Scale2D = new Vector2(0.5f, 1);
				DistanceScalar = 0.5f;
			}
			else
			{
				Scale2D = new Vector2(1, 0.5f);
				DistanceScalar = 0.7f;
			}
		}

		public SlashWeaponEmitter(IEntity source, IEntity target, bool overhead = false)
			: base(source, target, (AnimatedTexture)Resources.GetTexture("particle_slash"), overhead ? 0 : 0.1f)
		{
			SetProperties(overhead);
		}

		public SlashWeaponEmitter(IEntity target, Vector3 direction, bool overhead)
			: base(target, direction, (AnimatedTexture)Resources.GetTexture("particle_slash"), overhead ? 0 : 0.1f)
		{
			SetProperties(overhead);
		}

		public SlashWeaponEmitter(Vector3D position, Vector3 direction, bool overhead)
			: base(position, direction, (AnimatedTexture)Resources.GetTexture("particle_slash"), overhead ? 0 : 0.1f)
		{
			SetProperties(overhead);
		}

		public override IEnumerable<IEmitter> CreateHitSparkEmitters()
		{
			if (Overhead)
			{
				switch (HitSparkType)
				{
					case HitSparkType.Bladed:
						// The overhead slash mark is turned a quarter turn, and its angle is
						// computed as if squashed to 0.15 width to match a vertical stroke.
						yield return new HitSlashEmitter(Position, GetHitSparkRotation((float)Math.PI * 0.5f, true,
							new Vector2(0.15f, 1)));
						yield return new HitSparkEmitter(Position);
						yield break;

					case HitSparkType.Blunt:
						yield return new HitSmashEmitter(Position, direction, CriticalHit);
						yield return new HitSparkEmitter(Position);
						yield break;
				}

				// Spark types other than Bladed and Blunt yield no emitters.
				yield break;
			}

			switch (HitSparkType)
			{
				case HitSparkType.Bladed:
					yield return new HitSlashEmitter(Position, GetHitSparkRotation((float)Math.PI * 0.5f, false));
					yield return new HitSparkEmitter(Position);
					break;

				case HitSparkType.Blunt:
					yield return new HitSmashEmitter(Position, direction, CriticalHit);
					yield return new HitSparkEmitter(Position);
					break;
			}
		}

		public bool Overhead { get; set; }
	}
}
