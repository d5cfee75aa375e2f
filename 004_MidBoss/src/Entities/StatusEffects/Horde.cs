/*
 * Provides a stacking buff that raises Violence for each friendly undead mobile around its bearer.
 * Each Tick first removes the previous modifier and then adds one HordeMod for every matching
 * mobile. ApplyEffects runs a Tick at once, so the bonus exists before the first scheduled tick.
 */
namespace MidBoss.Entities.StatusEffects
{
	using System;
	using Entities;
	using Entities.Attributes;
	
	public class Horde : StatusEffect
	{
		const string name = "Horde";
		const StatusStackType stacking = StatusStackType.Intensity;
		
		
		public static string BuffName
		{
			get { return name; }
		}
		
		public static string BuffDesc
		{
			get
			{
				return "" + Horde.Multiplier.ToPercentage(2, true) + " Violence for every allied undead in sight.";
			}
		}
		
		public static double Multiplier
		{
			get { return 0.1; }
		}
		
		
		public Horde()
			: base(null, name, "status_horde", stacking, TimeSpan.Zero, true)
		{
		}
		
		
		/// <summary>
		/// Calling Tick here fills in the modifiers immediately instead of waiting for the next
		/// tick.
		/// </summary>
		protected override void ApplyEffects()
		{
			base.ApplyEffects();
			this.Tick();
		}
		protected override void RemoveEffects()
		{
			base.RemoveEffects();
			
			if (this.Target != null && this.Target.Violence != null)
			{
				// Looks up the HordeMod by type and removes that modifier when one is present.
				var m = this.Target.Violence.GetModifier<HordeMod>();
				if (m != null)
					this.Target.Violence.RemoveModifier(m);
			}
		}
		
		public override void Tick()
		{
			base.Tick();
			
			// The old modifier is cleared first, so the count matches the current surroundings
			// instead of growing on every tick.
			this.RemoveEffects();
			
			var t = this.Target;
			
			if (t != null && t.World != null && t.Violence != null)
			{
				foreach (var mobile in t.World.GetMobilesAround(t))
				{
					// Only mobiles with the Undead flag that Mobile.IsFriendly accepts are
					// counted. For example, three allied ghouls add three HordeMod entries of 0.1
					// each.
					if (mobile.Type.HasFlag(CreatureType.Undead) && Mobile.IsFriendly(mobile, t))
					{
						t.Violence.AddModifier(new HordeMod());
					}
				}
			}
		}
		
		protected override string GetDesc()
		{
			if (this.Target != null && this.Target.Violence != null)
			{
				// Shows the multiplier of the HordeMod found by type, and falls back to the
				// generic text when there is none.
				var m = this.Target.Violence.GetModifier<HordeMod>();
				if (m != null)
					return string.Format("{0} Violence from nearby allied undead.", m.Multiplier.ToPercentage(0, true));
			}
			
			return BuffDesc;
		}
	}
	
	public class HordeMod : AttributeMod
	{
		/// <summary>
		/// Sets a Base modifier named after the buff, carrying Horde.Multiplier (0.1).
		/// </summary>
		public HordeMod()
			: base(ModifierType.Base, Horde.BuffName, Horde.Multiplier, true, 3)
		{
		}
	}
}
