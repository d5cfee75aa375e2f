 /*
  * Spits acid over a target area and leaves an acid pool on every tile. It follows the same flow
  * as AcidPuddle: a copied area list, one queued animation action, a Start check that cancels if
  * the caster is null or dead, and a Finish that spawns pools, ticks them on mobiles already
  * present and starts particle emitters. It differs in using the default animation settings and
  * its own NPC usage rule.
  */
 using Galsavel.Framework;
 using Galsavel.Framework.Xna;
 using Galsavel.Framework.Xna.Audio;
 using Microsoft.Xna.Framework;
 using Microsoft.Xna.Framework.Graphics;
 using System;
 using System.Collections.Generic;
 using System.Linq;
 using MidBoss.Combat;
 using MidBoss.Attributes;
 using MidBoss.Graphics;

namespace MidBoss.Entities.Abilities {
	[Ability(ItemSuffix = "Corrosion")] 
	public class AcidReflux : Ability {
        #region Fields
        #endregion
        #region Properties
        public static double PoisonMultiplier {
            get { return 0.4; }
        }

        public override string CardText {
            get { return "Spitting acid everywhere"; }
        }
        #endregion
        #region Constructors
        public AcidReflux(IMobile owner)
            : base(owner, "Acid Reflux", "abilityicon_acid_reflux", false, false, true, 4, 0, 15, false, false, true, true, true, true, 1, true, false, false) {
        }
        #endregion

        #region Methods
        /// <summary>
        /// NPC decision: a missing owner or target, or a flying target, means no. When the target
        /// lies within Area of the owner, the chance is WEIGHT * 0.33, about one in three.
        /// Otherwise it is compared against WEIGHT 1, so with a NextDouble below 1 a target outside
        /// that range is always chosen.
        /// </summary>
        public override bool ShouldNpcUse(IMobile target) {
            if (Owner == null || target == null) { return false; }
            if (target.Flies) { return false; }
            const double WEIGHT = 1d;
            if (Entity.InRange(target.Position, Owner.Position, Area)) {
                return Owner.Random.NextDouble() < WEIGHT * 0.33d;
            }
            return Owner.Random.NextDouble() < WEIGHT;
        }
        public override bool TargetAoE(Point target, IMobile source, IEnumerable<Point> area) {
            var points = area.ToList();
            var animation = new AcidRefluxAnimation(source, target);
            var action = new AnimationAction(source, animation);
            action.OnStart += (a) => { Start(a, points, source);  };
            action.OnFinish += (a) => { Finish(a, points, source);  };
            ActiveActions.AddToQueue(action);  
            return true;
        }

        private void Start(MidBoss.Combat.GameAction action, List<Point> area, IMobile source) {
            if (source == null || source.IsDead) { action.Cancel();  }
        }

        private void Finish(MidBoss.Combat.GameAction action, List<Point> area, IMobile source) {
            foreach (Point p in area) {
                // One pool per tile, each with the caster as its Source.
                var ent = Spawner.SpawnEntity("Acid", source.World, p.X, p.Y) as AcidPool;
                ent.Source = source;
                // Mobiles already on the tile take one tick from the new pool at once; non-mobile
                // attackables are ignored.
                var vict = source.World.GetTargets(p.X, p.Y, 1, 1, true);
                foreach (MidBoss.Combat.IAttackable t in vict) {
                    var v = t as IMobile;
                    if (v != null) {
                        ent.Tick(v);
                    }
                }
                var emitter = new TileEmitter(ent.Position, Resources.GetTexture("particle_vomit"), BlendState.Additive);
                emitter.Start();
            }
        }

        protected override string GetDesc() { return "Spit a glob of acid at the target, leaving pools of acid that inflict Affliction * " + (StatusEffects.Poison.ForceMultiplier * PoisonMultiplier).RoundF(2) + " poison damage at the start of every turn."; }
        /// <summary>
        /// Damage comes from Poison.GetDamage scaled by PoisonMultiplier 0.4, and the max mirrors
        /// the min.
        /// </summary>
        public override int GetMinDamage() { return StatusEffects.Poison.GetDamage(Owner, null, (float)PoisonMultiplier); }
        public override int GetMaxDamage() { return GetMinDamage(); }
        public override string GetDamageType() { return BaseAttack.DamageTypeToString(DamageType.Poison, true); }
        #endregion
	}
}
