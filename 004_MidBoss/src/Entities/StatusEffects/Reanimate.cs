/*
 * A status effect that may cancel its target's death when it would die. It then plays a death
 * animation, a pause and a rise, and afterwards restores part of the target's health. Both the
 * chance and the health share are doubled for the player when the player has the Bone Armor unique
 * bonus.
 */
namespace MidBoss.Entities.StatusEffects
{
	using System;
	using System.Collections.Generic;
	using Combat;
	using Graphics;
	using GUI;
	using Items;

	/// <summary>
	/// An undead body may rise again when it dies. Worn by the player, Bone Armor doubles the chance and the health
	/// it rises with.
	/// </summary>
	public class Reanimate : StatusEffect
	{
		const string name = "Reanimate";
		const StatusStackType stacking = StatusStackType.None;

		public const double Chance = 0.25;
		public const double HealthFraction = 0.25;

		public static string BuffName
		{
			get { return name; }
		}

		public static string BuffDesc
		{
			get { return Chance.ToPercentage(0) + " chance to reanimate upon death with " + HealthFraction.ToPercentage(0) + " health."; }
		}

		public Reanimate()
			: base(null, name, "status_reanimate", stacking, TimeSpan.Zero, true, true)
		{
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public override void OnDyingEffects(ref bool cancelDeath, IMobile source, IEnumerable<IEntity> allSources = null)
		{
			// When another effect has already cancelled the death, no roll is made.
			if (Target == null || cancelDeath)
				return;

			double scale = Target.IsPlayer && Engine.Player != null && Engine.Player.HasUniqueBonus(UniqueBonusType.BoneArmor) ? 2 : 1;
			// With a scale of 1, a roll of 0.3 fails against 0.25. With Bone Armor the limit is
			// 0.5, so the same roll succeeds.
			if (Target.Random.NextDouble() >= Chance * scale)
				return;

			cancelDeath = true;
			var mobile = Target;

			var dieAction = new AnimationAction(mobile, new DeathAnimation(mobile, Entity.GetDamageDirection(mobile, source)) { DespawnOnFinish = false });
			dieAction.Next = new PauseAction(mobile, TimeSpan.FromSeconds(0.33));
			dieAction.Next.Next = new AnimationAction(mobile, new ReanimationAnimation(mobile));
			dieAction.Next.Next.OnFinish += (a) =>
			{
				// Health is set only after the whole chain has finished: death animation, 0.33 s
				// pause, then rise. A maximum of 40 gives 10 health, or 20 with Bone Armor, and
				// the result is never below 1.
				mobile.Health.Current = Math.Max(1f, (float)(mobile.Health.Max * HealthFraction * scale));
				GameLog.Write(mobile.IsPlayer ? Engine.Colors.BeneficialLog : Engine.Colors.DetrimentalLog, Entity.FormatName(mobile) + " reanimated!");
			};

			ActiveActions.InsertAction(dieAction);
		}
	}
}
