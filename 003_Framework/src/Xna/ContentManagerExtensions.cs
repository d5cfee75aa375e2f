using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.Audio;

namespace Galsavel.Framework.Xna {
    /// <summary>
    /// The main extensions class, this class provides useful helper methods.
    /// </summary>
    public static class ContentManagerExtensions {

        /// <summary>
        /// Checks if an asset with the specified name and type exists.
        /// </summary>
        /// <typeparam name="T">The type of the asset (which would be used for loading)</typeparam>
        /// <param name="content"></param>
        /// <param name="name">The asset name.</param>
        /// <returns>True if the asset exists, false if otherwise.</returns>
        public static bool Exists<T>(this ContentManager content, string name) {
            // The name carries no extension here; it is joined to RootDirectory with a forward
            // slash.
            string path = content.RootDirectory + "/" + name;
            // A ContentManagerEx makes the decision itself, with the asset type available to it.
            if(content is ContentManagerEx)
                return ((ContentManagerEx)content).AssetExists<T>(path);
            // Otherwise only a compiled .xnb file with that name counts and T is ignored, so an
            // asset of any type returns true. A relative path resolves against the current working
            // directory.
            return File.Exists(path + ".xnb");
        }

        /// <summary>
        /// Loads a source texture from the content manager.
        /// </summary>
        /// <param name="content">The content manager</param>
        /// <param name="name">The name of the asset to load.</param>
        /// <returns>The loaded source texture.</returns>
        public static SourceTexture LoadTexture(this ContentManager content, string name) {
            // ContentManager caches by name, so repeated loads wrap the same Texture2D in separate
            // SourceTexture objects.
            return new SourceTexture(content.Load<Texture2D>(name));
        }

        /// <summary>
        /// Loads a sound effect from the content manager.
        /// </summary>
        /// <param name="content">The content manager.</param>
        /// <param name="name">The name of the asset to load.</param>
        /// <param name="pitchShift">The random pitch shift, specify 0.0f to disable.</param>
        /// <param name="stepped">Whenever to use stepped pitch calculations. (only relevant if pitchShift is not 0.0f)</param>
        /// <returns></returns>
        public static Sound LoadSound(this ContentManager content, string name, float pitchShift = 0.0f, bool stepped = false) {
            // Each call makes a new Sound, while the SoundEffect underneath comes from the content
            // cache.
            return new Sound(content.Load<SoundEffect>(name), pitchShift, stepped);
        }

        /// <summary>
        /// Loads a sound effect from the content manager.
        /// </summary>
        /// <param name="content">The content manager.</param>
        /// <param name="manager">The SoundManager where the effect will be assigned in.</param>
        /// <param name="name">The name of the asset to load.</param>
        /// <param name="pitchShift">The random pitch shift, specify 0.0f to disable.</param>
        /// <param name="stepped">Whenever to use stepped pitch calculations. (only relevant if pitchShift is not 0.0f)</param>
        /// <returns></returns>
        public static Sound LoadSound(this ContentManager content, SoundManager manager, string name, float pitchShift = 0.0f, bool stepped = false) {
            return new Sound(manager, content.Load<SoundEffect>(name), pitchShift, stepped);
        }

        /// <summary>
        /// Loads an Effect2D, which automatically sets the EffectParameter for the target to the projection matrix.
        /// </summary>
        /// <param name="content">The content manager.</param>
        /// <param name="name">The name of the asset to load.</param>
        /// <returns></returns>
        public static Effect2D LoadEffect2D(this ContentManager content, string name) {
            // Goes through LoadEffect, so the underlying Effect is the cached instance shared with
            // other loads of the same name.
            return new Effect2D(LoadEffect(content, name), true);
        }

        /// <summary>
        /// Loads an Effect from the content manager.
        /// </summary>
        /// <param name="content">The content manager.</param>
        /// <param name="name">The name of the asset to load.</param>
        /// <returns></returns>
        public static Effect LoadEffect(this ContentManager content, string name) {
            return content.Load<Effect>(name);
        }

        /// <summary>
        /// Gets the graphics device of the content manager.
        /// </summary>
        /// <param name="content">The content manager.</param>
        /// <returns>The graphics device used.</returns>
        public static GraphicsDevice GetGraphicsDevice(this ContentManager content) {
            // Needs an IGraphicsDeviceService registered in the provider; without one, service is
            // null and reading GraphicsDevice throws NullReferenceException.
            var service = (IGraphicsDeviceService)content.ServiceProvider.
                    GetService(typeof(IGraphicsDeviceService));
            return service.GraphicsDevice;
        }
    }
}
