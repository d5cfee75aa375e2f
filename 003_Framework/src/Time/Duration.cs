using System;
using Galsavel.Framework.Easing;

namespace Galsavel.Framework.Time
{
    /// <summary>
    /// A representation of elapsed time, relative to a specified duration,
    /// written as a percentage (0-1).
    /// </summary>
    public class Duration
	{
		private TimeSpan len;
		private TimeSpan elapsed;

		private IEasing ease;

		private float cachedProgress;
		private float cachedModifier;
		/// <summary>
		/// Every mutator sets this flag, so Progress and Modifier are recalculated lazily on the
		/// next read instead of on every time change.
		/// </summary>
		private bool isDirty;

		/// <summary>
		/// Triggered when the <see cref="Duration"/> value changes.
		/// </summary>
		public event EaseValueDelegate OnChange;

		/// <summary>
		/// Triggered when the <see cref="Duration"/> has completed.
		/// </summary>
		public event DurationEndHandler OnEnd;
		
        /// <summary>
        /// Constructs a new duration.
        /// </summary>
        /// <param name="length">The overall length of the duration.</param>
        /// <param name="ease">An optional easing clamp.</param>
		/// <param name="elapsed">The starting amount of time already elapsed.</param>
        /// <param name="onChange">An optional change callback to be added.</param>
        /// <param name="onEnd">An optional end callback to be added.</param>
        public Duration(TimeSpan length, IEasing ease = null, TimeSpan? elapsed = null, EaseValueDelegate onChange = null, DurationEndHandler onEnd = null)
		{
			this.len = length;
			this.ease = ease;

			if (onChange != null)
				this.OnChange += onChange;

			if (onEnd != null)
				this.OnEnd += onEnd;
			
			// When no starting time is given, elapsed keeps its default of zero.
			if (elapsed != null)
				this.elapsed = elapsed.Value;

			this.cachedProgress = 0f;
			this.cachedModifier = 0f;
			this.isDirty = true;
		}

		/// <summary>
        /// Constructs a new duration.
        /// </summary>
        /// <param name="from">The time to start at.</param>
        /// <param name="length">The overall length of the duration.</param>
        /// <param name="ease">An optional easing clamp.</param>
        /// <param name="callback">An optional callback to add.</param>
		[Obsolete("Use Duration(TimeSpan, IEasing, TimeSpan, EaseValueDelegate, DurationEndHandler) instead.")]
        public Duration(TimeSpan from, TimeSpan length, IEasing ease = null, EaseValueDelegate callback = null)
        {
            this.len = length;
            this.ease = ease;

            if (callback != null)
                this.OnChange += callback;
            
            elapsed = TimeSpan.Zero;
            cachedProgress = 0f;
            cachedModifier = 0f;
            isDirty = true;
        }

		/// <summary>
		/// Sets the current time of the duration, adjusting it to suit.
		/// </summary>
		/// <param name="time">The time to set the duration as.</param>
		[Obsolete("This function does nothing.")]
		public void SetTime(TimeSpan time)
		{
			this.isDirty = true;

			if (OnChange != null)
				OnChange(this);

			if (Ended && OnEnd != null)
				OnEnd(this);
		}
		
		/// <summary>
		/// Sets the amount of time that has currently elapsed. Alters the progress percentage accordingly.
		/// </summary>
		/// <param name="elapsed">The time to set as elapsed.</param>
		public void SetElapsed(TimeSpan elapsed)
		{
			this.elapsed = elapsed;
			this.isDirty = true;

			// The dirty flag is set before the handlers run, so a handler that reads Progress sees
			// the new value. OnChange always fires before OnEnd.
			if (OnChange != null)
				OnChange(this);

			// OnEnd fires on every call while elapsed is at or past the length, not just the first
			// time it crosses.
			if (Ended && OnEnd != null)
				OnEnd(this);
		}

		/// <summary>
		/// Adds a given amount of elapsed time.
		/// </summary>
		/// <param name="elapsed">The amount of elapsed time to add.</param>
		public void AddTime(TimeSpan elapsed)
		{
			// Elapsed is not capped at the length, so later additions keep Ended true and Progress
			// at 1.
			this.elapsed += elapsed;
			this.isDirty = true;

			if (OnChange != null)
				OnChange(this);

			if (Ended && OnEnd != null)
				OnEnd(this);
		}

		/// <summary>
		/// Sets the time to start at.
		/// </summary>
		/// <param name="from">The time to start at.</param>
		[Obsolete("This function does nothing.")]
		public void SetFrom(TimeSpan from)
		{
			this.isDirty = true;

			if (OnChange != null)
				OnChange(this);

			if (Ended && OnEnd != null)
				OnEnd(this);
		}

		/// <summary>
		/// Sets the length of the duration.
		/// </summary>
		/// <param name="length">The length to set.</param>
		public void SetLength(TimeSpan length)
		{
			this.len = length;
			this.isDirty = true;

			if (OnChange != null)
				OnChange(this);

			if (Ended && OnEnd != null)
				OnEnd(this);
		}

		/// <summary>
		/// Progress is elapsed over length in ticks, clamped to 0..1. For example, 1.5 s of 3 s
		/// gives 0.5, and 4 s of 3 s gives 1. Modifier is the eased progress, or the progress
		/// itself when there is no easing.
		/// </summary>
		private void RefreshValues()
		{
			cachedProgress = Calc.Clamp((float)elapsed.Ticks / len.Ticks, 0f, 1f);

			if (ease != null)
                cachedModifier = ease.EaseF(cachedProgress);
			else
				cachedModifier = cachedProgress;

			isDirty = false;
		}

		/// <summary>
		/// The total currently elapsed time.
		/// </summary>
        public TimeSpan Elapsed
		{
			get
			{
				return elapsed;
			}
		}
		
		/// <summary>
		/// The time to count from.
		/// </summary>
		[Obsolete]
		public TimeSpan From
		{
			get
			{
				return TimeSpan.Zero;
			}
		}
		
		/// <summary>
		/// The overall length of the duration.
		/// </summary>
		public TimeSpan Length
		{
			get
			{
				return len;
			}
		}

		/// <summary>
		/// The easing formula determines the modifier, but does not change the progress.
		/// </summary>
		public IEasing EasingFormula
		{
			get
			{
				return ease;
			}
			set
			{
				ease = value;
				// Changing the easing affects only Modifier, and it raises no events.
				isDirty = true;
			}
		}
		
		/// <summary>
		/// Whether or not the duration has completed.
		/// </summary>
		public bool Ended
		{
			get
			{
				return elapsed >= len;
			}
		}

		/// <summary>
		/// The progress value of the duration, 0 being at the start and 1 being at the end.
		/// </summary>
		public float Progress
		{
			get
			{
				if (isDirty)
					RefreshValues();

				return cachedProgress;
			}
		}

		/// <summary>
		/// The easing modifier.
		/// </summary>
		public float Modifier
		{
			get
			{
				if (isDirty)
					RefreshValues();

				return cachedModifier;
			}
		}
	}
}
