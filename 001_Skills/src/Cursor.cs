using System;
using MidBossClassic.Skills;

namespace MidBossClassic
{
    /// <summary>
    /// The targeting reticule: it moves within Range steps of Source, and Func runs when the target is confirmed.
    /// </summary>
    public class Cursor
    {
        public int X;
        public int Y;
        public bool Visible;
        public int Range = 1;
        public Skill Skill;
        public Action Func;
        private POINT source;

        /// <summary>
        /// Where targeting starts from; setting it puts the cursor there.
        /// </summary>
        public POINT Source
        {
            get { return source; }
            set
            {
                source = value;
                X = value.X;
                Y = value.Y;
            }
        }

        /// <summary>
        /// Move by x, y (to x, y when absolute); false, and no move, when that is out of range.
        /// </summary>
        public bool TryMove(int x, int y, bool absolute = false)
        {
            int newX = absolute ? x : X + x;
            int newY = absolute ? y : Y + y;
            if (Math.Max(Math.Abs(newX - source.X), Math.Abs(newY - source.Y)) > Range)
                return false;
            X = newX;
            Y = newY;
            return true;
        }
    }
}
