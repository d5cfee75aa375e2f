/*
 * Fills Entities with the Chimera's entity and the player's mobile, then runs the base Camera
 * start so the camera lerps to frame both; any Entities set earlier are replaced.
 */
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.GameModes;
using MidBoss.GUI;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace MidBoss.Convo.Actions
{
    public class CameraFinalBoss : Camera
    {
        public CameraFinalBoss() : base()
        {
        }

        public override void Start()
        {
            this.Entities = new List<IEntity>();
            this.Entities.Add(Conversation.Game.FindCharacterEntity(Characters.Chimera));
            this.Entities.Add(Engine.Player.Mobile);
            base.Start();
        }
    }
}
