/*
 * Spawnable cutscene trigger that starts the void portal scene when fired, then finishes through
 * the base trigger.
 */
using MidBoss.Convo;

namespace MidBoss.Entities.CutsceneTriggers
{
    [Spawnable("Cutscene.VoidPortal")]
    public class PortalTrigger : CutsceneTrigger
    {
        public PortalTrigger(long? id = null) : base(id) { }

        public override void Trigger()
        {
            Scenes.VoidPortal();
            // Called only after the scene has started, passing remove: true to the base trigger.
            base.Trigger(remove: true);
        }

        public override CutsceneType CutsceneType
        {
            get { return CutsceneType.VoidPortal; }
        }
    }
}
