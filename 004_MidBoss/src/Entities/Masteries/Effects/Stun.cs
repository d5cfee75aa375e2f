/*
 * Mastery effect that, on a non-proc hit with a matching damage type, pushes the victim's next
 * turn back by one turn length and shows stun feedback.
 */
using MidBoss.Combat;

namespace MidBoss.Entities.Masteries.Effects
{
	public class Stun : MasteryEffect
	{
		/// <summary>
		/// Null means any damage type can stun. Otherwise only hits of this exact type can.
		/// </summary>
		private DamageType? damageType;

		#region Properties

		public override string Name { get { return "Stun"; } }

		public override bool IsAttack { get { return true; } }

		#endregion

		public Stun(DamageType? damageType)
		{
			this.damageType = damageType;
		}

		public override bool OnHit(IMobile source, IAttackable victim, DamageType damageType, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			if (isProc) return false;

			var mVictim = victim as IMobile;

			if (!this.damageType.HasValue || damageType == this.damageType.Value)
			{
				// Only IMobile victims have turns, so other attackable targets cannot be stunned
				// and the method returns false.
				if (mVictim != null)
				{
					// The turn is delayed by one full turn time: NextTurn 100 with TurnTime 50
					// becomes 150.
					mVictim.NextTurn += mVictim.TurnTime;
					ItemMastery.ShowActivationMessage(source, victim, this, isReroll);
					Engine.DamageParticles.Add("Stun", source, isReroll);
					Engine.DamageParticles.AddStatus("Stunned", victim);
					return true;
				}
			}

			return false;
		}
	}
}
