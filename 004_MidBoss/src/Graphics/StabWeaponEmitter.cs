using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using MidBoss.Graphics.Sprites;

namespace MidBoss.Graphics
{
	/// <summary>
	/// Defines a WeaponTrailEmitter that fashions a stab swing effect for weapons.
	/// </summary>
	public class StabWeaponEmitter : WeaponTrailEmitter
	{
		protected void SetProperties()
		{
			Scale2D = new Vector2(1.0f, 0.67f);
		}

		/// <summary>
		/// Instantiates a new StabWeaponEmitter.
		/// </summary>
		/// <param name="source">The source entity.</param>
		/// <param name="target">The target entity.</param>
		public StabWeaponEmitter(IEntity source, IEntity target)
			: base(source, target, (AnimatedTexture)Resources.GetTexture("particle_stab"), 0.1f)
		{
			SetProperties();
		}

		/// <summary>
		/// Instantiates a new StabWeaponEmitter.
		/// </summary>
		/// <param name="target">The target entity to overlap.</param>
		/// <param name="direction">The direction from the target the particle was sent.</param>
		public StabWeaponEmitter(IEntity target, Vector3 direction)
			: base(target, direction, (AnimatedTexture)Resources.GetTexture("particle_stab"), 0.1f)
		{
			SetProperties();
		}

		/// <summary>
		/// Instantiates a new StabWeaponEmitter.
		/// </summary>
		public StabWeaponEmitter(Vector3D position, Vector3 direction)
			: base(position, direction, (AnimatedTexture)Resources.GetTexture("particle_stab"), 0.1f)
		{
			SetProperties();
		}

		/// <summary>
		/// Creates the spark emitters for when this effect hits an entity.
		/// </summary>
		public override IEnumerable<IEmitter> CreateHitSparkEmitters()
		{
			switch (HitSparkType)
			{
				default:
					yield break;
				case HitSparkType.Bladed:
					yield return new HitSlashEmitter(Position, GetHitSparkRotation()) { Size = 0.75f };
					yield return new HitSparkEmitter(Position);
					yield break;
				case HitSparkType.Blunt:
					break;
			}

			yield return new HitSmashEmitter(Position, direction, CriticalHit);
			yield return new HitSparkEmitter(Position);
		}
	}
}
