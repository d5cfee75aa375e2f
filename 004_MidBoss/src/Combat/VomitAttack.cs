using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    /// <summary>
    /// Vomit: a melee hit at -30% accuracy that deals no damage; the ability nauseates the target when it lands.
    /// The animation plays the sound.
    /// </summary>
    public class VomitAttack : MeleeAttack
    {
        public VomitAttack(IMobile source, IAttackable target)
            : base(source, target, -0.3, false, false)
        {
            ShowMessage = false;
            Animation = new VomitAnimation(this);
        }
    }
}
