using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Entities;
using Color = Microsoft.Xna.Framework.Color;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
	public class StaminaBuffAnimation : BuffAnimation
	{
		protected override Emitter CreateEmitter() => new StaminaEmitter(duration.Divide(2));
	}
}
