/*
 * Plays a maggot spawn: an egg flies from the middle of the source entity to the centre of the
 * spawn tile. When the egg lands, a splat sound, an acid burst and the spawn action itself run.
 * The spawned entity then fades in over 0.15 s with a nausea effect. Start must run before
 * Animate, because it creates the egg emitter and sets the duration.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using MidBoss.Entities;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
	public class SpawnMaggotAnimation : Animation
	{
		EggEmitter eggEmitter;
		AcidExploEmitter acidEmitter;
		Vector3D target;
		Combat.SpawnAction spawn;
		IEntity spawnedEntity;
		TimeSpan fadeTime = TimeSpan.FromSeconds(0.15);

		public SpawnMaggotAnimation(IEntity source, Combat.SpawnAction spawn)
			: base(AnimationType.Scaled, source, TimeSpan.Zero)
		{
			this.spawn = spawn;
			this.spawn._IsNext = true;
		}

		public override void Animate(TimeSpan elapsed)
		{
			base.Animate(elapsed);

			// The egg emitter reaching zero particles marks the landing. The null check on
			// acidEmitter makes this block run once.
			if (eggEmitter.Count == 0 && acidEmitter == null)
			{
				var snd = Resources.GetSound("sound_splat");
				if (snd != null)
					snd.Play();

				acidEmitter = new AcidExploEmitter(target);
				acidEmitter.Start();

				spawn.Start();
				if (spawn.SpawnedEntity != null)
				{
					spawnedEntity = spawn.SpawnedEntity;
					spawnedEntity.Alpha = 0;

					var nausea = new NauseaEmitter(spawnedEntity, BlendState.Additive);
					nausea.EmitDuration = TimeSpan.FromSeconds(2);
					nausea.Start();
				}
			}

			if (acidEmitter != null && spawnedEntity != null)
			{
				// Alpha rises from 0 to 1 after the egg's flight. For example, 0.075 s after
				// landing it is 0.5.
				spawnedEntity.Alpha = Calc.Clamp((float)(time - eggEmitter.EggDuration).Divide(fadeTime),
					0f, 1f);
			}
		}

		public override void Start()
		{
			var start = Renderer.EntityToWorld(Parent);
			start.Y += Renderer.EntityWorldHeight(Parent) * 0.5;

			var pos = spawn.GetSpawnLocation;
			// Adding 0.5 centres the target in the tile, with the tile's Y mapped to world Z.
			target = new Vector3D(pos.X + 0.5f, 0, pos.Y + 0.5f);
			eggEmitter = new EggEmitter(start, target);
			// This is set before base.Start so the animation lasts for the egg flight plus the
			// fade.
			duration = eggEmitter.EggDuration + fadeTime;

			base.Start();

			if (cancelled)
				return;

			eggEmitter.Start();
		}
	}
}
