/*
 * Contract for startable emitters with a 3D position and visibility and attack flags.
 */
using Galsavel.Framework.Xna;
using System;

namespace MidBoss.Graphics
{
    public interface IEmitter
    {
        void Start();

        Vector3D Position { get; set; }

        Boolean AlwaysVisible { get; set; }
        Boolean IsAttackEmitter { get; set; }
    }
}
