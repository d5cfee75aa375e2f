namespace MidBoss.Entities.StatusEffects
{
	using System;
	using Combat;

	/// <summary>
	/// Horns instead of weapons: while a hand is empty, physical melee hits deal more damage the larger the body.
	/// </summary>
	public class Gore : StatusEffect
	{
		const string name = "Gore";
		const StatusStackType stacking = StatusStackType.None;

		public static string BuffName
		{
			get { return name; }
		}

		public static string BuffDesc
		{
			get { return "While a hand is empty, melee attacks gore for bonus physical damage that grows with size."; }
		}

		public Gore()
			: base(null, name, "status_gore", stacking, TimeSpan.Zero, true, true)
		{
		}

		/// <summary>
		/// The damage bonus of goring for a body of the given size.
		/// </summary>
		public static double GetMultiplierFromSize(EntitySize size)
		{
			switch (size)
			{
				case EntitySize.Tiny:
					return 0.05;
				case EntitySize.Small:
					return 0.10;
				case EntitySize.Large:
					return 0.25;
				case EntitySize.Huge:
					return 0.35;
				default:
					return 0.15;
			}
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public override double GetDamageMultiplier(IAttackable victim, DamageType damageType, bool critical, bool isProc, bool isRanged)
		{
			if (Target == null || damageType != DamageType.Physical || isProc || isRanged)
				return 0;
			return GetMultiplierFromSize(Target.Size);
		}
	}
}
