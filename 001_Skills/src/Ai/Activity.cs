/*
 * Activity values pair a kind of action with an optional target mobile; the subclasses fix that
 * kind to a move with no target or to an attack.
 */
namespace MidBossClassic.Ai
{
    public class Activity
    {
        public ActivityType Type;
        public Mobs.Mobile Target;
        public Activity(ActivityType type, Mobs.Mobile target = null)
        {
            Type = type;
            Target = target;
        }
    }

    public class ActMove : Activity
    {
        public ActMove() : base(ActivityType.Move)
        {
        }
    }

    public class ActAttack : Activity
    {
        public Mobs.Mobile Source;
        public Skills.Skill Skill;
        /// <summary>
        /// An attack also records the mobile that strikes; the skill stays null when none is
        /// passed.
        /// </summary>
        public ActAttack(Mobs.Mobile source, Mobs.Mobile target, Skills.Skill skill = null) : base(ActivityType.Attack, target)
        {
            Source = source;
            Target = target;
            Skill = skill;
        }
    }
}
