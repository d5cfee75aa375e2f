using MidBoss.PC.Leaderboards;

namespace MidBoss.Events
{
    public enum SocialPlatform
    {
        Unknown,
        Twitter,
    }

}
