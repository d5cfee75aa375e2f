/*
 * Parameterless callback signature for opening control-style options.
 */
namespace MidBoss.GUI
{
    public delegate void ControlStyleOptionsHandler();

}
