/*
 * Reuses the attached animated-particle behaviour with an electric texture and additive blending,
 * emitting about every 17 milliseconds for the given duration.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public class ElectricEmitter : InfestedEmitter
	{
		public ElectricEmitter(IEntity target, TimeSpan duration)
			: base(target, Resources.GetTexture("particle_electric_current"), BlendState.Additive)
		{
			this.EmitInterval = TimeSpan.FromSeconds(0.017);
			this.EmitDuration = duration;
		}
	}
}
