/*
 * Scale2x variant whose shader takes a tolerance, 0.1 by default. A new value is only held as
 * pending, and is written to the shader's "Tolerance" parameter during SetParameters, and only
 * when it differs from the last value written.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna
{
	public class TBScale2x : Scale2x
	{
		private float newTolerance;
        private float tolerance;

        public TBScale2x(GameMode mode, float tolerance = 0.1f, string effectName = null) : this(mode.Content, tolerance, effectName) { }
        public TBScale2x(Microsoft.Xna.Framework.Game game, float tolerance = 0.1f, string effectName = null) : this(game.Content, tolerance, effectName) { }

        /// <summary>
        /// With no effect name, loads "shaders/tbscale2x" if that content exists, otherwise
        /// "tbscale2x".
        /// </summary>
        public TBScale2x(ContentManager content, float tolerance = 0.1f, string effectName = null) : base(
            effectName.IsNullOrEmpty() // If user did not define an effectName to use...
                ? content.Exists<Effect>("shaders/tbscale2x")
                    ? content.LoadEffect("shaders/tbscale2x")
                    : content.LoadEffect("tbscale2x")
                : content.LoadEffect(effectName)
            )
        {
            Tolerance = tolerance;
        }

        public TBScale2x(Effect effect, float tolerance = 0.1f) : base(effect)
        {
            Tolerance = tolerance;
        }

        protected override void SetParameters()
        {
            base.SetParameters();
            
            if (newTolerance != tolerance)
            {
                tolerance = newTolerance;
                Parameters["Tolerance"].SetValue(tolerance);
            }
        }

		/// <summary>
		/// Setting this only stores the pending value; the shader gets it on the next SetParameters
		/// call.
		/// </summary>
		public float Tolerance
		{
			get
			{
				return newTolerance;
			}
			set
			{
				newTolerance = value;
			}
		}
	}
}
