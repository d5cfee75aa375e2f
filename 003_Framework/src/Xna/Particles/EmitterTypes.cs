/*
 * Particle sort quality levels and a delegate turning an emitter and a Vector3D into a Vector3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna.Particles
{
    public enum ParticleSortQuality : int
    {
        None,
        Emitter,
        Particle,
        IndividualTexture = Particle
    }

    public delegate Vector3 TransformDelegate(Emitter emitter, Vector3D vec);
}
