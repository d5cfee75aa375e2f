/*
 * Unlocks the upgrade found under the Type key for the player, then ends the step; with no player
 * it only ends.
 */
using System;
using MidBoss.Items.Upgrades;

namespace MidBoss.Convo.Actions
{
    public class UnlockUpgrade : ConvoAction
    {
        public string Type
        {
            get;
            set;
        }

        public UnlockUpgrade()
        {

        }

        public override void Start()
        {
            base.Start();

            if (Engine.Player != null)
            {
                Engine.Player.UnlockUpgrade(Upgrade.Upgrades[Type]);
            }
            ended = true;
        }
    }
}
