/*
 * Factory signature building a BaseAttack from a source mobile and an attackable target.
 */
namespace MidBoss.Combat
{
    public delegate BaseAttack NewAoEAttack(MidBoss.Entities.IMobile source, IAttackable target);


}
