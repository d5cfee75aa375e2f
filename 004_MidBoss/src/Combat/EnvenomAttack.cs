using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    /// <summary>
    /// A silent melee application at 0.25 lower accuracy that deals no damage and cannot crit. It
    /// plays only the envenom pre-sound and shows a bladed stab trail.
    /// </summary>
    public class EnvenomAttack : MeleeAttack
    {
        public EnvenomAttack(IMobile source, IAttackable target)
            : base(source, target, -0.25, false, false, null, null, null, 0, "sound_envenom")
        {
            ShowMessage = false;
        }

        public override IWeaponEmitter CreateWeaponTrailEmitter()
        {
            return new StabWeaponEmitter(Source, Target)
            {
                HitSparkType = HitSparkType.Bladed
            };
        }
    }
}
