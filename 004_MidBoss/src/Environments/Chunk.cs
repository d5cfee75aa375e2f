/*
 * Builds and owns the GPU vertex and index buffers for one rectangular block of level tiles.
 * GenerateFrom asks the renderer for each tile's normal and shadow vertices, uploads them, and
 * records the pixel bounds they cover in Screen. The index buffer is filled from one shared static
 * quad table. Buffers are released by DisposeBuffers or the dispose pattern.
 */
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MidBoss.Environments
{
    public class Chunk : IDisposable
    {
        /// <summary>
        /// Holds room for 16383 quads: the last quad's top vertex, 16382*4+3 = 65531, still fits a
        /// ushort.
        /// </summary>
        static ushort[] indices = new ushort[(128 * 128 - 1) * 6];
        static Chunk()
        {
            int v = 0;
            for (int i = 0; i < 128 * 128 - 1; i++)
            {
                // Each quad uses four vertices and is split into triangles (0,1,2) and (0,2,3).
                var vi = i * 4;
                indices[v] = (ushort)(vi);
                indices[v + 1] = (ushort)(vi + 1);
                indices[v + 2] = (ushort)(vi + 2);
                indices[v + 3] = (ushort)(vi + 0);
                indices[v + 4] = (ushort)(vi + 2);
                indices[v + 5] = (ushort)(vi + 3);
                v += 6;
            }
        }

        public Rectangle Area;
        public Rectangle? Screen;
        public VertexBuffer Vertices, ShadowVertices;
        public IndexBuffer Indices;
        public GraphicsDevice Graphics;
        public bool IsReady;
        bool disposed;

        public Chunk()
        {
            
        }

        /// <summary>
        /// Calling this again first frees the old buffers, so a chunk can be rebuilt in place.
        /// </summary>
        public void GenerateFrom(GraphicsDevice graphicsDevice, Level world, Rectangle area)
        {
            DisposeBuffers();
            Area = area;
            Graphics = graphicsDevice;
            var verts = new List<VertexBufferedStatic>();
            var shadowVerts = new List<VertexBufferedStatic>();

            for (int y = area.Y; y < area.Bottom; y++)
            {
                for (int x = area.X; x < area.Right; x++)
                {
                    var tile = world[x, y];
                    // Tiles are read row by row.
                    verts.AddRange(Engine.Renderer.VerticesFromTile(tile, x, y, false));
                    shadowVerts.AddRange(Engine.Renderer.VerticesFromTile(tile, x, y, true));
                }
            }

            Vertices = new VertexBuffer(Graphics, typeof(VertexBufferedStatic), verts.Count, BufferUsage.None);
            if (verts.Count > 0)
                Vertices.SetData(verts.ToArray());

            ShadowVertices = new VertexBuffer(Graphics, typeof(VertexBufferedStatic), shadowVerts.Count, BufferUsage.None);
            if (shadowVerts.Count > 0)
                ShadowVertices.SetData(shadowVerts.ToArray());

            // 16-bit indices by their size: MonoGame 3.8.3 can't size an index type (MonoGame issue 8699)
            Indices = new IndexBuffer(Graphics, IndexElementSize.SixteenBits, (verts.Count / 4) * 6, BufferUsage.None);
            if (verts.Count > 0)
                Indices.SetData(indices, 0, Indices.IndexCount);

            if (verts.Count == 0)
                Screen = null;
            else
            {
                // The extremes are rounded outward. For example, X values from 3.2 to 7.5 give
                // left 3 and right 8, a width of 5.
                var left = Calc.Floor(verts.OrderBy(v => v.Position.X).Select(v => v.Position.X).First());
                var top = Calc.Floor(verts.OrderBy(v => v.Position.Y).Select(v => v.Position.Y).First());
                var right = Calc.Ceiling(verts.OrderByDescending(v => v.Position.X).Select(v => v.Position.X).First());
                var bottom = Calc.Ceiling(verts.OrderByDescending(v => v.Position.Y).Select(v => v.Position.Y).First());
                // Screen stays null when there are no vertices or the bounds have zero width or
                // height.
                if (right - left > 0 && bottom - top > 0)
                    Screen = new Rectangle(left, top, right - left, bottom - top);
                else
                    Screen = null;
            }
            IsReady = true;
        }

        public void DisposeBuffers()
        {
            if (Vertices != null)
            {
                // Any exception from Dispose is swallowed. The field is then set to null, so later
                // calls skip it.
                try { Vertices.Dispose(); } catch { }
                Vertices = null;
            }
            if (ShadowVertices != null)
            {
                try { ShadowVertices.Dispose(); } catch { }
                ShadowVertices = null;
            }
            if (Indices != null)
            {
                try { Indices.Dispose(); } catch { }
                Indices = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // From the finalizer (disposing false) the buffers are not touched, only the flag is
            // set.
            if (disposing) DisposeBuffers();
            disposed = true;
        }

        ~Chunk()
        {
            Dispose(false);
        }
    }
}
