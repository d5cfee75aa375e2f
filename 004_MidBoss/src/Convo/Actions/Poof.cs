/*
 * Despawns the action's entity, if it has one, and ends at once; the Direction property is not
 * read.
 */
namespace MidBoss.Convo.Actions
{
    public class Poof : ConvoAction
    {
        public Direction Direction { get; set; }

        public Poof()
        {

        }

        public override void Start()
        {
            base.Start();

            if (Entity != null)
            {
                Entity.Despawn();
            }
            ended = true;
        }
    }
}
