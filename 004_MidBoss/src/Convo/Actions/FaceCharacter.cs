/*
 * Turns the entity toward a character found in the game and ends at once, even when no matching
 * entity is found.
 */
using System;
using MidBoss.Entities;

namespace MidBoss.Convo.Actions
{
    public class FaceCharacter : ConvoAction
    {
        public Character Char { get; set; }

        public FaceCharacter()
        {
        }

        public override void Start()
        {
            base.Start();

            if (Entity != null && Char != null)
            {
                IEntity target = Conversation.Game.FindCharacterEntity(Char);
                if (target != null)
                {
                    Entity.Direction = MidBoss.Entities.Entity.GetDirection(Entity.Position, target.Position);

                    // Mirroring flips only when it matches the target's, so the two sprites end up
                    // mirrored opposite each other.
                    if (target.Sprite != null && Entity.Sprite != null && target.Sprite.Mirrored == Entity.Sprite.Mirrored)
                        Entity.Sprite.Mirrored = !Entity.Sprite.Mirrored;
                }
            }
            ended = true;
        }
    }
}
