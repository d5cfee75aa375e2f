/*
 * Tutorial message about the reminder character, eligible once the second floor is reached and
 * Tutorial.ReminderCount is at least 3. Its five lines set the speaker first and then change mood,
 * position and mirroring in their headers before the |.
 */
using System;
using Galsavel.Framework;
using System.Collections.Generic;

namespace MidBoss.GUI.TutorialMessages
{
    public class RemindersMessage : TutorialMessage
    {
        public RemindersMessage()
            : base(TutorialMsgType.Reminders, new DateTime(2017, 5, 17))
        { }

        public override bool CheckState() => Tutorial.ReachedSecondFloor && Tutorial.ReminderCount >= 3;

        public override IEnumerable<string> Script
        {
            get
            {
                yield return "Mid; mood: normal|Hey Boss, I know I've been telling you a lot of things and it might be a bit much to take in.";

                // With a GuiMargin of 10 this reads "pos: 1.0-110, 1.0-90", followed by mirror:
                // true.
                yield return "mood: wink; pos: " +
                    "1.0-" + (100 + Engine.GuiMargin).ToStringInvariant() + ", " +
                    "1.0-" + (80 + Engine.GuiMargin).ToStringInvariant() +
                    "; mirror: true|That's why I'm always down here in the bottom right corner, giving you helpful reminders!";

                yield return "mood: normal|Just click on me when I'm bouncing around like I've got something to say!";

                yield return $"If I have a lot to say I'll get really fired up!";

                yield return $"mood: oh|Hey Boss, does this mean there's two of me? Whoa, trippy!";
            }
        }
        public override ExperienceLevel Experience => ExperienceLevel.Advanced;
    }
}
