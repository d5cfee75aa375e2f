using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Galsavel.Framework.Xna.Input
{
}
