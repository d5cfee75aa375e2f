/*
 * Callback reporting the chosen control style as a screenspace flag.
 */
namespace MidBoss.GUI
{
    public delegate void ControlStyleChoiceHandler(bool screenspace);

}
