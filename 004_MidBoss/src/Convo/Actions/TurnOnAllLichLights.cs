/*
 * Lights every turned-off candlestick in the player's world by passing the shared TurnOnLights
 * helper a predicate that accepts any position, then ends.
 */
namespace MidBoss.Convo.Actions
{
    public class TurnOnAllLichLights : ConvoAction
    {
        public TurnOnAllLichLights()
        {
        }

        public override void Start()
        {
            base.Start();
            CorridorMarchAction.TurnOnLights(Engine.Player.Mobile, (Entities.IEntity ent, Microsoft.Xna.Framework.Point pos) =>
            {
                return true;
            });
            ended = true;
        }
    }
}
