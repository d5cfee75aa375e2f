/*
 * Declares IMode7Entity, which has a 3D position and draws itself from the camera position, a
 * look-at point and a Vector4, plus callbacks around Mode7 texture rendering.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Galsavel.Framework.Xna
{
	public interface IMode7Entity
	{
		Vector3D Position { get; }

		void RenderMode7(SpriteBatch batch, 
			Vector3D cameraPos,
			Vector3D camLookAt,
			Vector4 posScale);
	}
	public delegate void M7TBeginRender(GraphicsDevice graphicsDevice, Mode7 mode7, Mode7Texture m7tex);
	public delegate void M7TEndRender(GraphicsDevice graphicsDevice, Mode7 mode7, Mode7Texture m7tex);
	
}
