/*
 * Lets its owner cast a randomly chosen ability taken from a shared pool of other abilities.
 * InitJuggleAbilities builds that static pool once, and it must run before SetAbility, which walks
 * the pool. SetAbility then stores one castable pick in _ability. Target and TargetAoE hand the
 * real work to that pick, and the property overrides report the pick's costs, range and flags.
 * When a cast succeeds, a pause action is inserted that starts a JuggleEmitter effect and plays a
 * cackle sound.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.GUI;
using MidBoss.Graphics;
using MidBoss.Items.Unique;
using SpriteBatch = Microsoft.Xna.Framework.Graphics.SpriteBatch;
using MouseState = Microsoft.Xna.Framework.Input.MouseState;

namespace MidBoss.Entities.Abilities
{
    /// <summary>
    /// InitJuggleAbilities leaves out types whose WildMagic attribute is disabled, so this
    /// attribute keeps Juggle out of its own pool.
    /// </summary>
    [WildMagic(false)]
    [Ability(ItemPrefix = "Juggler's")]
    public class Juggle : Ability
    {
        #region Fields
        protected override string UseSoundAsset { get { return "sound_magic"; } }
        /// <summary>
        /// Holds the ability SetAbility picked. It stays null until a pick is made, and every
        /// forwarding property falls back to a fixed value while it is null.
        /// </summary>
        private Ability _ability = null;

        /// <summary>
        /// Scratch list that is cleared and refilled on each SetAbility call, so no pick carries
        /// over between calls.
        /// </summary>
        private List<Ability> eligibleAbilities = new List<Ability>();
        #endregion

        #region Constructors
        public Juggle(IMobile owner)
            : base(owner: owner, name: "Juggle", image: "abilityicon_juggle", innate: false, passive: false, targeted: true, range: 0, staCost: 0, manaCost: 0, endTurn: false, npcCanUse: true, isAttack: false, piercingDamage: true)
        {

        }
        #endregion

        #region Methods

        #region Public
        /// <summary>
        /// Returns false with no side effects if the source is missing, dead, outside a world, or
        /// no ability has been picked. The pause is built first so it can be queued only when the
        /// cast succeeds.
        /// </summary>
        public override bool Target(IAttackable target, IMobile source)
        {
            if (source == null || source.IsDead || source.World == null || ability == null)
                return false;

            var emitter = new JuggleEmitter(source);
            var pauseAction = new PauseAction(source, emitter.Duration);
            // When the pause starts, it runs the emitter and plays the cackle sound, but only if
            // that sound asset resolves.
            pauseAction.OnStart += (a) =>
            {
                emitter.Start();
                var cackle = Resources.GetSound("sound_cackle");
                if (cackle != null)
                    cackle.Play();
            };
            // Juggle's result is exactly the chosen ability's result for the same target and
            // source.
            var result = ability != null && ability.Target(target, source);
            if (!result)
            {
                if (Owner != null && Owner.IsPlayer)
                    GameLog.Write("Juggling failed.");
                pauseAction._IsNext = true;
            }
            else
                ActiveActions.InsertAction(pauseAction);
            return result;
        }

        private void Started(GameAction action, IAttackable target, IMobile source)
        {
            if (source == null || source.IsDead || source.World == null)
            {
                action.Cancel();
                return;
            }

            if (!ability.Target(target, source))
                GameLog.Write("Something went wrong while " + Entity.FormatName(source) + " juggled.");

        }

        /// <summary>
        /// Same flow as Target, but it delegates to the chosen ability's area version with the
        /// given centre point and cells.
        /// </summary>
        public override bool TargetAoE(Point target, IMobile source, IEnumerable<Point> area)
        {
            if (source == null || source.IsDead || source.World == null || ability == null)
                return false;

            var emitter = new JuggleEmitter(source);
            var pauseAction = new PauseAction(source, emitter.Duration);
            pauseAction.OnStart += (a) =>
            {
                emitter.Start();
                var cackle = Resources.GetSound("sound_cackle");
                if (cackle != null)
                    cackle.Play();
            };
            var result = ability != null && ability.TargetAoE(target, source, area);
            if (!result)
            {
                if (Owner != null && Owner.IsPlayer)
                    GameLog.Write("Juggling failed.");
                pauseAction._IsNext = true;
            }
            else
                ActiveActions.InsertAction(pauseAction);
            return result;
        }

        protected override string GetDesc()
        {
            return "Juggle the souls of dungeon creatures and cast one of their abilities at random.";
        }

        /// <summary>
        /// Filters the shared pool and picks one entry. A player owner may use every pool ability
        /// it can cast, while a non-player owner is limited to those marked NpcCanUse. For example,
        /// with 4 eligible entries, random.Next(4) gives an index from 0 to 3.
        /// </summary>
        public void SetAbility(System.Random random)
        {
            if (Owner == null)
            {
                _ability = null;
                return;
            }

            var limit = !Owner.IsPlayer; // Only restrict AI
            eligibleAbilities.Clear();
            foreach (var ability in abilities)
            {
                // Pool instances are static and shared by every Juggle, so the owner is reassigned
                // here, before the CanCast check, on each call.
                ability.Owner = Owner;
                if (ability.NpcCanUse || !limit)
                {
                    if (Owner.CanCast(ability))
                        eligibleAbilities.Add(ability);
                }
            }
            // Cleared first, so an empty eligible list leaves no ability picked.
            _ability = null;
            if (eligibleAbilities.Count > 0)
            {
                var index = random.Next(eligibleAbilities.Count);
                if (index >= 0 && index < eligibleAbilities.Count)
                {
                    _ability = eligibleAbilities[index];
                    _ability.Owner = Owner;
                }
            }
        }
        #endregion

        public override string CardText
        {
            get { return "Juggling like a maniac"; }
        }

        #endregion

        #region Properties
        private Ability ability
        {
            get { return _ability; }
        }

        /// <summary>
        /// With no pick, the forwarding properties return fixed values: costs read int.MaxValue,
        /// EndTurn and NpcCanUse read true, and the other flags and ranges read false or 0.
        /// </summary>
        public override bool TargetSelf
        {
            get { return ability != null ? ability.TargetSelf : false; }
        }

        public override int StaCost
        {
            get { return ability != null ? ability.StaCost : int.MaxValue; }
        }

        public override int ManaCost
        {
            get { return ability != null ? ability.ManaCost : int.MaxValue; }
        }

        public override int BaseRange
        {
            get { return ability != null ? ability.BaseRange : 0; }
        }

        public override int Range
        {
            get { return ability != null ? ability.Range : 0; }
        }

        public override bool EndTurn
        {
            get { return ability != null ? ability.EndTurn : true; }
        }

        public override bool IsAttack
        {
            get { return ability != null ? ability.IsAttack : false; }
        }

        public override bool NpcCanUse
        {
            get { return ability != null ? ability.NpcCanUse : true; }
        }

        public override bool TargetStatic
        {
            get { return ability != null ? ability.TargetStatic : false; }
        }

        public override int Area
        {
            get { return ability != null ? ability.Area : 0; }
        }

        public override bool IsAreaOfEffect
        {
            get { return ability != null ? ability.IsAreaOfEffect : false; }
        }

        public override bool GroundTarget
        {
            get { return ability != null ? ability.GroundTarget : false; }
        }

        public override bool PiercingDamage
        {
            get { return ability != null ? ability.PiercingDamage : false; }
        }

        public override bool IsRanged
        {
            get { return ability != null ? ability.IsRanged : false; }
        }
        #endregion

        #region Static
        /// <summary>
        /// Null until InitJuggleAbilities runs, and shared by all Juggle instances.
        /// </summary>
        private static List<Ability> abilities;

        /// <summary>
        /// Creates one instance of each registered ability with no owner. It keeps only targeted,
        /// non-passive ones whose WildMagic attribute is absent or enabled, and rebuilds the list
        /// from scratch on each call.
        /// </summary>
        public static void InitJuggleAbilities()
        {
            abilities = new List<Ability>();
            foreach(var abilKvp in Ability.Abilities)
            {
                var ability = Ability.CreateAbility(abilKvp.Key, null);
                if (ability != null && ability.Targeted && !ability.Passive)
                {
                    var wildMagic = ability.GetType().GetCustomAttribute(typeof(WildMagicAttribute)) as WildMagicAttribute;
                    if (wildMagic == null || wildMagic.Enabled)
                        abilities.Add(ability);
                }
            }
        }

        #endregion
    }
}
