/*
 * Runs game logic at a fixed time step on top of variable-length updates by keeping an accumulator
 * of unprocessed time. Update moves Timing's real and game clocks, calls Step once per whole step
 * owed, then passes the leftover fraction to Interpolate. Start sets the baseline time and runs
 * one step; Timing's durations are cleared on Stop and cleaned up after each Draw.
 */
using System;
using Galsavel.Framework.Time;

namespace Galsavel.Framework.Xna
{
	/// <summary>
	/// Adds a time step to the game mode.
	/// </summary>
	public class SteppedGameMode : GameMode
	{
		/// <summary>
		/// Length, in time, of one fixed step.
		/// </summary>
		protected TimeSpan timeStep;
		
		/// <summary>
		/// The maximum amount of time processed per update. If value is zero, no limit is placed.
		/// </summary>
		protected TimeSpan maxStep;
		
		TimeSpan lastTime;
		TimeSpan accumulator;

		/// <summary>
		/// Whole ticks: 10,000,000 / 60 = 166,666 ticks, about 16.67 ms.
		/// </summary>
		private static TimeSpan defaultTimeStep = TimeSpan.FromTicks(TimeSpan.FromSeconds(1).Ticks / 60);
		
		public SteppedGameMode(GameManager manager) : this(DefaultTimeStep, manager, TimeSpan.Zero) { }
		public SteppedGameMode(TimeSpan timeStep, GameManager manager) : this(timeStep, manager, TimeSpan.Zero) { }
		
		/// <summary>
		/// Scales real elapsed time before clamping and accumulating; 0.5 runs game time at half
		/// speed.
		/// </summary>
		protected float timeScalar = 1f;
		public SteppedGameMode(TimeSpan timeStep, GameManager manager, TimeSpan maxStep) : base(manager)
		{
			this.timeStep = timeStep;
			this.maxStep = maxStep;
		}
		
		public override void Update(TimeSpan totalGameTime)
		{
			Timing.SetRealTime(totalGameTime);

			// Current accumulated gameTime
			TimeSpan curGameTime = Timing.GameTime;
			
			TimeSpan step = (totalGameTime - lastTime).Multiply(timeScalar);

			if (maxStep > TimeSpan.Zero && step > maxStep)
				step = maxStep;
			
			lastTime = totalGameTime;
			accumulator += step;

			// Rewinds game time by the unprocessed remainder so each Step lands on a whole step.
			// With a 16.67 ms step, 5 ms carried over and a 30 ms frame, the accumulator reaches
			// 35 ms, two steps run, and about 1.67 ms remains, so Interpolate gets about 0.1.
			Timing.SetGameTime(curGameTime + step - accumulator);

			while (accumulator >= timeStep)
			{
				Timing.SetGameTime(Timing.GameTime + timeStep);
				Step(Timing.GameTime);

				accumulator -= timeStep;
			}

			Interpolate((float)(accumulator.Divide(timeStep)));
			
			// Game time ends at the full frame advance, whatever remains in the accumulator.
			Timing.SetGameTime(curGameTime + step);
		}

		protected virtual void Step(TimeSpan totalGameTime) { }

		protected virtual void Interpolate(float alpha) { }

		public override void Start(TimeSpan totalGameTime)
		{
			lastTime = totalGameTime;
			
			Timing.SetRealTime(totalGameTime);
			Timing.SetGameTime(totalGameTime);

			base.Start(totalGameTime);

			Step(Timing.GameTime);
		}

		public override void Stop()
		{
			base.Stop();
			
			Timing.Clear();
		}

		public override void Draw(TimeSpan totalGameTime)
		{
			base.Draw(totalGameTime);

			Timing.CleanUp();
		}

		public static TimeSpan DefaultTimeStep
		{
			get
			{
				return defaultTimeStep;
			}
		}
	}
}
