using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.InteropServices;
using System;
namespace MidBoss.Graphics
{
	/// <summary>
	/// Represents a custom vertex format for static world geometry.
	/// </summary>
	/// <remarks>
	/// Used for multitexturing.
	/// </remarks>
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct VertexBufferedStatic : IVertexType
	{
		/// <summary>
		/// Vertex position.
		/// </summary>
		public readonly Vector3 Position;

		/// <summary>
		/// Vertex Color.
		/// </summary>
		public readonly Color Color;

		/// <summary>
		/// Bound as texture coordinate usage 0 at byte offset 16. TexCoord and AltTexCoord follow
		/// as usages 1 and 2, and the shader inputs must match that numbering.
		/// </summary>
		public readonly Vector2 WorldPos;

		/// <summary>
		/// Vertex texture position for texture layer 0.
		/// </summary>
		public readonly Vector2 TexCoord;

		/// <summary>
		/// Vertex texture position for texture layer 1.
		/// </summary>
		public readonly Vector2 AltTexCoord;

		/// <summary>
		/// The declaration offsets follow field order under Pack = 1: Vector3 takes 12 bytes, Color
		/// 4 and each Vector2 8, giving offsets 0, 12, 16, 24 and 32 and a 40-byte stride.
		/// Reordering or adding fields requires matching the declaration.
		/// </summary>
		VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="position">Vertex position.</param>
		/// <param name="color">Vertex color.</param>
		/// <param name="texCoord">Vertex texture position.</param>
		public VertexBufferedStatic(Vector3 position, Color color, Vector2 worldPos, Vector2 texCoord, Vector2 altTexCoord)
		{
			Position = position;
			Color = color;
			WorldPos = worldPos;
			TexCoord = texCoord;
			AltTexCoord = altTexCoord;
		}

		/// <summary>
		/// Vertex Declaration for this vertex format.
		/// </summary>
		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration (
			new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0),
			new VertexElement(16, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
			new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1),
			new VertexElement(32, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 2)
		);
	}
}
