/*
 * Adds an IEmitter to a particle system only when it is an Emitter, first giving attack emitters
 * Engine.AttackAnimSpeed as their time scale; anything else is ignored.
 */
namespace MidBoss.Graphics
{
    using Galsavel.Framework.Xna.Particles;

    public static class ParticleSystemExtensions
    {
        public static void AddScaled(this ParticleSystem system, IEmitter emitter)
        {
            var e = emitter as Emitter;
            if (e != null)
            {
                if (emitter.IsAttackEmitter)
                    e.TimeScalar = Engine.AttackAnimSpeed;
                system.Add(e);
            }
        }
    }
}
