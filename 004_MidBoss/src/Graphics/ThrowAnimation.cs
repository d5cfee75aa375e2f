using System;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.GUI;
using MidBoss.Items;
using MidBoss.Graphics.Sprites;

namespace MidBoss.Graphics
{
	/// <summary>
	/// An animation that causes an entity to throw an item as an attack.
	/// </summary>
	public class ThrowAnimation : Animation
	{
		public const float DropDistanceScalar = 0.6f;

		private TimeSpan windUpDuration = TimeSpan.FromSeconds(0.3);

		private EasingFormula windUpEase = new SineEase(EaseMode.Out);

		private TimeSpan throwDuration = TimeSpan.FromSeconds(0.13);

		private EasingFormula throwEase = new ExponentialEase(4, EaseMode.Out);

		private TimeSpan reboundDuration = TimeSpan.FromSeconds(0.1);

		private EasingFormula reboundEase = new ExponentialEase(4, EaseMode.In);

		private bool ended = false;
		private int stage = 0;

		private Random random;

		private IItem item;

		private Point target;

		private double fromHeight;
		private double toHeight;

		private Vector2 direction;

		private Hop throwArc;

		private Vector2 fromPos;
		private Vector2 toPos;

		private bool wasRemoved;
		private bool wasDropped;

		/// <summary>
		/// Instantiates a new ThrowAnimation.
		/// </summary>
		/// <param name="source">The source entity, either the player or an AI.</param>
		/// <param name="target">The target tile to throw the item at.</param>
		public ThrowAnimation(IEntity source, Point target, IItem item) : base(AnimationType.Attack, source, TimeSpan.FromSeconds(-1))
		{
			this.item = item;
			this.target = target;

			random = new Galsavel.Framework.Random.MersenneTwister();
		}

		/// <summary>
		/// Applies the animation to the parent entity.
		/// </summary>
		public override void Start()
		{
			Parent.Animation = this;

			base.Start();
		}

		/// <summary>
		/// Throws the inputted item from the parent towards the target location.
		/// </summary>
		private void StartThrow()
		{
			// Skip this if the animation was canceled; the GUI will decide what to do instead.
			if (cancelled) { return; }

			// Get the active equip window, if any.
			var eqlist = (from w in Engine.GUI.Widgets
						  where w != null && w.GetType() == typeof(EquipWindow)
						  select (EquipWindow)w);
			var equipWindow = eqlist.FirstOrDefault();

			// Refresh the equip window and select this item.
			equipWindow.DeselectAllSlots();
			equipWindow.UpdateItems();
			var slot = equipWindow.GetSlotFromShortcut(item, item is Consumable, true);
			if (!slot.Selected) {
				slot.Click();
			}

			// Drop the item.
			item = equipWindow.DropItem(true, true);

			// If dropping fails, cancel the attack.
			if (item == null)
			{
				Cancel();
			}
			else
			{
				wasRemoved = true;

				// Move the item to the entity.
				item.SetPosition(Parent.Position, false, false);

				// Add the item to the parent's parent level so it doesn't disappear.
				Spawner.AddEntityToLevel(item, Parent.World);

				// Hide the item's label.
				item.HideLabel = true;

				// Determine start and end heights, to check if we're going over a tallness of 3.
				fromHeight = (Parent.Sprite != null && Parent.Sprite.Portrait != null
							  ? Parent.Sprite.Portrait.Height * 0.5 : 0);

				var target = Parent.World[this.target.X, this.target.Y].Entities
					.Where(e => e != null && e is IAttackable && e.Sprite != null && e.Sprite.Portrait != null)
					.FirstOrDefault();

				toHeight = target != null ? target.Sprite.Portrait.Height * 0.4 : 0;

				// Get start and end positions.
				fromPos = Parent.DisplayPosition;

				// If the target is over 2 tiles tall, we must aim at the bottom edge instead.
				if (toHeight >= 3)
				{
					toPos = new Vector2(this.target.X + 0.5f, this.target.Y + 0.5f);
				}
				else
				{
					item.SetPosition(new Point(this.target.X, this.target.Y), false, false);
					Item.DropItem(item, false, false, false, DropDistanceScalar);
					toPos = item.DisplayPosition;
				}

				// Get the direction and arc.
				direction = toPos - fromPos;
				throwArc = new Hop(Math.Max(2.3, direction.Length()) * 10, TimeSpan.FromSeconds(Math.Max(0.2, direction.Length() / 10)));

				// Animate the item.
				AnimateItem(TimeSpan.Zero);

				// Play a sound.
				var sound = Resources.GetSound("sound_miss");
				sound?.Play(1, 0, 0.65f + ((float)random.NextDouble() * 0.1f));
			}
		}

		/// <summary>
		/// Animates the item we're throwing around.
		/// </summary>
		/// <param name="t">Time elapsed.</param>
		private void AnimateItem(TimeSpan t)
		{
			// Determine how far we are on the arc.
			var progress = (float)Calc.Clamp(t.Divide(throwArc.Duration), 0.0, 1.0);
			throwArc.UpdateTime(t);

			var pos = Vector2.Lerp(fromPos, toPos, progress);

			item.DisplayPosition = pos;
			item.Height = Calc.Round(throwArc.Height + Calc.Lerp(fromHeight, toHeight, progress));
			item.Pivot = PivotPoint.Center;

			var flip = ((Parent.Sprite != null && Parent.Sprite.Mirrored ? (item.Sprite != null && item.Sprite.Mirrored ? 1 : -1) : (item.Sprite != null && item.Sprite.Mirrored ? -1 : 1)));

			item.Rotation = (float)Calc.Wrap(t.TotalSeconds * -18.0 * (flip), MathHelper.TwoPi);

			// Finish these calculations if the item has landed.
			if (progress >= 1)
			{
				item.Rotation = 0.0f;
				item.SetPosition(target);

				if (!item.BreaksOnThrow && !item.Returning)
				{
					// Drop the item.
					if (toHeight >= 3)
					{
						Item.DropItem(item, true, false, true, DropDistanceScalar);
					}
					else
					{
						item.DisplayPosition = toPos;

						if (item.DropSound != null)
						{
							item.DropSound.Play();
						}
					}
				}

				item.OnThrown();
				wasDropped = true;

				if (item.Animation == null && !item.BreaksOnThrow && !item.Returning)
				{
					item.HideLabel = false;
				}

				AttackEnded();
			}
		}

		/// <summary>
		/// Animates the item.
		/// </summary>
		/// <param name="elapsed">Time elapsed.</param>
		public override void Animate(TimeSpan elapsed)
		{
			base.Animate(elapsed);

			if (this.stage == 0) // Wind-up
			{
				float progress = Calc.Clamp((float)time.Divide(windUpDuration), 0, 1);
				Parent.Rotation = Calc.Lerp(0, 0.33f, windUpEase.EaseF(progress));

				// Finish the wind-up stage.
				if (progress >= 1)
				{
					this.stage = 1;
					Parent.Rotation = 0.33f;

					StartThrow();
				}
			}
			else if (this.stage == 1) // Throw
			{
				TimeSpan t = time - windUpDuration;
				float progress = Calc.Clamp((float)t.Divide(throwDuration), 0, 1);
				Parent.Rotation = Calc.Lerp(0.33f, -0.4f, throwEase.EaseF(progress));

				// Finish the throw stage.
				if (progress >= 1)
				{
					this.stage = 2;
					Parent.Rotation = -0.4f;
				}
			}
			else if (this.stage == 2) // Rebound
			{
				TimeSpan t = time - windUpDuration - throwDuration;
				float progress = Calc.Clamp((float)t.Divide(reboundDuration), 0, 1);
				Parent.Rotation = Calc.Lerp(-0.4f, 0, reboundEase.EaseF(progress));
			}

			if (this.stage >= 1 && !cancelled)
			{
				AnimateItem(time - windUpDuration);
			}
		}

		/// <summary>
		/// Ends the animation.
		/// </summary>
		private void AttackEnded()
		{
			ended = true;
			Parent.Rotation = 0.0f;
		}

		/// <summary>
		/// Cancels the animation, such as if the GUI cancels it.
		/// </summary>
		public override void Cancel()
		{
			base.Cancel();
		}

		/// <summary>
		/// Called when the animation ends.
		/// </summary>
		public override void Finish()
		{
			base.Finish();

			Parent.Rotation = 0;

			if (item == null) { return; }

			if (cancelled && !item.Returning)
			{
				item.HideLabel = false;
			}

			item.Height = 0;

			if (wasRemoved && !wasDropped)
			{
				Item.DropItem(item, true, false, true, DropDistanceScalar);
				item.SetPosition(target);
			}
		}

		/// <summary>
		/// Returns the item.
		/// </summary>
		/// <returns></returns>
		public IItem GetItem()
		{
			return item;
		}

		/// <summary>
		/// Returns a value that indicates if the animation is ending.
		/// </summary>
		public override bool Ended
		{
			get { return base.Ended && (cancelled || ended); }
		}
	}
}
