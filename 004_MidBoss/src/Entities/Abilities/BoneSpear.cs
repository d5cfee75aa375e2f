 /*
  * Throws a bone spear that damages a target and pulls it along the line of sight toward the
  * thrower. Target queues an animation action whose Next is a BoneSpearAttack. The attack's pull
  * animation asks GetPullDestination for the landing tile when it runs. Started resolves the hit
  * and, for a player victim, adds the pulled distance to the player's tiles-moved statistic. Fixed
  * destructible props are excluded from valid targets.
  */
 using Galsavel.Framework;
 using Galsavel.Framework.Xna;
 using Galsavel.Framework.Xna.Audio;
 using Microsoft.Xna.Framework;
 using Microsoft.Xna.Framework.Graphics;
 using System;
 using System.Linq;
 using MidBoss.Combat;
 using MidBoss.Attributes;
 using MidBoss.Graphics;

namespace MidBoss.Entities.Abilities {
	[Ability(ItemPrefix = "Bone")] 
	public class BoneSpear : Ability {

        #region Fields
        #endregion
        #region Properties
        public static double MinDamageMultiplier {
            get { return 0.5; }
        }
        public static double MaxDamageMultiplier {
            get { return 0.5; }
        }

        public override string CardText {
            get { return "Shouting 'get over here!'"; }
        }
        #endregion

        #region Constructors
        public BoneSpear(IMobile owner)
            : base(owner, "Bone Spear", "abilityicon_bone_spear", false, false, true, 3, 12, 0, false, false, true, true, true, true, 0, false, true) {
        }
        #endregion
        #region Methods
        public override bool IsValidTarget(MidBoss.Combat.IAttackable target, IMobile source) {
            // Destructible props flagged Fixed cannot be pulled; every other target follows the
            // base rule.
            var prop = target as IDestructibleObject;
            bool fixedProp = false;
            if (prop != null) {
                fixedProp = prop.Fixed;
            }

            return base.IsValidTarget(target, source) && !fixedProp;
        }

        public override bool Target(MidBoss.Combat.IAttackable target, IMobile source) {
            if (!IsValidTarget(target, source)) { return false; }
            
            var attack = new BoneSpearAttack(source, target);
                
            var anim = new MidBoss.Graphics.BoneSpearAnimation(attack);            
            var childaction = new AnimationAction(source, anim);            
            // The destination comes through a closure, so it is computed from positions when the
            // animation runs, not when the ability is chosen.
            attack.Animation = new PullAttackAnimation(attack, () => {
                return GetPullDestination(source, target);
            });
            attack.OnStart += (action) => { Started(action, target, source); };
            // The spear animation plays first and the attack runs as its Next action.
            childaction.Next = attack;
            ActiveActions.AddToQueue(childaction);

            return true;
        }

        private void Started(MidBoss.Combat.GameAction action, MidBoss.Combat.IAttackable target, IMobile source) {
            MeleeAttack attack = action as MeleeAttack;
            
            if (attack == null) { action.Cancel(); return; }
            if (!IsValidTarget(target, source)) { action.Cancel(); return; }
            // The target's position is captured before Resolve so the pull distance can be
            // measured afterwards.
            Vector2 lastPos = Vector2.Zero;
            if (attack.Target != null) {
                lastPos = attack.Target.Position.ToVector2();
            }
            attack.Resolve();

            if (attack.WasHit) {
                IMobile mob = attack.Target as IMobile;
                if (mob != null && mob.IsPlayer && attack.Source != null) {
                    // Example: a pull from (0,0) to a destination of (3,0) gives a distance of 3,
                    // which is added to the tiles-moved count.
                    Vector2 newPos = GetPullDestination(attack.Source, attack.Target).ToVector2();
                    float dist = (lastPos - newPos).Length();
                    int distROund = dist.Round();
                    if (Engine.Player != null && Engine.Player.Stats != null) {
                        Engine.Player.Stats.IncrementTilesMoved(distROund);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the line of sight from target to source and returns the last tile on it, excluding
        /// both endpoints, that the target can move into. Without a world, a line of sight or any
        /// such tile, the target stays where it is. Example: with the target at (0,0), the source
        /// at (4,0) and all tiles free, the candidates are (1,0) to (3,0) and the result is (3,0),
        /// beside the source.
        /// </summary>
        public static Point GetPullDestination(IMobile source, MidBoss.Combat.IAttackable target) {
            if (source == null || source.World == null || target == null) { return target.Position; }
            GridRay ray;                        
            if (!source.World.LineOfSight(target.Position, source.Position, true, true, out ray)) { return target.Position; }
            var points = ray.Points;
            if (points.Count == 0) { return target.Position; }
            // Ray order is normalised to run from target toward source, so the last accepted tile
            // is the one nearest the source.
            if (points[0] == source.Position) {
                points.Reverse();
            }
            Point? last = null;
            foreach (Point check in points) {
                if (check == target.Position) { continue;  }
                if (check == source.Position) { continue; }
                // Tiles failing CanMoveTo are skipped rather than treated as a stop, so later free
                // tiles still replace the result.
                if (source.World.CanMoveTo(target, check, false)) {
                    last = check;
                }
            }

            if (last.HasValue == false) {
                return target.Position;
            }
            return last.Value;
        }

        protected override string GetDesc() { return "Throw a bone spear at your enemy, dealing piercing damage and pulling the target towards you."; }
        /// <summary>
        /// Half of the melee range, rounded: a melee range of 10 to 20 gives 5 to 10.
        /// </summary>
        public override int GetMinDamage() { return (MeleeAttack.GetMinDamage(Owner, true, false) * MinDamageMultiplier).Round(); }
        public override int GetMaxDamage() { return (MeleeAttack.GetMaxDamage(Owner, true, false) * MaxDamageMultiplier).Round(); }
        public override string GetDamageType() { return BaseAttack.DamageTypeToString(DamageType.Physical, true); }
        #endregion
    }
}
