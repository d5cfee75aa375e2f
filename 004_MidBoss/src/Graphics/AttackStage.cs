/*
 * Attack phases: wind-up, attack and recover, plus None.
 */
namespace MidBoss.Graphics
{
    public enum AttackStage
    {
        None,
        WindUp,
        Attack,
        Recover,
    }
}
