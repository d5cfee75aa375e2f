using Galsavel.Framework.Collections;

namespace Galsavel.Framework.Threading
{
    /// <summary>
    /// The Background delegate definition for executing a method in the background.
    /// </summary>
    public delegate void BackgroundFunction(params object[] args);
}
