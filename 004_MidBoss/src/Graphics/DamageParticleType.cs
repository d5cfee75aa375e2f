/*
 * Damage particle kinds: damage, proc, reroll and status.
 */
namespace MidBoss.Graphics {
	public enum DamageParticleType {
		Damage,
		Proc,
		Reroll,
		Status,
	}

}
