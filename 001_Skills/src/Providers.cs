using MidBossClassic.Cfg;

namespace MidBossClassic
{
    /// <summary>
    /// Everything the host hands the game (through Game.InitProvider): the game draws, plays sound,
    /// reads input and stores its files only through these.
    /// </summary>
    public interface IGameProvider
    {
        IContentProvider Content { get; }
        IInputProvider Input { get; }
        IFontProvider Font { get; }
        IDBProvider Database { get; }
        IDisplay Display { get; }
        IFileSystemProvider FileSystem { get; }

        /// <summary>Milliseconds since some fixed point.</summary>
        long GetTicks();

        /// <summary>Volumes from 0 to 1.</summary>
        void SetMasterVolume(double volume);
        void SetSoundVolume(double volume);
        void SetMusicVolume(double volume);
    }

    /// <summary>
    /// Loads the game's files; paths are relative to the classic game's content folder
    /// (images/NAME.png, sounds/NAME.wav, music/NAME.ogg, misc/).
    /// </summary>
    public interface IContentProvider
    {
        IImage LoadImage(string path);
        ISound LoadSound(string path);
        IMusic LoadMusic(string path);
    }

    public interface IInputProvider
    {
        /// <summary>The key code that MBClassicEvent.Key carries for this key.</summary>
        int GetKey(Keys key);
    }

    /// <summary>
    /// The window: the game draws its whole frame into Screen.
    /// </summary>
    public interface IDisplay
    {
        ISurface Screen { get; }

        /// <summary>Make Screen width x height pixels, shown scale times as large.</summary>
        void SetMode(int width, int height, int scale);
    }

    public interface IImage
    {
        int Width { get; }
        int Height { get; }

        /// <summary>Opacity from 0 to 1 that Blit draws the image with.</summary>
        float Alpha { get; set; }
    }

    public interface ISurface : IImage
    {
        void Blit(IImage image, POINT position);

        /// <summary>Draw the part source of image at position.</summary>
        void Blit(IImage image, POINT position, RECT source);

        /// <summary>Fill area (the whole surface when null) with color.</summary>
        void Fill(COLOR color, RECT? area = null);
    }

    public interface IFontProvider
    {
        IFont LoadFont(string path, int size);
    }

    public interface IFont
    {
        IImage Render(string text, bool antialias, COLOR color);
    }

    public interface ISound
    {
        void Play();

        /// <summary>Length in seconds.</summary>
        double GetLength();
    }

    public interface IMusic
    {
        void Play();
        void Stop();
        bool Stopped { get; }

        /// <summary>Set one of the music's volume layers (0: base, 1: fade); they multiply.</summary>
        void SetVolume(int layer, double volume);
    }

    /// <summary>
    /// The save database: one open file at a time, tables of string values under int keys.
    /// </summary>
    public interface IDBProvider
    {
        /// <summary>Values longer than this are compressed before they are stored.</summary>
        int StringCompressionLimit { get; }

        void CreateNew(string file);
        void Open(string file);
        void Close();
        IDBTable CreateTable(string name);
        IDBTable GetTable(string name);
        void Begin();
        void Commit();
    }

    public interface IDBTable
    {
        void Insert(int key, string value);
        void Set(int key, string value);
        string GetValue(int key);
    }

    public interface IFileSystemProvider
    {
        bool Exists(string path);
        void Delete(string path);
        string ReadAllText(string path);
        void WriteAllText(string path, string text);
    }
}
