/*
 * Wraps the statics effect, exposing its Default technique by name and letting a transform be
 * queued through Matrix.
 */
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
	/// <summary>
	/// Implements a MonoGame shader for static-like transitions.
	/// </summary>
	public class StaticsShader : Effect2D, ITransformableEffect
	{
		public EffectTechnique Default { get { return Techniques["Default"]; } }

		public StaticsShader(ContentManager content, string effectName = null)
			: base(content.LoadEffect("shaders\\statics"), true)
		{ }

		public Matrix? Matrix { get; set; }

		protected override void SetParameters()
		{
			base.SetParameters();

			if (Matrix.HasValue)
			{
				matrixTransform.SetValue(Matrix.Value);
				// Clearing the matrix after writing it makes each assigned matrix apply only once;
				// later passes leave the parameter as it was until a new matrix is assigned.
				Matrix = null;
			}
		}
	}
}
