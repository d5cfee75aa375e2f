using Galsavel.Framework;
using MidBoss.GUI;
using Microsoft.Xna.Framework;

namespace MidBoss.Convo.Actions
{
    /// <summary>
    /// A conversation action that notifies the conversation that it can be skipped.
    /// </summary>
    public class NotifySkippable : ConvoAction
    {
        /// <summary>
        /// Gets or set the name of the conversation which the current conversation is skippable going to.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Starts the action.
        /// </summary>
        public override void Start()
        {
            base.Start();
            // Ends right after notifying, so the conversation does not wait on it.
            Conversation.NotifySkippable();
            ended = true;
        }
    }
}
