/*
 * Holds game-wide static settings and shared references (game, file system, player) plus helpers
 * for a short message log, display names, distance and sound playback. Game stays null until
 * SetGameRef is called.
 */
using System;
using System.Collections.Generic;

namespace MidBossClassic
{
    public static class Engine
    {
        public static int TileSize = 16;
        public static int ScreenWidth = 320;
        public static int ScreenHeight = 240;
        public static int Scale = 2;
        public static int RoomSize = 8;
        public static int FloorWidth = 8;
        public static int FloorHeight = 5;
        public static int MinScale = 1;
        public static int MaxScale = 4;
        public static Game Game;
        public static IFileSystemProvider FileSystem { get; set; }
        public static Pc.Player Player = new Pc.Player();

        public static List<string> LogText = new List<string>();

        /// <summary>
        /// New messages go in at index 0, so the list reads newest first; trimming is checked only
        /// once the count exceeds 20.
        /// </summary>
        public static void Log(string text)
        {
            if (LogText.Count > 20)
                LogText.Pop();
            LogText.Insert(0, text);
        }

        public static void ClearLog()
        {
            LogText.Clear();
        }

        /// <summary>
        /// The player's own mobile is reported as "You"; any other mob supplies its own name.
        /// </summary>
        public static string GetName(Mobs.Mobile mob)
        {
            if (mob == Player.Mobile)
                return "You";
            else
                return mob.GetName();
        }

        public static void SetGameRef(Game mainGame)
        {
            Game = mainGame;
        }

        /// <summary>
        /// Euclidean distance, e.g. (0,0) to (3,4) gives sqrt(9+16) = 5.
        /// </summary>
        public static double Dist(double x1, double y1, double x2, double y2)
        {
            return Math.Sqrt(Math.Pow(x1 - x2, 2) + Math.Pow(y1 - y2, 2));
        }

        /// <summary>
        /// A null sound is ignored, and any exception from Play is caught and printed to the
        /// console, so a sound failure does not reach the caller.
        /// </summary>
        public static void PlaySound(ISound sound)
        {
            if (sound != null)
            {
                try
                {
                    sound.Play();
                }
                catch
                {
                    Console.WriteLine(string.Format("Sound error in sound {0}", sound));
                }
            }
        }

    }
}
