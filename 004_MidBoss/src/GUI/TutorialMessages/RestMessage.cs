/*
 * Tutorial message suggesting a rest. It is eligible when a player mobile exists with under 5
 * mana, no mobs are visible, and the LowManaMessage was last seen no earlier than its Modified
 * value.
 */
using System;
using Galsavel.Framework;
using System.Collections.Generic;

namespace MidBoss.GUI.TutorialMessages
{
    public class RestMessage : TutorialMessage
    {
        public RestMessage()
            : base(TutorialMsgType.Rest, new DateTime(2017, 5, 17))
        { }

        public override bool CheckState()
        {
            // The null checks come first, so short-circuiting stops Mana from being read when the
            // player or mobile is missing.
            return
                Tutorial.Player != null &&
                Tutorial.Player.Mobile != null &&
                Tutorial.Player.Mobile.Mana.Current < 5f &&
                !Tutorial.MobsVisible &&
                (Tutorial.GetMessage<LowManaMessage>().LastSeen >= Tutorial.GetMessage<LowManaMessage>().Modified);
        }

        public override IEnumerable<string> Script
        {
            get
            {
                yield return "Mid; mood: oh|Hey Boss, now that there's no monsters around it's the perfect time to rest and regain our mana!";
                // The Rest binding text is read when this line is enumerated.
                yield return $"mood: normal|Just press {GetBindString(InputTypes.Rest, true, true, " or ")} and you'll pass turns until your mana and stamina is back up to full.";
                yield return "pos: 0.0+" + (100 + Engine.GuiMargin).ToStringInvariant() + ", 1.0-" + (145 + Engine.GuiMargin).ToStringInvariant() + "|Or you can click the rest button down here.";
                yield return $"mood: wink|Go ahead Boss, catch some Z's! I'll protect you.";
            }
        }
        public override ExperienceLevel Experience => ExperienceLevel.Intermediate;
    }
}
