/*
 * Callback reporting a finished Animation and whether it was cancelled.
 */
using System;

namespace MidBoss.Graphics {
	public delegate void AnimationFinishedHandler(Animation anim, Boolean cancelled);
}
