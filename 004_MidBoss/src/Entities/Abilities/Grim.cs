/*
 * Defines thirteen abilities. Ten of them are passive: Equip adds the status effect of the same
 * name to the mobile's Buffs, Unequip removes one, and GetDesc returns that effect's BuffDesc.
 * Vomit, Miasma and Explosion are active. Each queues a game action on ActiveActions and hooks its
 * OnStart or OnFinish callbacks, so the real effect happens when the queue runs that action rather
 * than when the ability is targeted. Those callbacks check the source and target again, because
 * either may have changed between queuing and running.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using MidBoss.Entities.StatusEffects;
using MidBoss.Combat;
using MidBoss.GUI;
using MidBoss.Attributes;
using MidBoss.Graphics;
using MidBoss.Environments;
#endregion

namespace MidBoss.Entities.Abilities
{
    /// <summary>
    /// Passive ability whose only effect is the StatusEffects.Grim buff. It is granted while the
    /// ability is equipped, and its description text comes from that buff.
    /// </summary>
    [Ability]
    public class Grim : Ability
    {

        #region Constructors

        public Grim(IMobile owner)
            : base(owner, "Grim", null, true, true, false, 0, 0, 0, false, false, true, false, true, true, 0, false, false, false, false, false, false)
        {
        }

        #endregion

        #region Methods

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new StatusEffects.Grim());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            // Removal passes a newly built Grim buff, not the object that Equip added, so whether
            // anything is removed depends on how Buffs matches entries.
            mobile.Buffs.Remove(new MidBoss.Entities.StatusEffects.Grim());
        }

        protected override string GetDesc()
        {
            return MidBoss.Entities.StatusEffects.Grim.BuffDesc;
        }

        #endregion
    }

    /// <summary>
    /// Same passive pattern as Grim, wrapping the Scythe buff. Its attribute also carries the
    /// "Reaper's" item prefix, and its fourth base argument is false where Grim passes true.
    /// </summary>
    [Ability(ItemPrefix = "Reaper's")]
    public class Scythe : Ability
    {
        #region Constructors

        public Scythe(IMobile owner)
            : base(owner, "Scythe", null,false, true, false, 0, 0, 0, false, false, true, false, true, true, 0, false, false, false, false, false, false)
        {
        }

        #endregion

        #region Methods

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            // The buff is added to the mobile passed in, which need not be the owner given to the
            // constructor.
            mobile.Buffs.Add(new StatusEffects.Scythe());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new MidBoss.Entities.StatusEffects.Scythe());
        }

        protected override string GetDesc()
        {
            return MidBoss.Entities.StatusEffects.Scythe.BuffDesc;
        }

        #endregion
    }

    /// <summary>
    /// Passive wrapper for the Enrage buff, with the item prefix "Berserker's".
    /// </summary>
    [Ability(ItemPrefix = "Berserker's")]
    public class Enrage : Ability
    {

        #region Constructors

        public Enrage(IMobile owner)
            : base(owner, "Enrage", null, true, true, false, 0, 0, 0, false, false, true, false, true, true, 0, false, false, false, false, false, false)
        {
        }

        #endregion

        #region Methods

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new StatusEffects.Enrage());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new MidBoss.Entities.StatusEffects.Enrage());
        }

        protected override string GetDesc()
        {
            return MidBoss.Entities.StatusEffects.Enrage.BuffDesc;
        }

        #endregion
    }
    
    /// <summary>
    /// Passive wrapper for the VoidKeeper buff. Its base arguments match Grim's except for one
    /// later flag, which is true here.
    /// </summary>
    [Ability]
    public class VoidKeeper : Ability
    {
        #region Constructors

        public VoidKeeper(IMobile owner)
            : base(owner, "Void Keeper", null, true, true, false, 0, 0, 0, false, false, true, false, true, true, 0, false, false, false, true, false, false)
        {
        }

        #endregion

        #region Methods

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new StatusEffects.VoidKeeper());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new MidBoss.Entities.StatusEffects.VoidKeeper());
        }

        protected override string GetDesc() 
        {
            return MidBoss.Entities.StatusEffects.VoidKeeper.BuffDesc;
        }

        #endregion
    }

    /// <summary>
    /// Active melee ability. A hit applies Nausea to a mobile target, and misses and non-mobile
    /// targets only produce log text.
    /// </summary>
    [Ability(ItemPrefix = "Retching")]
    public class Vomit : Ability
    {
        #region Constructors

        public Vomit(IMobile owner)
            : base(owner, "Vomit", "abilityicon_vomit", false, false, true, 1, 6, 0, false, false, true, true, true, false)
        {
        }

        #endregion

        #region Methods

        public override bool IsValidTarget(IAttackable target, IMobile source)
        {
            if (!base.IsValidTarget(target, source)) return false;
            // Only mobiles can be targeted, even when the base check would accept some other
            // attackable thing.
            if (!(target is IMobile))
            {
                // Cannot vomit on other stuff
                if (source != null && source.IsPlayer)
                    GameLog.Write("Cannot vomit on that.");
                // The message is written only for player sources, so NPCs that try an invalid
                // target fail silently.
                return false;
            }

            return true;
        }

        public override bool Target(IAttackable target, IMobile source)
        {
            // The pattern test below already guarantees an IMobile, so the null check after the
            // cast is only a second guard.
            if (!IsValidTarget(target, source)) return false;

            var mobile = target as IMobile;
            if (mobile == null) return false;

            // Start the attack
            var attack = new VomitAttack(source, target);

            // The effect is deferred to OnStart so that validity is judged when the queued attack
            // actually begins, not when it was queued.
            attack.OnStart += a => Started(attack, source, mobile);
            ActiveActions.AddToQueue(attack);

            return true;
        }

        /// <summary>
        /// Runs when the queued attack starts. It cancels the attack if the target stopped being
        /// valid, otherwise resolves it and applies the result.
        /// </summary>
        void Started(MeleeAttack attack, IMobile source, IMobile target)
        {
            // Can't vomit on that poor soul!
            if (!IsValidTarget(target, source))
            {
                attack.Cancel();
                return;
            }

            // Resolve reports whether the melee attack hit; only a hit can cause nausea.
            if (attack.Resolve())
            {
                // The log line and the floating "Nausea" status appear only when Buffs.Add reports
                // that the buff was accepted, so a rejected add shows nothing.
                if (target.Buffs.Add(new StatusEffects.Nausea(TimeSpan.FromSeconds(3), source)))
                {
                    GameLog.Write(Engine.Colors.GetLogColor(false, source, target), Entity.FormatName(source, false) + " vomited on " + Entity.FormatName(target, true, source) + ".");
                    Engine.DamageParticles.AddStatus("Nausea", target);
                }
            }
            else
                GameLog.Write(Engine.Colors.GetLogColor(true, source, target), Entity.FormatName(source, false) + " tried to vomit on " + Entity.FormatName(target, true, source) + " but missed.");
        }

        protected override string GetDesc()
        {
            // The Nausea effect text is inserted in the middle so the ability text and the status
            // text stay in step.
            return "Vomit on a foe, nauseating them for 3 turns. " + MidBoss.Entities.StatusEffects.Nausea.EffectDesc + " Requires a succesful melee hit at -30% accuracy.";
        }

        #endregion
        
        #region Properties

        public override string CardText
        {
            get { return "Puking everywhere (ew)"; }
        }

        #endregion
    }

    /// <summary>
    /// Passive wrapper for the Horde buff, with the item prefix "Rampaging".
    /// </summary>
    [Ability(ItemPrefix = "Rampaging")]
    public class Horde : Ability
    {

        #region Constructors

        public Horde(IMobile owner)
            : base(owner, "Horde", null, false, true, false, 0, 0, 0, false, false, true, false, true, true, 0, false, false, false, false, false, false)
        {
        }

        #endregion

        #region Methods

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new StatusEffects.Horde());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new MidBoss.Entities.StatusEffects.Horde());
        }

        protected override string GetDesc()
        {
            return MidBoss.Entities.StatusEffects.Horde.BuffDesc;
        }

        #endregion
    }

    /// <summary>
    /// Passive wrapper for the ManaShield buff. It uses an item suffix, "Protection", instead of a
    /// prefix.
    /// </summary>
    [Ability(ItemSuffix = "Protection")]
    public class ManaShield : Ability
    {

        #region Constructors

        public ManaShield(IMobile owner)
            : base(owner, "Mana Shield", null, false, true, false, 0, 0, 0, false, false, true, false, true, true, 0, false, false, false, false, false, false)
        {
        }

        #endregion
        
        #region Methods

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new StatusEffects.ManaShield());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new MidBoss.Entities.StatusEffects.ManaShield());
        }

        protected override string GetDesc()
        {
            return MidBoss.Entities.StatusEffects.ManaShield.BuffDesc;
        }

        #endregion
    }

    /// <summary>
    /// Active area ability that lays MiasmaField ground entities over every point of the chosen
    /// area, once a buff animation finishes.
    /// </summary>
    [Ability(ItemPrefix = "Tenebrous")]
    public class Miasma : Ability
    {
        #region Constructors

        /// <summary>
        /// Public so other code can read the blind duration and penalty values.
        /// </summary>
        public const int BlindTurns = 7;
        public const int BlindPenalty = 25;

        public Miasma(IMobile owner)
            : base(owner, "Miasma", "abilityicon_miasma", false, false, true, 4, 0, 14, false, false, true, true, true, true, 1, true, false, false, false, false, false)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The NPC decision refuses flying targets and is less eager when the target already stands
        /// within Area of the owner.
        /// </summary>
        public override bool ShouldNpcUse(IMobile target)
        {
            if (Owner == null || target == null) return false;

            if (target != null && target.Flies)
                return false;

            // Example: a target inside Area gives chance 0.67, so roughly two casts in three.
            // Otherwise chance stays 1, and since NextDouble is below 1 the NPC always casts.
            double chance = 1;
            if (Entity.InRange(target.Position, Owner.Position, Area))
                chance *= 0.67;
            
            return Owner.Random.NextDouble() < chance;
        }

        /// <summary>
        /// The area is copied to a list at once so that both callbacks share the same fixed set of
        /// points.
        /// </summary>
        public override bool TargetAoE(Point target, IMobile source, IEnumerable<Point> area)
        {
            // Get the list of points
            var points = area.ToList();

            // Animation and create magic briar        
            var animation = new MagicBuffAnimation(source, null);
            var action = new AnimationAction(source, animation);

            // Start only checks whether to cancel; all tiles are changed in Finish, after the
            // animation has played.
            action.OnStart += a => Start(a, points, source);
            action.OnFinish += a => Finish(a, points, source);
            ActiveActions.AddToQueue(action);

            return true;
        }

        /// <summary>
        /// A missing or dead source cancels the animation action, and Finish checks the source
        /// again itself.
        /// </summary>
        void Start(GameAction action, List<Point> area, IMobile source)
        {
            if (source == null || source.IsDead)
                action.Cancel();
        }

        /// <summary>
        /// Finish returns without effect if the source or its world is gone by the time the
        /// animation ends.
        /// </summary>
        void Finish(GameAction action, List<Point> area, IMobile source)
        {
            // Source is dead!
            if (source == null || source.World == null) return;

            foreach (var point in area)
            {
                // Level entities
                var dest = source.World[point.X, point.Y];

                // Remove existing miasma
                foreach (var te in dest.TileEntities.SafeEnumerate())
                {
                    // Only earlier MiasmaField entities are despawned, so casting again over an
                    // old field replaces it on each tile instead of stacking two.
                    if (te is MiasmaField)
                        te.Despawn();
                }

                // Add miasma ground entity to destination
                var spawned = Spawner.SpawnEntity("Miasma field", source.World, point.X, point.Y) as MiasmaField;
                // The source is set before ReloadGraphics so that the new field is tied to its
                // caster when its graphics are rebuilt.
                spawned.Source = source;
                spawned.ReloadGraphics();

                // Attack any targets, with various effects
                foreach (var target in source.World.GetTargets(point.X, point.Y, 1, 1, true))
                {
                    // Each mobile already on the tile gets one Tick straight away, so it feels the
                    // field as soon as the field appears. Non-mobile targets are skipped.
                    var mob = target as IMobile;
                    if (mob != null)
                        spawned.Tick(mob); // Just miasma
                }
            }
        }

        protected override string GetDesc()
        {
            // {1} is BlindPenalty, so with the current constant the text ends "by 25".
            return string.Format("Create a 3x3 field of miasma, blinding targets inside it for {0} turns and lowering Accuracy and Evasion by {1}.",
                7.ToStringInvariant(), BlindPenalty.ToStringInvariant());
        }

        #endregion
        
        #region Properties

        public override string CardText
        {
            get { return "Turning off the lights"; }
        }

        #endregion
    }

    /// <summary>
    /// Passive wrapper for the Respiration buff, with the item suffix "Respiration".
    /// </summary>
    [Ability(ItemSuffix = "Respiration")]
    public class Respiration : Ability
    {

        #region Constructors

        public Respiration(IMobile owner)
            : base(owner, "Respiration", null, true, true, false, 0, 0, 0, false, false, true, false, true, true, 0, false, false, false, false, false, false)
        {
        }

        #endregion

        #region Methods

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new MidBoss.Entities.StatusEffects.Respiration());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new MidBoss.Entities.StatusEffects.Respiration());
        }

        protected override string GetDesc()
        {
            return MidBoss.Entities.StatusEffects.Respiration.BuffDesc;
        }

        #endregion
    }

    /// <summary>
    /// Passive wrapper for the Volatile buff. Its attribute sets no prefix or suffix.
    /// </summary>
    [Ability]
    public class Volatile : Ability
    {
        #region Constructors

        public Volatile(IMobile owner)
            : base(owner, "Volatile", null, true, true, false, 0, 0, 0, false, false, true, false, true, true, 0, false, false, false, false, false, false)
        {
        }
        #endregion

        #region Methods

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new StatusEffects.Volatile());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new MidBoss.Entities.StatusEffects.Volatile());
        }

        protected override string GetDesc()
        {
            return MidBoss.Entities.StatusEffects.Volatile.BuffDesc;
        }

        #endregion
    }

    /// <summary>
    /// Active self-destruct ability: an attack whose damage equals the owner's Health, followed by
    /// an action that deals that much damage to the owner itself.
    /// </summary>
    [Ability(ItemPrefix = "Explosive"), WildMagic(false)]
    public class Explosion : Ability
    {
        #region Constructors

        public Explosion(IMobile owner)
            : base(owner, "Explosion", "abilityicon_explosion", false, false, true, 1, 5, 0, false, false, true, true, true, true, 0, false, false, false, false, false, false)
        {
        }

        #endregion

        #region Methods

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!IsValidTarget(target, source)) return false;

            // The animation is attached to the attack so the explosion is shown while the attack
            // runs.
            var attack = new ExplosionAttack(source, target);
            attack.Animation = new ExplosionAnimation(source, attack);

            attack.OnStart += a => Started(attack, target, source);

            // The callback action is queued right after the attack, so the self-damage follows the
            // attack's turn in queue order.
            var d = new CallbackAction(source, (s, a, e) => Finished(s), null);

            ActiveActions.AddToQueue(attack);
            ActiveActions.AddToQueue(d);

            return true;
        }

        public override bool ShouldNpcUse(IMobile target)
        {
            // NPCs use it on about half of their chances, whatever the target, and never when
            // there is no owner.
            return Owner != null && Owner.Random.NextDouble() < 0.5;
        }

        void Finished(IMobile source)
        {
            // The source is checked as its own target; if the base check rejects it, no
            // self-damage is dealt.
            if (!IsValidTarget(source, source))
                return;

            // Death!
            source.TakeDamage((int)source.Health, false, false, DamageType.Physical, RandomVector.Vector2(), source);
        }

        void Started(BaseAttack attack, IAttackable target, IMobile source)
        {
            // Target is no longer valid (this is not for IMobiles!)
            if (!IsValidTarget(target, source))
            {
                attack.Cancel();
                return;
            }

            // The attack's hit or miss result is not used; the self-damage in Finished happens
            // either way.
            attack.Resolve();
        }

        protected override string GetDesc()
        {
            return "You explode and die, dealing physical damage equal to your Health to the target.";
        }

        #endregion
        
        #region Properties

        /// <summary>
        /// Both min and max read the owner's current Health, so the shown damage changes as the
        /// owner is hurt. Example: Health 42 gives 42–42.
        /// </summary>
        public override int GetMinDamage()
        {
            return (int)Owner.Health;
        }

        public override int GetMaxDamage()
        {
            return (int)Owner.Health;
        }

        public override string GetDamageType()
        {
            return BaseAttack.DamageTypeToString(DamageType.Physical, true);
        }
        
        public override string CardText
        {
            get { return "Exploding all the time"; }
        }

        #endregion
    }

    /// <summary>
    /// Passive wrapper for the Inferno buff, with the item prefix "Infernal".
    /// </summary>
    [Ability(ItemPrefix = "Infernal")]
    public class Inferno : Ability
    {

        #region Constructors

        public Inferno(IMobile owner)
            : base(owner, "Inferno", null, false, true, false, 0, 0, 0, false, false, true, false, true, true, 0, false, false, false, false, false, false)
        {
        }

        #endregion

        #region Methods

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new StatusEffects.Inferno());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new MidBoss.Entities.StatusEffects.Inferno());
        }

        protected override string GetDesc()
        {
            return MidBoss.Entities.StatusEffects.Inferno.BuffDesc;
        }
        #endregion
    }

    /// <summary>
    /// Passive wrapper for the Mimisbrunnr buff. Its attribute sets no prefix or suffix.
    /// </summary>
    [Ability]
    public class Mimisbrunnr : Ability
    {

        #region Constructors

        public Mimisbrunnr(IMobile owner)
            : base(owner, "Mimisbrunnr", null, false, true, false, 0, 0, 0, false, false, true, false, true, true, 0, false, false, false, false, false, false)
        {
        }

        #endregion


        #region Methods

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new StatusEffects.Mimisbrunnr());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new MidBoss.Entities.StatusEffects.Mimisbrunnr());
        }

        protected override string GetDesc()
        {
            return MidBoss.Entities.StatusEffects.Mimisbrunnr.BuffDesc;
        }

        #endregion
    }
}
