/*
 * Defines the callback signature that receives the TutorialWindow being expanded.
 */
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Graphics;

namespace MidBoss.GUI
{
    public delegate void TutorialWindowExpandHandler(TutorialWindow window);

}
