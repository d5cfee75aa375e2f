/*
 * Tutorial message explaining the turn order panel, eligible once the second floor is reached
 * while mobs are visible. Its first header also carries an action: ShowTurnOrder setting next to
 * the speaker and mood.
 */
using System;
using Galsavel.Framework;
using System.Collections.Generic;
using System.Linq;

namespace MidBoss.GUI.TutorialMessages
{
    public class TurnOrderMessage : TutorialMessage
    {
        public TurnOrderMessage()
            : base(TutorialMsgType.TurnOrder, new DateTime(2017, 5, 17))
        { }

        public override bool CheckState() => Tutorial.ReachedSecondFloor && Tutorial.MobsVisible;

        public override IEnumerable<string> Script
        {
            get
            {
                yield return "Mid; mood: normal; action: ShowTurnOrder|Hey Boss, now that we've made it past the first floor you should know about the turn order.";

                // The vertical part is a fixed 0.5+0. With a GuiMargin of 10, the horizontal part
                // reads 1.0-100.
                yield return "pos: 1.0-" + (90 + Engine.GuiMargin).ToStringInvariant() + ", 0.5+0|That's this thing to the right. It's only visible when other monsters are nearby, ";

                yield return $"It shows you who will take turns in the near future. Any portrait with a gold border is us, Boss!";

                yield return $"Turns start from the bottom, and every portrait you go towards the top is another turn.";

                yield return $"Keep in mind that when it's our turn we won't show up at the bottom of the turn order, since we're already taking our turn.";
            }
        }
        public override ExperienceLevel Experience => ExperienceLevel.Intermediate;
    }
}
