using System.Security.Permissions;

namespace Galsavel.Framework.Imaging
{
    /// <summary>
    /// Generic delegate for image idle notification handling.
    /// </summary>
    public delegate void IdleDelegate();
}
