/*
 * Conversation step that turns on the turn-order display when started and finishes immediately.
 */
using Galsavel;
using Galsavel.Framework.Networking;
using MidBoss.PC;

namespace MidBoss.Convo.Actions {
	public class ShowTurnOrder : ConvoAction {
		public ShowTurnOrder() : base() {

		}
		public override void Start() {
			base.Start();
			Conversation.ShowTurnOrder = true;
		}
		public override void Cancel() {
			base.Cancel();
			
		}
		public override bool Ended {
			get {
				// No waiting: the step ends once Start has run or it has been cancelled.
				return Cancelled || Started;
			}
		}
	}
}
