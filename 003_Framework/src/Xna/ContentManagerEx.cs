using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xna.Fonts;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Galsavel.Framework.Xna
{
	/// <summary>
	/// Adds extra features to the original ContentManager.
	/// </summary>
	public class ContentManagerEx : ContentManager
	{
		/// <summary>
		/// Cache keyed by the type-path-prefixed name from GetAssetName. Load, FromFile and
		/// LoadFont share it, so a repeated name returns the cached object whichever method loaded
		/// it.
		/// </summary>
		protected Dictionary<string, object> assets;

		/// <summary>
		/// Stores specialized directories for certain types.
		/// </summary>
		Dictionary<Type, string> typePaths;

		/// <summary>
		/// A list containing all assets that have been loaded from XNB files and needed to be disposable.
		/// </summary>
		List<IDisposable> disposables;

		/// <summary>
		/// Allows named access to Fonts.
		/// </summary>
        Dictionary<string, string> fonts;

		/// <summary>
		/// Constructs a new content manager using the settings of another.
		/// </summary>
		/// <param name="source">The specialized ContentManager containing paths to copy.</param>
		public ContentManagerEx(ContentManagerEx source) : this(source.ServiceProvider, source.RootDirectory)
		{
			// Only type paths are copied. Cached assets and disposables are not shared, so each
			// manager unloads only what it loaded itself.
			foreach (var kv in source.typePaths)
				typePaths[kv.Key] = kv.Value;
		}
		
		public ContentManagerEx(IServiceProvider serviceProvider, string rootDirectory) : base(serviceProvider, rootDirectory)
		{
			assets = new Dictionary<string, object>();
            typePaths = new Dictionary<Type, string>();
            disposables = new List<IDisposable>();
			fonts = new Dictionary<string, string>();
		}
		
		/// <summary>
		/// Multiplies RGB by alpha per pixel. For example, (255, 128, 0, 128) becomes about (128,
		/// 64, 0, 128). Each iteration writes only its own index, and -1 places no limit on
		/// parallelism.
		/// </summary>
		public virtual void PremultiplyAlpha(Texture2D texture)
        {
            var data = new Microsoft.Xna.Framework.Color[texture.Width * texture.Height];
            texture.GetData(data);

			var parallelOptions = new System.Threading.Tasks.ParallelOptions();
			parallelOptions.MaxDegreeOfParallelism = -1;
			
			System.Threading.Tasks.Parallel.For(0, data.Length, parallelOptions, t =>
		    {
                var vector = data[t].ToVector4();

                vector.X = vector.X * vector.W;
                vector.Y = vector.Y * vector.W;
                vector.Z = vector.Z * vector.W;

                data[t] = new Microsoft.Xna.Framework.Color(vector);
		    });
			
            texture.SetData(data);
        }

        public virtual T FromFile<T>(string path, string assetName = null, bool premultiplyAlpha = true)
		{
			path = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

			// Without a name, the path minus its extension is used, so "ui/logo.png" is cached as
			// "ui/logo" before the type-path prefix is added.
			if (assetName.IsNullOrEmpty())
			{
				string extension = Path.GetExtension(path);

				if (!extension.IsNullOrEmpty())
					assetName = path.Substring(0, path.Length - extension.Length);
			}

			assetName = GetAssetName<T>(assetName);

			// A cache hit returns before the file is touched, so premultiplyAlpha on a later call
			// has no effect.
			if (assets.ContainsKey(assetName))
				return (T)assets[assetName];

			var typePath = GetTypePath<T>();

			// A null type path concatenates as empty, which leaves two adjacent separators.
			path = PathHelper.GetExecutableDirectory()
			                 + RootDirectory
							 + Path.DirectorySeparatorChar
							 + typePath
							 + Path.DirectorySeparatorChar
			                 + path;

			object asset = null;

			// Only textures can be loaded from raw files. Other types throw before anything is
			// cached.
			if (typeof(T) == typeof(SourceTexture) || typeof(T) == typeof(Texture2D))
			{
				using (FileStream stream = File.OpenRead(path))
				{
					var gdevice = this.GetGraphicsDevice();

					Texture2D tex;

					try
					{
						tex = Texture2D.FromStream(gdevice, stream);
					}
					catch (NullReferenceException reff)
					{
						// The original exception becomes the inner exception, and SDL's error text
						// becomes the message. If the SDL lookup itself fails, the placeholder
						// text is kept.
						string sdlerr = "Could not retrieve SDL2 error";
						try
						{
					        sdlerr = SDL2.SDL.SDL_GetError();
						}
						catch { }
						throw new NullReferenceException(sdlerr, reff);
					}

                    if (premultiplyAlpha)
                        PremultiplyAlpha(tex);

					if (typeof(T) == typeof(SourceTexture))
					    asset = new SourceTexture(tex);
                    else
                        asset = tex;
				}
            }
            else
                throw new InvalidOperationException("Cannot load assets of type " + typeof(T).Name + " from file.");

            assets[assetName] = asset;

            var disposable = asset as IDisposable;

            if (disposable != null)
                disposables.Add(disposable);

			return (T)asset;
		}
		
		/// <summary>
		/// Loads an XNB file.
		/// </summary>
		/// <typeparam name="T">The type of asset to load.</typeparam>
		/// <param name="assetName">The file name of the asset to load.</param>
		/// <returns>The loaded asset.</returns>
		public override T Load<T>(string assetName)
		{
			assetName = GetAssetName<T>(assetName);
			
			if (assets.ContainsKey(assetName))
				return (T)assets[assetName];
			
			if (typeof(T) == typeof(SourceTexture))
			{
				// The inner Texture2D is recorded as disposable through the ReadAsset callback,
				// while the cache holds the wrapper.
				object tex = ReadAsset<Texture2D>(assetName, RecordDisposableAsset);
				tex = new SourceTexture((Texture2D)tex);
				assets[assetName] = tex;
				return (T)tex;
			}
			else
			{
			    T asset = ReadAsset<T>(assetName, RecordDisposableAsset);
			    assets[assetName] = asset;
                return asset;
			}
		}

		public Font LoadFont(string file, string name)
		{
			file = GetAssetName<Font>(file);

			if (assets.ContainsKey(file))
				return (Font)assets[file];
			
			var font = Fonts.Font.Load(this, name, file);

			if (font is IDisposable)
				disposables.Add((IDisposable)font);

			assets[file] = font;

			// Maps the font name to its cache key. GetFont returns null if the font was never
			// loaded or its asset has since been removed.
			fonts[name] = file;

			return font;
		}

		public Font GetFont(string name)
		{
			if (!fonts.ContainsKey(name))
				return null;

			if (!assets.ContainsKey(fonts[name]))
				return null;

			return (Font)assets[fonts[name]];
		}
		
		/// <summary>
		/// Gets the full string to use as the asset name during loading.
		/// </summary>
		/// <remarks>Uses specialized paths.</remarks>
		protected virtual string GetAssetName<T>(string assetName)
		{
			var type = typeof(T);

			// An exact type match wins. Otherwise the first assignable entry in enumeration order
			// is used.
			if (typePaths.ContainsKey(type))
				return typePaths[type] + Path.DirectorySeparatorChar + assetName;

			foreach (var kv in typePaths)
				if (kv.Key.IsAssignableFrom(typeof(T)))
					return kv.Value + Path.DirectorySeparatorChar + assetName;

			return assetName;
		}

		/// <summary>
        /// Disposes of all assets.
        /// </summary>
        public override void Unload()
		{
            // Names in fonts are kept, but GetFont returns null afterwards because the cache is
            // empty.
            foreach (var disposable in disposables)
                disposable.Dispose();

			assets.Clear();
            disposables.Clear();
		}

		/// <summary>
		/// Unloads one specific asset.
		/// </summary>
		/// <param name="assetName">The asset to unload.</param>
		public virtual void Unload(string assetName)
		{
			// Expects the full cache key, including any type-path prefix that GetAssetName added.
			if (!assets.ContainsKey(assetName))
				return;
			
			var val = assets[assetName];
			
			var disposable = val as IDisposable;
			
			if (disposable != null)
                disposable.Dispose();
			
			// A null entry is simply not found when the asset is not disposable.
			disposables.Remove(disposable);
			assets.Remove(assetName);
		}

		/// <summary>
		/// Gets the path used by assets of the given type.
		/// </summary>
		/// <typeparam name="T">The type to get the path for.</typeparam>
		public virtual string GetTypePath<T>()
		{
			var type = typeof(T);

			if (typePaths.ContainsKey(type))
				return typePaths[type];

			return null;
		}

		/// <summary>
		/// Sets the path to use for the given asset type.
		/// </summary>
		/// <typeparam name="T">The type to set the path for.</typeparam>
		/// <param name="path">The directory to use for the given type.</param>
		public virtual void SetTypePath<T>(string path)
		{
			var type = typeof(T);

			typePaths[type] = path;
		}

		private void RecordDisposableAsset(IDisposable disposable)
        {
            disposables.Add(disposable);
        }
        
        protected internal virtual bool AssetExists<T>(string fileName)
        {
            // The name is used as given, with only ".xnb" appended. No root directory or type path
            // is added.
            string path = fileName + ".xnb";
            return File.Exists(path);
        }

		/// <summary>
        /// Gets a collection of all of the type paths.
        /// </summary>
		public Dictionary<Type, string> TypePaths
		{
			get
			{
				return typePaths;
			}
		}
	}
}
