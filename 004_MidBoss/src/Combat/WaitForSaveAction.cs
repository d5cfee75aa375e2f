using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using System;
using MidBoss.Environments;
using MidBoss.Entities;
using MidBoss.GUI;

namespace MidBoss.Combat
{
    /// <summary>
    /// A game action that waits until a save is complete to proceed.
    /// </summary>
    public class WaitForSaveAction : GameAction
    {
        private SaveFile save;
        private bool doneSaving;
        private bool saveWhenDoneSaving;

        private bool done;

        /// <summary>
        /// Creates a new instance of the WaitForSaveAction class.
        /// </summary>
        /// <param name="source">
        /// The mob that caused this action.
        /// </param>
        /// <param name="save">
        /// The save to wait for.
        /// </param>
        public WaitForSaveAction(IMobile source, SaveFile save, bool saveWhenDoneSaving)
            : base(source)
        {
            this.save = save;
            this.saveWhenDoneSaving = saveWhenDoneSaving;
        }

        /// <summary>
        /// Update the action.
        /// </summary>
        public override void Update(TimeSpan totalGameTime)
        {
            // done is only recomputed here, so Ended cannot become true before an update runs.
            this.done = this.IsDone();
        }

        private bool IsDone()
        {
            // While a save is running, keep waiting.
            if (!this.save.Saving)
            {
                // The save is idle. Without saveWhenDoneSaving, the action is finished.
                if (!this.saveWhenDoneSaving)
                {
                    return true;
                }
                else if (this.doneSaving)
                {
                    return true;
                }

                // The flag is set before the save starts, so the next idle check ends the action.
                // This means exactly one extra save runs after the one being waited on.
                this.doneSaving = true;
                this.save.StartSave();
                return false;
            }
            return false;
        }

        /// <summary>
        /// Gets whether the action has ended.
        /// </summary>
        public override bool Ended
        {
            get
            {
                if (base.Ended)
                {
                    return true;
                }
                return this.done;
            }
        }

        /// <summary>
        /// Returns that this action does pause.
        /// </summary>
        public override bool Pauses { get { return true; } }
    }
}
