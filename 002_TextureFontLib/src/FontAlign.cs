namespace TextureFontLib
{
    /// <summary>
    /// How the lines of a <see cref="SpriteString"/> line up within its width.
    /// </summary>
    public enum FontAlign
    {
        Left,
        Center,
        Right
    }
}
