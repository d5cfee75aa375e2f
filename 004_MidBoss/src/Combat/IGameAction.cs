using MidBoss.Entities;
using System;

namespace MidBoss.Combat
{
    public interface IGameAction
    {
        //Moves gamestate forward one frame's worth,
        //determined by passed time
        void Update(TimeSpan totalGameTime);

        //state logic
        bool Ended { get; }
        void Start();
        void Finish();
        /// <summary>
        /// Next has a setter, so a follow-up action can be assigned after construction.
        /// </summary>
        IGameAction Next { get; set; }
        bool Pauses { get; }
        IMobile Source { get; }
    }
}
