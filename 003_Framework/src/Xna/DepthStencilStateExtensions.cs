/*
 * Copies settings from one DepthStencilState into another, either all of them or only the stencil
 * part, so an existing state object can take on another's configuration.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna
{
    public static class DepthStencilStateExtensions
    {
        /// <summary>
        /// Copies depth, stencil, Name and Tag into a. The target a must not have been bound to the
        /// device yet, because XNA makes state objects read-only once they are bound.
        /// </summary>
        public static void CopyFrom(this DepthStencilState a, DepthStencilState b)
        {
            a.CounterClockwiseStencilDepthBufferFail = b.CounterClockwiseStencilDepthBufferFail;
            a.CounterClockwiseStencilFail = b.CounterClockwiseStencilFail;
            a.CounterClockwiseStencilFunction = b.CounterClockwiseStencilFunction;
            a.CounterClockwiseStencilPass = b.CounterClockwiseStencilPass;
            a.DepthBufferEnable = b.DepthBufferEnable;
            a.DepthBufferFunction = b.DepthBufferFunction;
            a.DepthBufferWriteEnable = b.DepthBufferWriteEnable;
            a.Name = b.Name;
            a.ReferenceStencil = b.ReferenceStencil;
            a.StencilDepthBufferFail = b.StencilDepthBufferFail;
            a.StencilEnable = b.StencilEnable;
            a.StencilFail = b.StencilFail;
            a.StencilFunction = b.StencilFunction;
            a.StencilMask = b.StencilMask;
            a.StencilPass = b.StencilPass;
            a.StencilWriteMask = b.StencilWriteMask;
            a.Tag = b.Tag;
            a.TwoSidedStencilMode = b.TwoSidedStencilMode;
        }

        /// <summary>
        /// Leaves a's DepthBufferEnable, DepthBufferFunction, DepthBufferWriteEnable, Name and Tag
        /// untouched, so a's depth testing stays while its stencil setup is replaced.
        /// </summary>
        public static void CopyStencilFrom(this DepthStencilState a, DepthStencilState b)
        {
            a.CounterClockwiseStencilDepthBufferFail = b.CounterClockwiseStencilDepthBufferFail;
            a.CounterClockwiseStencilFail = b.CounterClockwiseStencilFail;
            a.CounterClockwiseStencilFunction = b.CounterClockwiseStencilFunction;
            a.CounterClockwiseStencilPass = b.CounterClockwiseStencilPass;
            a.ReferenceStencil = b.ReferenceStencil;
            a.StencilDepthBufferFail = b.StencilDepthBufferFail;
            a.StencilEnable = b.StencilEnable;
            a.StencilFail = b.StencilFail;
            a.StencilFunction = b.StencilFunction;
            a.StencilMask = b.StencilMask;
            a.StencilPass = b.StencilPass;
            a.StencilWriteMask = b.StencilWriteMask;
            a.TwoSidedStencilMode = b.TwoSidedStencilMode;
        }
    }
}
