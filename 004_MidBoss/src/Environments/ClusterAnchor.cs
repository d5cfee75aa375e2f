/*
 * Five-value enum naming where a cluster may be anchored.
 */
namespace MidBoss.Environments
{
    public enum ClusterAnchor
    {
        Corner,
        Wall,
        Any,
        Open,
        Both,
    }
}
