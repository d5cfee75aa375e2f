/*
 * Base for mastery effects, with one virtual hook per game event that does nothing unless
 * overridden and returns false or 0. Ref parameters let a hook change the event in place, such as
 * damage, the critical or piercing flag, or ability costs. The bool result reports whether the
 * hook activated. ItemMastery holds one effect, and its GetRolls asks IsReroll which reroller
 * masteries may roll again for another mastery.
 */
using MidBoss.Combat;
using MidBoss.Entities.Abilities;

namespace MidBoss.Entities.Masteries.Effects
{
	public abstract class MasteryEffect
	{
		public abstract string Name { get; }
		public abstract bool IsAttack { get; }

		/// <summary>
		/// Returns true if messages were shown.
		/// </summary>
		public virtual bool OnMove(IMobile source, bool firstMove, bool isReroll)
		{
			return false;
		}

		/// <summary>
		/// Overrides lower the damage through the ref parameter; Guts and ManaGuard both do so and
		/// return true only when something was absorbed.
		/// </summary>
		public virtual bool OnTakeDamage(IMobile source, IMobile attacker, DamageType damageType, ref int damage, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			return false;
		}

		public virtual bool OnHit(IMobile source, IAttackable victim, DamageType damageType, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			return false;
		}

		/// <summary>
		/// An override can set the ref flag to change the critical result it is given; the piercing
		/// and OnAttacked variants work the same way.
		/// </summary>
		public virtual bool OnHitCheckCritical(IMobile source, IAttackable victim, DamageType damageType, ref bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			return false;
		}

		public virtual bool OnHitCheckPiercing(IMobile source, IAttackable victim, DamageType damageType, ref bool piercing, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			return false;
		}

		public virtual bool OnAttacked(IMobile source, IMobile attacker, DamageType damageType, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			return false;
		}

		public virtual bool OnAttackedCheckCritical(IMobile source, IAttackable attacker, DamageType damageType, ref bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			return false;
		}

		public virtual bool OnAttackedCheckPiercing(IMobile source, IAttackable attacker, DamageType damageType, ref bool piercing, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			return false;
		}

		/// <summary>
		/// Both costs are ref, so an override can lower them; ManaSheathe halves the mana cost
		/// here.
		/// </summary>
		public virtual bool OnUseAbility(IMobile source, Ability ability, ref int manaCost, ref int staCost, bool isReroll)
		{
			return false;
		}

		public virtual double GetDamageReduction(IMobile source, IMobile attacker, DamageType damageType, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			return 0;
		}

		public virtual double GetDamageMultiplier(IMobile source, IAttackable target, DamageType damageType, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			return 0;
		}

		/// <summary>
		/// GetRolls calls this on a reroller mastery's effect and passes the mastery being rolled;
		/// returning true adds that reroller as an extra roll.
		/// </summary>
		public virtual bool IsReroll(IMobile source, ItemMastery mastery)
		{
			return false;
		}
	}
}
