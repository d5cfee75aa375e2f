/*
 * Flash step fires only on a mover's first move, and only for the player or a mob that has aggro;
 * in any other case it returns false. When it fires, it adds Haste, plays a stamina buff animation
 * at volume 0.35 and logs the activation. The sound is muted if flash step sound is disabled or
 * moves are instant.
 */
using Galsavel.Framework;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;

namespace MidBoss.Entities.Masteries.Effects
{
	public class FlashStep : MasteryEffect
	{
		public override string Name { get { return "Flash step"; } }
		public override bool IsAttack { get { return false; } }

		public override bool OnMove(IMobile source, bool firstMove, bool isReroll)
		{
			if (firstMove == false)
			{
				return false;
			}

			if (source.IsPlayer == false && source.Aggro == false)
			{
				return false;
			}

			source.Buffs.Add(new Haste());
			var buff = new StaminaBuffAnimation(source, null)
			{
				Volume = 0.35f
			};

			if (Engine.DisableFlashStepSound || Engine.InstantMoves)
			{
				buff.Sound = null;
			}

			buff.Start();

			ItemMastery.ShowActivationMessage(source, null, this, isReroll);

			return true;
		}
	}
}
