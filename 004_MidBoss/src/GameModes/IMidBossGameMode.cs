/*
 * Game-mode contract exposing width and height and a method taking a queue of card textures.
 */
using Galsavel.Framework.Xna;
using System.Collections.Generic;

namespace MidBoss.GameModes
{
    public interface IMidBossGameMode
    {
        int Width { get; }
        int Height { get; }

        void ProcessCards(Queue<SourceTexture> queue);
    }

}
