using System;
using System.Collections.Generic;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna {
    /// <summary>
    /// This is an exception thrown from GraphicsDeviceExtensions.SetViewport whenever the viewport contains invalid data or is out of bounds.
    /// </summary>
    public class InvalidViewportSizeException : CustomException {

        public InvalidViewportSizeException(Viewport view, int backbufferWidth, int backbufferHeight) : 
            base(string.Format("Invalid viewport size in SetViewport (X: {0}, Y: {1}, W: {2}, H: {3}) for " + 
                    "device with back buffer size ({4}, {5})", view.X, view.Y, view.Width, view.Height, backbufferWidth, backbufferHeight)) {
        }

    }

    /// <summary>
    /// An object containing saved render targets of a GraphicsDevice
    /// </summary>
    public class SavedRenderTarget {
        public RenderTargetBinding[] Bindings;
        public Viewport Viewport;

        public SavedRenderTarget(RenderTargetBinding[] bindings, Viewport viewport) {
            Bindings = bindings;
            Viewport = viewport;
        }
    }

    /// <summary>
    /// An IDisposable wrapper for the SaveState and RestoreState methods in GraphicsDevice.
    /// </summary>
    public class RenderState : IDisposable {
        public GraphicsDevice GraphicsDevice;
        public SavedRenderTarget RenderTargetInfo;

        public RenderState(GraphicsDevice graphicsDevice, SavedRenderTarget renderTargetInfo) { 
            GraphicsDevice = graphicsDevice;
            RenderTargetInfo = renderTargetInfo;
        }

        /// <summary>
        /// Restores from the top of the shared stack, not from RenderTargetInfo, so nested
        /// RenderStates must be disposed in reverse order of creation, and each disposal pops once.
        /// </summary>
        public virtual void Dispose() {
            GraphicsDevice.RestoreState();
        }
    }

    /// <summary>
    /// This class provides useful extensions for the GraphicsDevice class.
    /// </summary>
    public static class GraphicsDeviceExtensions {
        private static object savedTargetsLock = new object();
        /// <summary>
        /// One stack shared by every device: a restore pops the latest entry, whichever device
        /// pushed it.
        /// </summary>
        private static Stack<SavedRenderTarget> savedTargets = new Stack<SavedRenderTarget>();
        private static Dictionary<GraphicsDevice, RenderTargetBinding[]> defaultTarget = new Dictionary<GraphicsDevice, RenderTargetBinding[]>();
        
        /// <summary>
        /// Saves the state of the GraphicsDevice, and returns a RenderState class which automatically restores the state when it has been disposed.
        /// </summary>
        /// <param name="device"></param>
        /// <returns>The resulting RenderState.</returns>
        public static RenderState ChangeState(this GraphicsDevice device) {
            // Monitor locks are reentrant, so SaveState taking the same lock again does not block.
            lock(savedTargetsLock) {
                var bindings = SaveState(device);
                var state = new RenderState(device, bindings);
                return state;
            }
        }

        /// <summary>
        /// Saves the state of the GraphicsDevice into an internal stack.
        /// </summary>
        /// <param name="device"></param>
        /// <returns>A SavedRenderTarget object containing the current render state.</returns>
        public static SavedRenderTarget SaveState(this GraphicsDevice device) {
            lock(savedTargetsLock) {
                var bindings = new SavedRenderTarget(device.GetRenderTargets(), device.Viewport);
                savedTargets.Push(bindings);
                return bindings;
            }
        }

        /// <summary>
        /// Restores a state into the specified device.
        /// </summary>
        /// <param name="device"></param>
        public static void RestoreState(this GraphicsDevice device) {
            lock(savedTargetsLock) {
                // Throws InvalidOperationException when nothing was saved, i.e. a restore without
                // a matching save.
                var bindings = savedTargets.Pop();
                // Targets go first because setting render targets resets the viewport to the
                // target size; done the other way round, the saved viewport would be overwritten.
                device.SetRenderTargets(bindings.Bindings);
                // Goes through SetViewport below, so a saved zero-size viewport leaves the reset
                // one in place.
                device.SetViewport(bindings.Viewport);
            }
        }

        
        
        /// <summary>
        /// Sets the default render target, i.e. the one restored after a RenderState is disposed.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="target">The persistent render target.</param>
        public static void SetDefaultTarget(this GraphicsDevice device, RenderTarget2D target) {
            if(target == null)
                defaultTarget[device] = null;
            else
                defaultTarget[device] = new RenderTargetBinding[]{target};
            RestoreDefaultTarget(device);
        }

        /// <summary>
        /// Sets the default render targets, i.e. the ones restored after a RenderState is disposed.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="targets">The persistent render targets.</param>
        public static void SetDefaultTarget(this GraphicsDevice device, params RenderTargetBinding[] targets) {
            // The params array is stored by reference; a caller that passed its own array and
            // edits it later changes the default.
            defaultTarget[device] = targets;
            RestoreDefaultTarget(device);
        }

        /// <summary>
        /// Restores the default target.
        /// </summary>
        /// <param name="device"></param>
        public static void RestoreDefaultTarget(this GraphicsDevice device) {
            // Devices with no default fall back to the back buffer.
            if(defaultTarget.ContainsKey(device))
                device.SetRenderTargets(defaultTarget[device]);
            else
                device.SetRenderTarget(null);
        }


        public static void SetViewport(this GraphicsDevice device, Viewport view) {
            // Zero width or height is ignored and the previous viewport stays; negative sizes are
            // not checked.
            if(view.Width == 0 || view.Height == 0)
                return;
            
            device.Viewport = view;
        }
    }
}
