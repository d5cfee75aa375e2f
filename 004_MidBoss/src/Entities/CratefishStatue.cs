/*
 * Spawnable tile entity that draws the cratefishstatue graphic and blocks movement, with no other
 * behaviour of its own.
 */
using MidBoss.Graphics;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities
{
	[Spawnable("Cratefish statue")]
	public class CratefishStatue : TileEntity
	{
		public override string GraphicsResource { get { return "cratefishstatue"; } }
		public override bool BlocksMovement {  get { return true; } }

		public CratefishStatue(long? id = null)
			: base(id)
		{
		}
	}
}
