/*
 * A status effect that adds a fixed speed modifier while it is active and writes to the game log
 * when it starts and when it stops. It replaces an existing copy rather than stacking.
 * SpeedHackMod carries the same Speed Hack name as the effect.
 */
using Microsoft.Xna.Framework;
using MidBoss.Entities.Attributes;
using System;

namespace MidBoss.Entities.StatusEffects
{
	public class SpeedHack : StatusEffect
	{
		public static string BuffName { get { return name; } }

		const string name = "Speed Hack";
		const StatusStackType stacking = StatusStackType.Replace;

		public SpeedHack() : base(null, name, null, stacking, TimeSpan.FromSeconds(0.0), true, true)
		{
			
		}

		public override void Start()
		{
			base.Start();
			GUI.GameLog.Write("Speed hack engaged");
		}

		public override void Tick()
		{
			base.Tick();
		}

		public override bool End(bool possessing)
		{
			var opt = base.End(possessing);
			// The stop message is written only when the base End reports success.
			if (opt)
			{
				GUI.GameLog.Write("Speed hack stopped");
			}
			return opt;
		}

		protected override void ApplyEffects()
		{
			base.ApplyEffects();
			Target.Speed.AddModifier(new SpeedHackMod());
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();
			Target.Speed.RemoveModifier(new SpeedHackMod());
			
		}

		protected override string GetDesc()
		{
			// Example: an Intensity of 2 gives "Increases speed by 20".
			return "Increases speed by " + (Intensity * 10);
		}
	}
}

namespace MidBoss.Entities.StatusEffects
{
	public class SpeedHackMod : AttributeMod
	{
		public SpeedHackMod() : base(ModifierType.Base, SpeedHack.BuffName, 10, false)
		{
		}
	}
}
