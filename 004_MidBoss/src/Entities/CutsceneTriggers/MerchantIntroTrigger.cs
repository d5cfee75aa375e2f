/*
 * Cutscene trigger spawnable as Cutscene.MerchantIntro: firing it calls the base Trigger(true),
 * then starts the cat merchant intro scene.
 */
using MidBoss.Convo;

namespace MidBoss.Entities.CutsceneTriggers
{
	[Spawnable("Cutscene.MerchantIntro")]
	public class MerchantIntroTrigger : CutsceneTrigger
	{
		public MerchantIntroTrigger(long? id = null)
			: base(id)
		{
		}

		public override void Trigger()
		{
			this.Trigger(true);

			Scenes.CatMerchantIntro();
		}

		public override CutsceneType CutsceneType
		{
			get { return CutsceneType.CatMerchant; }
		}
	}
}
