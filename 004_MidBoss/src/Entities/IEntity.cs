/*
 * Contract for anything placed in a level, extending IDescriptor. It covers a grid Position as a
 * Point beside a float DisplayPosition for drawing, identity and naming, persistence to and from
 * an XElement, rendering and shaking, movement checks and placement, and lifecycle hooks such as
 * PostLoad, OnFinishLoad and Despawn. OnMove and OnLoad let other code react when the entity moves
 * or loads.
 */
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using System;
using MidBoss.Graphics.Sprites;
using MidBoss.Graphics;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;
using MidBoss.Environments;

namespace MidBoss.Entities
{
    public interface IEntity : IDescriptor
    {
        Int64 ID { get; }

        /// <summary>
        /// Position has no setter here; through this interface it changes only via the SetPosition
        /// overloads.
        /// </summary>
        Point Position { get; }
        Vector2 DisplayPosition { get; set; }
        Int32 Height { get; set; }
        Int32 X { get; }
        Int32 Y { get; }
        Boolean Clips { get; set; }

        event MoveHandler OnMove;
        event LoadHandler OnLoad;

        ISprite Sprite { get; set; }

        // Data
        String Name { get; }
        String DisplayName { get; }

        String CustomName { get; set; }

        Direction Direction { get; set; }

        XElement Save();
        void Load(XElement xml);

        Level World { get; set; }

        /// <summary>
        /// strict and ability both default to false, so a plain call gets the non-strict,
        /// non-ability check.
        /// </summary>
        bool HasLineOfSight(Int32 x, Int32 y, Boolean strict = false, bool ability = false);

        void Update(TimeSpan totalGameTime);
        void Render(SpriteBatch batch, Vector2 position, Color color, Boolean occludes, float z, SpriteRot rot);
        void Shake(float amount, TimeSpan duration, bool reversed = false, bool scaleWithAnimationSpeed = true);

        /// <summary>
        /// The Point and coordinate overloads take the same flags: reachability is checked and
        /// cutscene triggers are respected unless the caller says otherwise.
        /// </summary>
        bool CanMoveTo(Point to, Boolean checkReachable = true, bool ignoreCutsceneTriggers = false);
        bool CanMoveTo(Int32 x, Int32 y, Boolean checkReachable = true, bool ignoreCutsceneTriggers = false);
        /// <summary>
        /// This overload has no defaults, so callers state both flags; the one below defaults
        /// recentre to true.
        /// </summary>
        void SetPosition(Point pos, Boolean validateMove, Boolean checkReachable);
        void SetPosition(Point pos, Boolean recentre = true);
       
        void CancelAnimation();

        Animation Animation { get; set; }
        Boolean Moving { get; }

        void AttachEmitter(Emitter emitter);

        Single Alpha { get; set; }
        Single Rotation { get; set; }

        PivotPoint Pivot { get; set; }

        Boolean CanSave { get; }

        void Despawn();

        Color Color { get; set; }

        IEntity SpawnedBy { get; set; }

        void ReloadGraphics();

        SpawnableAttribute Spawnable { get; }

        Int32 Seed { get; set; }

        void PostLoad();

        Vector2 ShakeOffset { get; }

        MetaInformation Meta { get; }

        String GetCauseOfDeath();

        void OverwriteID(Int64 id);
        
        void OnFinishLoad();

        Boolean DoNotLowerCaseName { get; set; }
    }
}
