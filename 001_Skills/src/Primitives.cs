using System;

namespace MidBossClassic
{
    /// <summary>
    /// A tile or pixel position.
    /// </summary>
    public struct POINT : IEquatable<POINT>
    {
        public int X;
        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(POINT other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is POINT && Equals((POINT)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", X, Y);
        }
    }

    /// <summary>
    /// A rectangle; Right and Bottom are exclusive.
    /// </summary>
    public struct RECT
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public RECT(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int Right
        {
            get { return X + Width; }
        }

        public int Bottom
        {
            get { return Y + Height; }
        }
    }

    /// <summary>
    /// An RGB colour.
    /// </summary>
    public struct COLOR
    {
        public byte R;
        public byte G;
        public byte B;

        public COLOR(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }
    }

    public enum Align
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// What the game is doing, and so where input goes.
    /// </summary>
    public enum Mode
    {
        TitleScreen,
        MainMenu,
        InGameMenu,
        Options,
        Default,
        Target,
        Attack,
        EndTurn,
        AI,
        SkillPane,
        StatsPane,
        FormPane,
        Possession,
        Dead
    }

    /// <summary>
    /// An input event the host passes to Game.Run.
    /// </summary>
    public class MBClassicEvent
    {
        public enum EventType
        {
            Quit,
            KeyDown,
            KeyUp
        }

        public EventType Type;
        public int Key;

        public MBClassicEvent(EventType type)
        {
            Type = type;
        }
    }
}

namespace MidBossClassic.Ai
{
    public enum ActivityType
    {
        Move,
        Attack
    }
}

namespace MidBossClassic.Music
{
    public enum MusicEvent
    {
        Damaged
    }
}

namespace MidBossClassic.Options
{
    public enum OptionType
    {
        Int,
        Float,
        Boolean,
        // MenuOptionBool sets Bool where the options menu reads Boolean: one value under both names
        Bool = Boolean,
        String,
        Key,
        Header,
        Blank
    }
}
