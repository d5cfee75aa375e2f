/*
 * Shakes the parent for the full 0.5 s while the animation plays. On finish it plays an expel
 * sound and shakes again for half that, 0.25 s. A cancelled animation skips both.
 */
using Galsavel.Framework;
using MidBoss.Entities;
using System;

namespace MidBoss.Graphics
{
	public class BroodMotherAnimation: Animation
	{
		public BroodMotherAnimation(IEntity source):
			base(AnimationType.Scaled, source, TimeSpan.FromSeconds(0.5))
		{
		}

		public override void Start()
		{
			base.Start();
			if(cancelled)
				return;
			Parent.Shake(3f, Duration, true, true);
		}
		public override void Finish()
		{
			base.Finish();
			if(cancelled)
				return;
			Resources.GetSound("sound_slurp_expel")?.Play();
			Parent.Shake(3f, Duration.Divide(2), false, true);
		}
	}
}
