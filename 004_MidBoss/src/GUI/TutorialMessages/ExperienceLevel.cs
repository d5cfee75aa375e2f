/*
 * Three experience tiers: Beginner, Intermediate, Advanced.
 */
namespace MidBoss.GUI.TutorialMessages
{
    public enum ExperienceLevel
    {
        Beginner,
        Intermediate,
        Advanced,
    }
}
