/*
 * Emitter that creates hit-spark emitters and carries the spark type and a critical-hit flag.
 */
using System;
using System.Collections.Generic;

namespace MidBoss.Graphics
{
    public interface IWeaponEmitter : IEmitter
    {
        IEnumerable<IEmitter> CreateHitSparkEmitters();

        HitSparkType HitSparkType { get; set; }
        Boolean CriticalHit { get; set; }
    }
}
