/*
 * Two anchor modes: prefer the anchor, or use it exclusively.
 */
namespace MidBoss.Environments
{
    public enum AnchorBehavior
    {
        PreferAnchor,
        Exclusive,
    }
}
