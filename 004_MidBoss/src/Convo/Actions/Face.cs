/*
 * Turns the entity to the set Direction and ends at once; a null entity or Direction.None leaves
 * its facing unchanged.
 */
namespace MidBoss.Convo.Actions
{
    public class Face : ConvoAction
    {
        public Direction Direction { get; set; }

        public Face()
        {
        }

        public override void Start()
        {
            base.Start();

            if (Entity != null && Direction != MidBoss.Direction.None)
            {
                Entity.Direction = Direction;
            }
            ended = true;
        }
    }
}
