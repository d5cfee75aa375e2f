/*
 * Effect with an optional Matrix that can be set or cleared to null.
 */
using Microsoft.Xna.Framework;
using System;

namespace MidBoss.Graphics
{
	public interface ITransformableEffect
	{
		Nullable<Matrix> Matrix { get; set; }
	}

}
