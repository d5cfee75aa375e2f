/*
 * Holds a conversation speaker's name, name color and portrait, plus a tail offset and all-caps
 * flag set after construction through public fields.
 */
using Microsoft.Xna.Framework;

namespace MidBoss.Convo
{
    public class Character
    {
        public string Name;

        public Color NameColor;

        public Portrait Portrait;

        public Point TailOffset;

        public bool AllCaps;

        public Character(string name, Color nameColor, Portrait portrait)
        {
            Name = name;
            NameColor = nameColor;
            Portrait = portrait;
        }
    }
}
