/*
 * Declares the contract for one conversation step, the mood values and the conversation-end
 * callback type. An action receives its settings as a string dictionary plus the game, is started
 * with Start, then reports completion through Ended or is stopped with Cancel.
 */
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xml;
using MidBoss.Entities;
using MidBoss.GameModes;
using MidBoss.Graphics.Sprites;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Input;
using System.Collections.Generic;

namespace MidBoss.Convo
{
    public delegate void ConversationEndHandler(Conversation convo);

    public enum Mood
    {
        Normal,
        Wicked,
        Kiss,
        Wink,
        Oh,
    }

    public interface IConvoAction
    {
        bool Ended { get; }
        void Start();
        void SetProperties(Dictionary<string, string> values, MainGame game);
        void Cancel();

        Character Character { get; set; }
        IEntity Entity { get; set; }
        Conversation Conversation { get; set; }
    }
}
