using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Collections;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.AI;
using Galsavel.Framework.AI.AStar;
using Galsavel.Framework.Integration;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// Generic delegate for the console command executed event.
    /// </summary>
    public delegate void ConsoleCommandDelegate(ConsoleCommand command, object[] args);
}
