/*
 * Defines a bookshelf tutorial message whose dialogue lines come lazily from an iterator and which
 * is marked for advanced players.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MidBoss.GUI.TutorialMessages
{
    public class BookshelfMessage : TutorialMessage
    {
        /// <summary>
        /// Passes the bookshelf message type and a fixed timestamp to the base class.
        /// </summary>
        public BookshelfMessage() : base(TutorialMsgType.Bookshelves, new DateTime(2017, 5, 29)) { }

        /// <summary>
        /// Returns false whatever the game state is.
        /// </summary>
        public override bool CheckState() { return false; }

        public override IEnumerable<string> Script {
            get {
                // Each entry puts settings before the '|' and the dialogue after it; only this
                // first entry names a speaker.
                yield return "Mid; mood: normal|Hey Boss, I see you're smashing a lot of bookshelves!";
                yield return "mood: wink|Now I love to take out my aggression on inanimate objects as much as the next limbless demonic spirit...";
                yield return "mood: normal|But you should know that the first time you hit a bookshelf you'll get any loot from it, just like a chest!";
                yield return "mood: normal|You won\'t get any extra loot from smashing them completely into tiny bits, Boss. Although you might get some satisfaction!";
            }
        }
        public override ExperienceLevel Experience {
            get { return ExperienceLevel.Advanced; }
        }
    }
}
