/*
 * A conversation step that waits Duration seconds by queuing a pause action on the player's
 * mobile, and moves the conversation on when that pause finishes.
 */
using System;
using MidBoss.Combat;
using MidBoss.Entities;

namespace MidBoss.Convo.Actions
{
    public class Pause : ConvoAction
    {
		#region Properties

		private PauseAction pause;

        public double Duration { get; set; }
        public override bool Ended => Cancelled || (Started && pause.Ended);

        #endregion Properties

        #region Constructors

        public Pause()
		{
		}


		#endregion Constructors

		#region Methods

		public override void Start()
		{
			base.Start();

			this.pause = new PauseAction(Engine.Player.Mobile, TimeSpan.FromSeconds(Duration));
			this.pause.OnFinish += (a) =>
			{
				// A step cancelled while the pause runs ends without advancing the conversation.
				if(!Cancelled)
					Conversation.Next();
			};

			ActiveActions.AddToQueue(this.pause);
		}

		#endregion Methods
	}
}
