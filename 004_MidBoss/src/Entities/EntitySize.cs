
/*
 * Size categories; declared order is not smallest to largest, so values don't rank size.
 */
namespace MidBoss.Entities
{
    public enum EntitySize
    {
        Medium,
        Small,
        Tiny,
        Large,
        Huge,
    }
    
}
