/*
 * Provides a permanent aura buff with a range of three tiles that gives Infested to mobiles near
 * its bearer. The static helpers build its description and damage range from the bearer's melee
 * damage. Infested reads BuffSpawnChance when it decides whether to spawn maggots.
 */
namespace MidBoss.Entities.StatusEffects
{
	using System;
	using Combat;
	using Galsavel.Framework;
	
	public class Carrion : StatusEffect
	{
		const string name = "Carrion";
		const StatusStackType stacking = StatusStackType.None;
		
		
		public static int BuffAuraRange
		{
			get { return 3; }
		}
		
		/// <summary>
		/// Stored as 0.20; the description shows it with ToPercentage(0), and Infested compares
		/// rolls against it.
		/// </summary>
		public static double BuffSpawnChance
		{
			get { return 0.20; }
		}
		
		public static double MinDamageFactor
		{
			get { return 0.1; }
		}
		
		public static double MaxDamageFactor
		{
			get { return 0.2; }
		}
		
		public static string BuffName
		{
			get { return name; }
		}
		
		/// <summary>
		/// When no source is given, or includeDamage is false, the text leaves out the damage
		/// numbers.
		/// </summary>
		public static string BuffDesc(IMobile source, bool includeDamage)
		{
			if (source == null || !includeDamage)
				return "Creatures that die within " + Carrion.BuffAuraRange + " tiles of you explode, dealing AoE damage with a " + Carrion.BuffSpawnChance.ToPercentage(0) + " chance to spawn 1-3 rot maggots. If maggots are spawned they eat the corpse, leaving nothing to possess.";
			return "Creatures that die within " + Carrion.BuffAuraRange + " tiles of you explode for " + Carrion.BuffGetMinDamage(source, true) + "-" + Carrion.BuffGetMaxDamage(source, true) + " AoE " + Carrion.BuffGetDamageType() + " damage, with a " + Carrion.BuffSpawnChance.ToPercentage(0) + " chance to spawn 1-3 rot maggots. If maggots are spawned they eat the corpse, leaving nothing to possess.";
		}
		
		/// <summary>
		/// Takes the melee minimum damage times 0.1, rounded. For example, a melee range of 40–60
		/// gives 4 here and 12 from BuffGetMaxDamage. The bool argument is passed straight to
		/// MeleeAttack.
		/// </summary>
		public static int BuffGetMinDamage(IMobile source, bool obfuscated)
		{
			return Calc.Round((MeleeAttack.GetMinDamage(source, obfuscated, false) * Carrion.MinDamageFactor));
		}
		
		public static int BuffGetMaxDamage(IMobile source, bool obfuscated)
		{
			return Calc.Round((MeleeAttack.GetMaxDamage(source, obfuscated, false) * Carrion.MaxDamageFactor));
		}
		
		public static string BuffGetDamageType()
		{
			return BaseAttack.DamageTypeToString(DamageType.Physical, true);
		}
		
		/// <summary>
		/// The last argument passes BuffAuraRange as the aura radius.
		/// </summary>
		public Carrion()
			: base(null, name, "status_carrion", stacking, TimeSpan.Zero, true, true, 0, BuffAuraRange)
		{
		}
		
		
		/// <summary>
		/// Rot maggots are skipped unless the MaggotCarrion setting is on. When the bearer is the
		/// player, minions are skipped too, so the player's own minions never become infested.
		/// Non-mobiles always get null.
		/// </summary>
		protected override StatusEffect GetAuraEffect(IAttackable entity)
		{
			if (entity is RotMaggot && !Engine.Settings.MaggotCarrion)
				return null;
			
			if (this.Target.IsPlayer)
			{
				if (!(entity is IMobile) || ((IMobile)entity).IsMinion)
					return null;
				
				// The bearer is passed as the Infested source, and Infested later uses that source
				// for the explosion and the maggot spawns.
				return new Infested(this.Target);
			}
			else
			{
				if (!(entity is IMobile))
					return null;
				
				return new Infested(this.Target);
			}
		}
		
		protected override string GetDesc()
		{
			return BuffDesc(this.Target, true);
		}
	}
}
