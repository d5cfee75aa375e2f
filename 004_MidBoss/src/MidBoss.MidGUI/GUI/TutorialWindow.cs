using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Game;
using MidBoss.Graphics;
using MidBoss.Language;
using MidBoss.Sound;

namespace MidBoss.GUI
{
    public delegate void TutorialWindowExpandHandler(TutorialWindow window);

}
