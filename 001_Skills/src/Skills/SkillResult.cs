/*
 * SkillResult holds a skill's outcome: whether it succeeded and which sound name to play.
 */
namespace MidBossClassic.Skills
{
    public class SkillResult
    {
        public bool Success;
        public string Sound;

        public SkillResult(bool success, string sound) {
            Success = success;
            Sound = sound;
        }
    }
}
