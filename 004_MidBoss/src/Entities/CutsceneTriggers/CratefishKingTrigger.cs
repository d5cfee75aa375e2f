/*
 * Spawnable cutscene trigger that builds the cratefish king scene from Convo.Scenes when fired,
 * passes it to the base Trigger overload, and reports CutsceneType.CratefishKing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Entities.CutsceneTriggers
{
	[Spawnable("Cutscene.CratefishKing")]
	public class CratefishKingTrigger : CutsceneTrigger
	{
		public CratefishKingTrigger(long? id = null) : base(id)
		{
		}

		public override void Trigger()
		{
            var triggered = Convo.Scenes.CratefishKing();
            base.Trigger(triggered);
		}

        public override CutsceneType CutsceneType { get { return MidBoss.Entities.CutsceneType.CratefishKing; } }
	}
}
