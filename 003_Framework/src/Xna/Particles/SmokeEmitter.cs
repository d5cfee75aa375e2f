/*
 * Emits smoke particles that rise with a random spin and sideways push, fade and grow in quickly,
 * then fade and shrink slowly as their energy drains at half a unit per second.
 */
using System;
using Galsavel.Framework.Easing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Galsavel.Framework.Xna.Particles
{
public class SmokeEmitter : Emitter
{
    private EasingFormula alphaEaseIn;
    private EasingFormula alphaEaseOut;
    public SmokeEmitter(ParticleSystem manager, Vector3D position, SourceTexture texture)
        : base(manager, position, texture, BlendState.AlphaBlend)
    {
        EmitInterval = TimeSpan.FromSeconds(0.016);
        alphaEaseIn = new CubicEase(EaseMode.Out);
        alphaEaseOut = new QuadraticEase(EaseMode.In);
    }

    protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
    {
        // The clamp limits the energy lost in one very long frame to one unit.
        particle.Energy -= Calc.Clamp((float)elapsed.TotalSeconds / 2f, 0, 1);
        particle.Rotation += (float)elapsed.TotalSeconds / 2f;
        // Lerping by elapsed seconds damps sideways speed toward zero (0.5 s halves it), while
        // vertical speed is left alone.
        particle.Velocity.X = Calc.Lerp(particle.Velocity.X, 0, (float)elapsed.TotalSeconds);
        particle.Velocity.Z = Calc.Lerp(particle.Velocity.Z, 0, (float)elapsed.TotalSeconds);
        float ali = 1 - particle.Energy;
        float ap;
        // The first 0.2 of spent energy eases in; the remainder is rescaled to 0..1 and eased out,
        // so ap reaches zero at ali 1.
        if (ali < 0.2f)
            ap = alphaEaseIn.EaseF(ali / 0.2f);
        else
            ap = 1 - alphaEaseOut.EaseF((ali - 0.2f) / 0.8f);
        particle.Color = Color * ap * Alpha;
        particle.Size = Size * ap;
        if (particle.Energy <= 0)
            particle.Dead = true;
    }

    public override Particle EmitParticle()
    {
        Particle p = base.EmitParticle();
        // Sideways components lie in -0.5..0.5 and upward speed in 0.66..0.99.
        p.Rotation = (float)Random.NextDouble() * MathHelper.TwoPi;
        p.Velocity = new Vector3(
            (float)Random.NextDouble() - 0.5f,
            0.66f + (float)Random.NextDouble() * 0.33f,
            (float)Random.NextDouble() - 0.5f
        );
        return p;
    }
}
}
