/*
 * Drives a three-phase vomit attack, with a 0.15 s wind-up, a 0.75 s spew and a 0.15 s recovery
 * handed to the base AttackAnimation. Start chooses the facing, the spot beside the target the
 * attacker moves to (toPos) and any extra lift (toHeight), and builds the VomitEmitter. During
 * wind-up the source hops and slides there. StartAttack launches the stream, a VomitSplashEmitter,
 * a target shake and the sound, and recovery hops the source back to startPos. Start has to run
 * before the phase methods, because they read toPos, toHeight, vomitDir and vomitEmitter.
 */
using System;
using MidBoss.Combat;
using MidBoss.Environments;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using MidBoss.Entities;
using MidBoss.Graphics.Sprites;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
    public class VomitAnimation : AttackAnimation
    {
        /// <summary>
        /// Rebuilt for both wind-up and recovery with a height of 8 and that phase's length; its
        /// Height is floored and added on top of the linear lift.
        /// </summary>
        Hop bounce;

        Vector2 toPos;
        VomitEmitter vomitEmitter;
        /// <summary>
        /// Extra pixel height so the mouth sits at least 16 screen pixels above the ground point at
        /// toPos; it stays 0 when the gap is already that large.
        /// </summary>
        int toHeight;

        /// <summary>
        /// attackDir faces the target, while vomitDir can be turned Left or Right by the tile
        /// checks in Start and is used only while spewing.
        /// </summary>
        Direction vomitDir;
        Direction attackDir;

        public VomitAnimation(BaseAttack attack) : base(attack, TimeSpan.FromSeconds(0.15), TimeSpan.FromSeconds(0.75), TimeSpan.FromSeconds(0.15))
        { }

        public override void Start()
        {
            base.Start();

            attackDir = Entity.GetDirection(Attack.Source.DisplayPosition, Attack.Target.DisplayPosition);
            vomitDir = attackDir;

            Attack.Source.Direction = attackDir;

            toPos = Attack.Target.DisplayPosition;

            // Compares the tiles at the target's (X+1, Y-1) and (X-1, Y+1): a mirrored source
            // turns Left when only the first is walkable, and an unmirrored one turns Right when
            // only the second is.
            if (Attack.Source.Sprite != null && Attack.Source.Sprite.Mirrored)
            {
                Tile upTile = Attack.Source.World[Attack.Target.X + 1, Attack.Target.Y - 1];

                if (upTile.IsWalkable)
                {
                    Tile downTile = Attack.Source.World[Attack.Target.X - 1, Attack.Target.Y + 1];

                    if (!downTile.IsWalkable)
                    {
                        vomitDir = Direction.Left;
                    }
                }
            }

            if (Attack.Source.Sprite != null && !Attack.Source.Sprite.Mirrored)
            {
                Tile upTile = Attack.Source.World[Attack.Target.X + 1, Attack.Target.Y - 1];

                if (!upTile.IsWalkable)
                {
                    Tile downTile = Attack.Source.World[Attack.Target.X - 1, Attack.Target.Y + 1];

                    if (downTile.IsWalkable)
                    {
                        vomitDir = Direction.Right;
                    }
                }
            }

            // Mirrored is read again after this; Direction goes back to attackDir at the end of
            // Start, and StartAttack sets vomitDir again.
            Attack.Source.Direction = vomitDir;

            // Places the source on a diagonal next to the target, 0.35 tiles per axis when the
            // neighbouring tile on that side is not walkable and 0.6 otherwise, toward (-X, +Y)
            // when mirrored and (+X, -Y) when not.
            if (Attack.Source.Sprite != null && Attack.Source.Sprite.Mirrored)
            {
                Tile upTile = Attack.Source.World[Attack.Target.X + 1, Attack.Target.Y - 1];
                toPos += !upTile.IsWalkable ? new Vector2(-0.35f, 0.35f) : new Vector2(-0.6f, 0.6f);
            }
            else
            {
                var downTile = !Attack.Source.World[Attack.Target.X - 1, Attack.Target.Y + 1].IsWalkable;
                toPos += downTile ? new Vector2(0.35f, -0.35f) : new Vector2(0.6f, -0.6f);
            }

            vomitEmitter = new VomitEmitter(Attack.Source, Attack.Target);

            // Parent is tilted to -0.2, the angle AnimateAttack reaches, while the mouth offset is
            // measured, and it is set back to 0 afterwards.
            Parent.Rotation = -0.2f;

            Vector3 screenTo = Engine.Renderer.WorldToScreen(new Vector3(toPos.X, 0, toPos.Y));

            Vector3D worldFrom = Renderer.PositionToWorld(toPos, 0);
            Vector3 screenFrom = Engine.Renderer.WorldToScreen(worldFrom);

            Vector3 screenMouthPos = new Vector3((Parent.Sprite != null && Parent.Sprite.Mirrored) ? screenTo.X - vomitEmitter.MouthOffset.X : screenTo.X + vomitEmitter.MouthOffset.X, screenTo.Y - vomitEmitter.MouthOffset.Y, screenTo.Z);

            // a is the pixel gap from the ground point at toPos up to the mouth; for example a =
            // 10.5 gives toHeight = Ceiling(5.5) = 6, matching the 16-pixel floor VomitEmitter
            // puts on its arc height.
            float a = screenFrom.Y - screenMouthPos.Y;

            if (a < 16)
            {
                float c = (16 - a);
                toHeight = Calc.Ceiling(c);
            }

            Parent.Rotation = 0;

            Attack.Source.Direction = attackDir;
        }

        protected override void StartWindUp()
        {
            bounce = new Hop(8, WindUpTime);
        }

        protected override void AnimateWindUp(TimeSpan time, TimeSpan elapsed)
        {
            bounce.Update(elapsed);

            // part runs from 0 to 1 across the wind-up and lerps the lift from 0 to toHeight and
            // the position from startPos to toPos.
            float part = (float)time.Divide(WindUpTime);

            Attack.Source.Height = Calc.Floor(bounce.Height) + (int)Calc.Lerp(0, toHeight, part);
            Attack.Source.DisplayPosition = Vector2.Lerp(startPos, toPos, part);
        }

        protected override void StartAttack()
        {
            // Sets the wind-up's end pose exactly, because the last wind-up frame can stop before
            // part reaches 1.
            Attack.Source.Direction = vomitDir;
            Attack.Source.Height = toHeight;
            Attack.Source.DisplayPosition = toPos;

            // The stream starts at the parent's world position; the splash emitter reads the
            // stream's Splashing and SplashRect.
            vomitEmitter.Position = Renderer.EntityToWorld(Parent);
            vomitEmitter.Start();

            VomitSplashEmitter vse = new VomitSplashEmitter(Attack.Target, vomitEmitter);
            vse.Start();

            Attack.Target.Shake(4, TimeSpan.FromSeconds(0.75), true, true);

            // If the sound is missing, nothing is played.
            var snd = Resources.GetSound("sound_vomit");
            if (snd != null)
            {
                snd.Play();
            }
        }

        protected override void AnimateAttack(TimeSpan time, TimeSpan elapsed)
        {
            float part = (float)time.Divide(AttackTime);

            // The tilt reaches -0.2 in the first quarter of the spew and stays there.
            Attack.Source.Rotation = Calc.Lerp(0, -0.2f, Calc.Clamp(part * 4, 0, 1));
        }

        protected override void StartRecover()
        {
            base.StartRecover();

            // Recovery starts from the spewing pose, and height lerps from toHeight back to 0
            // while a new hop plays.
            bounce = new Hop(8, RecoverTime);

            Attack.Source.DisplayPosition = toPos;

            Attack.Source.Rotation = -0.2f;
        }

        protected override void AnimateRecover(TimeSpan time, TimeSpan elapsed)
        {
            bounce.Update(elapsed);

            float part = (float)time.Divide(RecoverTime);

            Attack.Source.Height = Calc.Floor(bounce.Height) + (int)Calc.Lerp(toHeight, 0, part);
            Attack.Source.DisplayPosition = Vector2.Lerp(toPos, startPos, part);

            // The tilt returns to 0 within the first third; for example part 0.1 gives -0.2 + 0.2
            // × 0.3 = -0.14.
            Attack.Source.Rotation = Calc.Lerp(-0.2f, 0, Calc.Clamp(part * 3, 0, 1));
        }

        public override void Finish()
        {
            base.Finish();

            // Clears the tilt and restores the facing toward the target, undoing vomitDir.
            Attack.Source.Rotation = 0;
            Attack.Source.Direction = attackDir;
        }
    }
}
