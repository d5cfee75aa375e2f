/*
 * Holds the color, name, floor, turn count and text lines shown on a death card, and fills in null
 * text with defaults when it is built.
 */
using Microsoft.Xna.Framework;

namespace MidBoss.Graphics.DeathCard
{
    public class DeathCardInfo
    {
        public Color Color;
        public string Name;
        public int Floor;
        public int TurnsSurvived;
        public string Line0;
        public string Line1;
        public string Line2;
        public string LongLine;

        public DeathCardInfo(Color color, string name, int floor, int turnsSurvived, string line0, string line1, string line2, string longLine)
        {
            Color = color;
            // A null name falls back to the player's mobile name, or to "Unknown" when there is no
            // player or no mobile.
            this.Name = name ?? (Engine.Player != null && Engine.Player.Mobile != null ? Engine.Player.Mobile.Name : "Unknown");
            Floor = floor;
            TurnsSurvived = turnsSurvived;
            // Null lines become empty strings, so the text is not null right after construction.
            Line0 = line0 ?? "";
            Line1 = line1 ?? "";
            Line2 = line2 ?? "";
            LongLine = longLine ?? "";
        }
    }
}
