using System;
using Galsavel.Framework;
using MidBoss.Items;

namespace MidBoss.Graphics
{
	/// <summary>
	/// An item tossed to the floor: it hops up and lands, then the drop sounds play.
	/// </summary>
	public class DropAnimation : Animation
	{
		public const double BaseHeight = 16;

		private readonly IItem item;
		private readonly double height;
		private Hop hop;

		public DropAnimation(IItem item, double heightScalar)
			: base(AnimationType.Other, item, TimeSpan.FromSeconds(0.3))
		{
			this.item = item;
			height = BaseHeight * heightScalar;
			PlayDropSound = true;
			PlayItemSound = true;
		}

		/// <summary>
		/// Play the generic sound of something hitting the floor.
		/// </summary>
		public bool PlayDropSound { get; set; }

		/// <summary>
		/// Play the item's own drop sound.
		/// </summary>
		public bool PlayItemSound { get; set; }

		public override void Start()
		{
			base.Start();
			hop = new Hop(height, Duration);
		}

		public override void Animate(TimeSpan elapsed)
		{
			base.Animate(elapsed);
			hop.Update(elapsed);
			Parent.Height = Calc.Floor(hop.Height);
		}

		public override void Finish()
		{
			base.Finish();
			Parent.Height = 0;

			if (PlayDropSound)
				Resources.GetSound("sound_drop")?.Play();
			if (PlayItemSound)
				item.DropSound?.Play();
		}
	}
}
