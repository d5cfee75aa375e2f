/*
 * Shows a prompt and, when the player accepts it, moves the player's mobile straight to a stored
 * tile on this portal's floor. CreatePrompt supplies the question and OnAccept makes the move.
 * SaveToXml and LoadFromXml carry Destination alongside the base portal's own data.
 */
using System.Xml.Linq;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna.GUI;
using Microsoft.Xna.Framework;
using MidBoss.GUI;

namespace MidBoss.Entities
{
    /// <summary>
    /// The portal on the last floor that takes a player who came back to life to the boss's hall.
    /// </summary>
    [Spawnable("Fire Portal")]
    public class FirePortal : Portal
    {
        private Point destination;

        public override string GraphicsResource { get { return "fireportal"; } }
        public override string OverlayGraphicsResource { get { return "fireportal_overlay"; } }
        public override string StaticGraphicsResource { get { return "texture_fireportal_bg"; } }
        public override string CloudsGraphicsResource { get { return "texture_fireportal_clouds"; } }

        public FirePortal(long? id = null)
            : base(id)
        {
        }

        /// <summary>
        /// The tile the portal takes the player to.
        /// </summary>
        public Point Destination
        {
            get { return destination; }
            set { destination = value; }
        }

        public override IPortalPrompt CreatePrompt()
        {
            return new TeleportPrompt("Step through the portal?");
        }

        protected override void OnAccept(Widget source)
        {
            // The prompt closes in every case. The move is made only when the player's mobile
            // exists and stands in this portal's world, because Destination is a tile of this
            // floor.
            source.Close();
            var mobile = Engine.Player != null ? Engine.Player.Mobile : null;
            if (mobile == null || World == null || mobile.World != World)
                return;
            // Any move in progress is cancelled before the jump. The drawn position is then set to
            // the middle of the destination tile, so tile 4,7 is drawn at 4.5,7.5.
            mobile.CancelMove();
            mobile.SetPosition(destination, false, false);
            mobile.DisplayPosition = new Vector2(destination.X + 0.5f, destination.Y + 0.5f);
        }

        protected override void SaveToXml(XElement xml)
        {
            xml.Add(destination.ToXml("destination"));
            base.SaveToXml(xml);
        }

        protected override void LoadFromXml(XElement xml)
        {
            var dest = xml.ElementByName("destination");
            // A save without a destination element leaves the field at its default of 0,0.
            if (dest != null)
                destination = destination.FromXml(dest);
            base.LoadFromXml(xml);
        }
    }
}
