/*
 * Callback signature receiving the StatusEffect that expired.
 */
namespace MidBoss.Entities.StatusEffects
{
	public delegate void StatusEffectExpireHandler(StatusEffect effect);
}
