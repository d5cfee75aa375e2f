/*
 * Ground-targeted ability that hits everything in an area around the caster and orders the hits so
 * the farthest targets resolve first. TargetAoE queues a stomp animation followed by the area
 * attack. Started resolves that attack when it begins, or cancels it if the caster is null or
 * dead. Damage previews scale the owner's melee range down by fixed factors.
 */
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.GUI;
using MidBoss.Graphics;
using TextureFontLib;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Thunderous")]
    public class Stomp : Ability
    {
        public Stomp(IMobile owner)
            : base(owner, name: "Stomp", image: "abilityicon_stomp", innate: false, passive: false, targeted: true, range: 0, staCost: 20, manaCost: 0, endTurn: false, npcCanUse: true, isAttack: true, piercingDamage: true, area: 2, groundTarget: true)
        {

        }

        public override bool TargetAoE(Point target, IMobile source, IEnumerable<Point> area)
        {
            var areaList = area.ToList();
            // The caster's position is captured once and shared by the ordering and by every
            // StompAttack; the target point argument is not used.
            var origin = source.Position;
            // Sorted by straight-line distance from the origin, largest first, so a target 2 tiles
            // away comes before one 1 tile away.
            var stompAoe = new StompAoE(source, origin, AoEAttack.GetAttacks(source, true, areaList,
                                                                             (s, t) => new StompAttack(s, t, origin) { _IsNext = true }).OrderByDescending(attack => (attack.Target.Position.ToVector2() - origin.ToVector2()).Length()).ToList());
            var currentAction = new AnimationAction(source, new StompAnimation(source)) { Next = stompAoe };
            stompAoe.OnStart += (a) => Started(stompAoe, source);
            ActiveActions.AddToQueue(currentAction);
            return true;
        }

        private void Started(AoEAttack attack, IMobile source)
        {
            if (source == null || source.IsDead)
            {
                attack.Cancel();
                return;
            }

            attack.Resolve();
        }

        protected override string GetDesc()
        {
            return "Deals " + ControlCode.FromColor(Engine.Colors.PhysicalDamage) + "physical" + ControlCode.FromColor() + " damage to everything in its area of effect with a " + MissChance.ToPercentage(0) + " accuracy penalty, and knocks back all affected targets. Smaller targets are knocked back further.";
        }

        public override int GetMinDamage()
        {
            // With a melee range of 12 to 20, the preview reads 3 (12 × 0.25) to 15 (20 × 0.75).
            return Calc.Round(MeleeAttack.GetMinDamage(Owner, true) * MinDamageFactor);
        }

        public override int GetMaxDamage()
        {
            return Calc.Round(MeleeAttack.GetMaxDamage(Owner, true) * MaxDamageFactor);
        }

        public override string GetDamageType()
        {
            return BaseAttack.DamageTypeToString(DamageType.Physical);
        }

        public static double MinDamageFactor { get { return 0.25; } }
        public static double MaxDamageFactor { get { return 0.75; } }
        /// <summary>
        /// Used here only in the description text.
        /// </summary>
        public static double MissChance { get { return 0.10; } }

        public override string CardText
        {
            get { return "Stomping and causing quakes"; }
        }
    }
}
