/*
 * Stacking modes for status effects: by duration, by intensity, by replacement, or none.
 */
namespace MidBoss.Entities.StatusEffects
{
    public enum StatusStackType
    {
        Duration,
        Intensity,
        Replace,
        None,
    }
}
