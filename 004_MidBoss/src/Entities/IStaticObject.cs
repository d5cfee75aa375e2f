/*
 * Extends IEntity with two flags: whether the object blocks movement and whether it must be
 * reachable.
 */
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using System;
using MidBoss.Graphics.Sprites;
using MidBoss.Graphics;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Entities
{
	public interface IStaticObject : IEntity
	{
		Boolean BlocksMovement { get; }
		Boolean MustBeReachable { get; }
	}
}
