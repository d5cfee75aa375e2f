using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.GameModes;
using MidBoss.GUI;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace MidBoss.Convo.Actions
{
    /// <summary>
    /// A conversation action that moves the in-game camera.
    /// </summary>
    public class Camera : ConvoAction
    {
        /// <summary>
        /// Gets or sets the time to spend moving.
        /// </summary>
        public double Time { get; set; }
        /// <summary>
        /// Gets or sets whether the camera should lerp to the player's
        /// current position.
        /// </summary>
        public bool ToPlayer { get; set; }
        /// <summary>
        /// Gets or sets the X-coordinate of the desired camera position.
        /// </summary>
        public double X { get; set; }
        /// <summary>
        /// Gets or sets the Y-coordinate of the desired camera position.
        /// </summary>
        public double Y { get; set; }
        /// <summary>
        /// Gets or sets a set of entities to zoom to.
        /// </summary>
        public List<IEntity> Entities { get; set; }

        private bool started;

        /// <summary>
        /// Creates a new instance of the Camera class.
        /// </summary>
        public Camera() : base()
        {
            // The default move time is 0.25 s.
            this.Time = 0.25;
        }

        /// <summary>
        /// Starts the action.
        /// </summary>
        public override void Start()
        {
            base.Start();
            // Precedence: a non-empty Entities list, then ToPlayer, then the X/Y point.
            if (this.Entities != null && this.Entities.Count > 0)
            {
                Engine.Renderer.Camera.Lerp(Time, this.Entities.ToArray());
            }
            else if (ToPlayer)
            {
                Engine.Renderer.Camera.LerpToPlayer(Time);
            }
            else Engine.Renderer.Camera.Lerp(new Vector2((float)this.X, (float)this.Y), Time);
            // Lerping is false before the move begins, so without this flag Ended would report
            // true before Start.
            started = true;
        }

        /// <summary>
        /// Gets whether this action has ended.
        /// </summary>
        public override bool Ended
        {
            // The action ends when the camera stops lerping. Neither the ended field nor Cancelled
            // is consulted here.
            get { return (started && !Engine.Renderer.Camera.Lerping); }
        }
    }
}
