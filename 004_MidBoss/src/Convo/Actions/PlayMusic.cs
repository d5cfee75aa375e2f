/*
 * With a Name set, stops all music, locks the music player and plays the named song; with no Name,
 * stops all music and unlocks the player. Either way the action ends at once.
 */
using MidBoss.Entities;
using MidBoss.GameModes;
using MidBoss.GUI;
using Microsoft.Xna.Framework;

namespace MidBoss.Convo.Actions
{
    public class PlayMusic : ConvoAction
    {
        public PlayMusic() : base()
        {
        }

        public override void Start()
        {
            base.Start();
            if (this.Name != null)
            {
                Engine.Music.StopAll();
                Engine.Music.Locked = true;
                Engine.Music.PlayByName(this.Name);
            }
            else
            {
                // Leaving Name unset is how a script clears the lock set by an earlier PlayMusic.
                Engine.Music.StopAll();
                Engine.Music.Locked = false;
            }
            this.ended = true;
        }
        
        /// <summary>
        /// Sets the name of the song to play.
        /// </summary>
        public string Name { get; set; }
    }
}
