/*
 * Fades an entity from its alpha to zero over one second and then despawns it in Finish;
 * CreateEmitter separately builds a half-second DespawnEmitter for the same entity.
 */
using Galsavel.Framework;
using System;
using Microsoft.Xna.Framework;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    public class DespawnAnimation : Animation {
        private float baseAlpha;
        public DespawnAnimation(IEntity entity)
            : base(AnimationType.Other, entity, TimeSpan.FromSeconds(1)) {
                pauses = false;
                // Read in the constructor, so the fade starts from the alpha the entity had when
                // the animation was created.
                baseAlpha = Parent.Alpha;
        }

        public static DespawnEmitter CreateEmitter(IEntity entity) {
            return new DespawnEmitter(entity, TimeSpan.FromSeconds(0.5));
        }

        public override void Animate(TimeSpan elapsed) {
            base.Animate(elapsed);
            // Once time reaches duration, alpha is pinned to 0 so an overshooting frame never
            // lerps past zero.
            if(time >= duration) {
                Parent.Alpha = 0;
                return;
            }

            // Linear fade; with baseAlpha 1, at 0.25 s alpha is 0.75.
            Parent.Alpha = Calc.Lerp(baseAlpha, 0, (float)time.Divide(duration));
        }

        public override void Finish() {
            base.Finish();
            if(Parent != null)
                Parent.Despawn();
        }

        public override bool Ended {
            get {
                return base.Ended;
            }
        }
    }
}
