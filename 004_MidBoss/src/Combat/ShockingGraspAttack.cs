using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    /// <summary>
    /// Shocking Grasp: a touch that deals the caster's magic damage against the target's resistance.
    /// </summary>
    public class ShockingGraspAttack : MagicAttack
    {
        public ShockingGraspAttack(IMobile source, IAttackable target)
            : base(source, target)
        {
            Verb = "shocked";
            Animation = new ShockingGraspAnimation(this);
        }
    }
}
