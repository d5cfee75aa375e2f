/*
 * Plays the sound resource named by Name, skips it when no sound is found, and ends without
 * waiting for playback.
 */
namespace MidBoss.Convo.Actions
{
    public class Sound : ConvoAction
    {
        public string Name { get; set; }

        public Sound()
        {
        }

        public override void Start()
        {
            base.Start();
            Galsavel.Framework.Xna.Audio.Sound sound = Resources.GetSound(Name);
            if (sound != null)
                sound.Play();
            ended = true;
        }
    }
}
