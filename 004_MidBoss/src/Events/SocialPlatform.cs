
/*
 * Identifies a social platform; Unknown is zero, the enum default.
 */
namespace MidBoss.Events
{
    public enum SocialPlatform
    {
        Unknown,
        Twitter,
    }

}
