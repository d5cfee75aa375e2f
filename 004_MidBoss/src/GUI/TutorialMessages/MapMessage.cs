/*
 * Tutorial message about the map and fast travel, eligible once Tutorial.ReachedSecondFloor is
 * set. Script yields a longer walkthrough at Beginner experience and a shorter one otherwise. Each
 * line places settings such as speaker, mood and pos before a | and the spoken text after it.
 */
using System;
using Galsavel.Framework;
using System.Collections.Generic;

namespace MidBoss.GUI.TutorialMessages
{
    public class MapMessage : TutorialMessage
    {
        public MapMessage()
            : base(TutorialMsgType.Map, new DateTime(2017, 11, 16))
        { }

        public override bool CheckState() => Tutorial.ReachedSecondFloor;

        public override IEnumerable<string> Script
        {
            get
            {
                // Beginner gets six lines; every other level gets four.
                if (Engine.Experience == ExperienceLevel.Beginner)
                {
                    yield return "Mid; mood: kiss|Hey Boss, you made it to the second floor, congratulations!";

                    // The pos text is built from two offsets that include Engine.GuiMargin. With a
                    // margin of 10 it reads "pos: 1.0-40, 0.0+230".
                    yield return "pos: 1.0-" +
                        (30 + Engine.GuiMargin).ToStringInvariant() +
                        ", 0.0+" +
                        (220 + Engine.GuiMargin).ToStringInvariant() +
                        "; mood: normal" +
                        "|This floor is gonna be bigger, so you should know about the map that's in the top right corner.";

                    yield return "This thing shows you what floor you're on and what's around you. Red dots are monsters!";

                    yield return "You can also fast travel by right clicking the map.";

                    // Because Script is an iterator, this binding text is built only when the line
                    // is enumerated, so it reflects the binding at that time.
                    yield return $"You can toggle the map's size by pressing the button in the top right or by pressing {GetBindString(InputTypes.ToggleMap, true, true, " or ")}.";

                    yield return "Oh by the way, some of the monsters here will be aggressive, so watch out Boss!";
                }
                else
                {
                    yield return "Mid; mood: normal|Hey Boss, you've made it to the second floor, so let me tell you about fast travel and the map.";

                    yield return "pos: 1.0-" +
                        (30 + Engine.GuiMargin).ToStringInvariant() +
                        ", 0.0+" +
                        (220 + Engine.GuiMargin).ToStringInvariant() +
                        "; mood: normal" +
                        "|The map is in this corner. You can fast travel by right clicking. The map also shows monsters as red dots.";

                    yield return $"You can toggle the map's size by pressing the button in the top right or by pressing {GetBindString(InputTypes.ToggleMap, true, true, " or ")}.";

                    yield return "Oh by the way, some of the monsters here will be aggressive, so watch out Boss!";
                }
            }
        }
        public override ExperienceLevel Experience => ExperienceLevel.Advanced;
    }
}
