/*
 * Copies every listed setting of SamplerState b into a, Name and Tag included; a must not yet be
 * bound to the device, because XNA makes state objects read-only once they are bound.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna
{
    public static class SamplerStateExtensions
    {
        public static void CopyFrom(this SamplerState a, SamplerState b)
        {
            a.AddressU = b.AddressU;
            a.AddressV = b.AddressV;
            a.AddressW = b.AddressW;
            a.Filter = b.Filter;
            a.MaxAnisotropy = b.MaxAnisotropy;
            a.MaxMipLevel = b.MaxMipLevel;
            a.MipMapLevelOfDetailBias = b.MipMapLevelOfDetailBias;
            a.Name = b.Name;
            a.Tag = b.Tag;
        }
    }
}
