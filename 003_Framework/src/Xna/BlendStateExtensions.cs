/*
 * Folds the blend settings of a BlendState into one int, so distinct state objects with equal
 * settings get the same identifier.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna
{
    public static class BlendStateExtensions
    {
        public static int GetIdentifier(this BlendState state)
        {
            // Each step multiplies the running value and adds one field's hash, so the field order
            // matters. Name and Tag are not included, and different settings can still produce the
            // same identifier.
            int hash = 486187729;

            hash = hash * 486187739 + state.AlphaBlendFunction.GetHashCode();
            hash = hash * 486187739 + state.AlphaDestinationBlend.GetHashCode();
            hash = hash * 486187739 + state.AlphaSourceBlend.GetHashCode();
            hash = hash * 486187739 + state.BlendFactor.GetHashCode();
            hash = hash * 486187739 + state.ColorBlendFunction.GetHashCode();
            hash = hash * 486187739 + state.ColorDestinationBlend.GetHashCode();
            hash = hash * 486187739 + state.ColorSourceBlend.GetHashCode();
            hash = hash * 486187739 + state.ColorWriteChannels.GetHashCode();
            hash = hash * 486187739 + state.ColorWriteChannels1.GetHashCode();
            hash = hash * 486187739 + state.ColorWriteChannels2.GetHashCode();
            hash = hash * 486187739 + state.ColorWriteChannels3.GetHashCode();
            hash = hash * 486187739 + state.MultiSampleMask.GetHashCode();

            return hash;
        }
    }
}
