using Galsavel.Framework.Collections;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.Input;
using System.Media;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
}
