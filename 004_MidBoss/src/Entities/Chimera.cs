/*
 * A boss whose stage field decides its creature type, size, stat multipliers, sprite, abilities
 * and masteries. SwitchStage rebuilds all of these and is reached through the Stage setter and on
 * load. A real change of stage also resets buffs, reapplies passives and refills health, mana and
 * stamina. QueueStageAdvance pins health at 1, blocks damage and queues a callback that calls
 * Convo.Scenes.SwitchBossStage and then lifts the block. Above stage 3, Update flickers the
 * chimera's opacity and an ember emitter runs, which ReloadGraphics starts and ReloadGraphics and
 * DyingEffectOverride retire.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using Galsavel.Framework;
using Galsavel.Framework.AI;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xml;

using MidBoss;
using MidBoss.Combat;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.AI;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;

namespace MidBoss.Entities
{
    /// <summary>
    /// The death text uses a custom format here rather than the verb and adjective used by the
    /// other creatures.
    /// </summary>
    [Hazard(28, Special = true)]
    [Spawnable("Chimera")]
    [DeathSource(CustomFormat = "only came in second best!")]
    public class Chimera : Mobile
    {
        /// <summary>
        /// Possession is always refused, and the message below is given as the reason.
        /// </summary>
        public override bool CanPossess { get { return false; } }
        public override string CannotPossessMessage { get { return "Cannot possess chimera: its essence resonates too strongly with your own."; } }
        public override string GraphicsResource { get { return "chimera"; } }

        public override int BaseSpeed { get { return 5; } }
        public override EntitySize BaseSize { get { return EntitySize.Medium; } }
        /// <summary>
        /// Type follows the stage: 1 is beast, 2 undead and 3 magical. Stage 0, which is the load
        /// default, and any stage above 3 fall through to magical plus humanoid.
        /// </summary>
        public override CreatureType Type
        {
            get
            {
                switch (stage)
                {
                    case 1:
                        return CreatureType.Beast;
                    case 2:
                        return CreatureType.Undead;
                    case 3:
                        return CreatureType.Magical;
                    default:
                        return CreatureType.Magical | CreatureType.Humanoid;
                }
            }
        }

        public override int BaseViolence { get { return 90; } }
        public override int BaseCruelty { get { return 90; } }
        public override int BaseRelentlessness { get { return 90; } }
        public override int BaseAdamancy { get { return 90; } }

        /// <summary>
        /// Each of the nine multiplier getters switches on stage in the same way, and every default
        /// branch returns 0.9, so stage 0 and stages above 3 share one flat profile. SwitchStage
        /// copies these values into the attributes' base multipliers each time it runs.
        /// </summary>
        public override double StrengthMultiplier
        {
            get
            {
                switch (stage)
                {
                    case 1:
                        return 1.1;
                    case 2:
                        return 1.15;
                    case 3:
                        return 1.05;
                    default:
                        return 0.9;
                }
            }
        }
        public override double PowerMultiplier
        {
            get
            {
                switch (stage)
                {
                    case 1:
                        return 0.85;
                    case 2:
                        return 1.05;
                    case 3:
                        return 1.1;
                    default:
                        return 0.9;
                }
            }
        }
        public override double FocusMultiplier
        {
            get
            {
                switch (stage)
                {
                    case 1:
                        return 0.75;
                    case 2:
                        return 1.25;
                    case 3:
                        return 1.1;
                    default:
                        return 0.9;
                }
            }
        }
        public override double ForceMultiplier
        {
            get
            {
                switch (stage)
                {
                    case 1:
                        return 1.25;
                    case 2:
                        return 0.95;
                    case 3:
                        return 1.05;
                    default:
                        return 0.9;
                }
            }
        }
        public override double ToughnessMultiplier
        {
            get
            {
                switch (stage)
                {
                    case 1:
                        return 1.2;
                    case 2:
                        return 0.9;
                    case 3:
                        return 0.8;
                    default:
                        return 0.9;
                }
            }
        }
        public override double ResistanceMultiplier
        {
            get
            {
                switch (stage)
                {
                    case 1:
                        return 0.75;
                    case 2:
                        return 1.15;
                    case 3:
                        return 1.1;
                    default:
                        return 0.9;
                }
            }
        }
        public override double ConstitutionMultiplier
        {
            get
            {
                switch (stage)
                {
                    case 1:
                        return 1.05;
                    case 2:
                        // Stage 2 has the highest constitution multiplier (1.4). SwitchStage
                        // doubles it to 2.8 when it sets Constitution.
                        return 1.4;
                    case 3:
                        return 0.85;
                    default:
                        return 0.9;
                }
            }
        }
        public override double EnduranceMultiplier
        {
            get
            {
                switch (stage)
                {
                    case 1:
                        return 0.95;
                    case 2:
                        return 1.1;
                    case 3:
                        return 0.95;
                    default:
                        return 0.9;
                }
            }
        }
        public override double SpiritMultiplier
        {
            get
            {
                switch (stage)
                {
                    case 1:
                        return 0.9;
                    case 2:
                        return 0.8;
                    case 3:
                        // At 1.5, stage 3's spirit is the largest multiplier in any stage.
                        return 1.5;
                    default:
                        return 0.9;
                }
            }
        }

        public override double CastChance { get { return 0.6; } }
        public override double DefensiveCastChance { get { return 0.35; } }

        public override double DetectionRate { get { return 1; } }

        public override AggressionType BaseAggression { get { return AggressionType.Neutral; } }

        public override bool CanDropLore { get { return false; } }

        public Chimera(long? id = null)
            : base(id)
        {
        }

        protected override void CreateAI()
        {
            AI.BaseNode = new DefaultAI();
        }

        /// <summary>
        /// Any existing ember emitter is marked Done first. Above stage 3 a fresh emitter is then
        /// created and started. At lower stages the field keeps pointing at the retired emitter.
        /// </summary>
        public override void ReloadGraphics()
        {
            base.ReloadGraphics();

            if (embers != null)
            {
                embers.Done = true;
            }

            if (stage > 3)
            {
                embers = new EmberEmitter(this);
                embers.Start();
            }
        }

        /// <summary>
        /// Above stage 3, unless the dying override is set, opacity is 0.5 plus half the flicker
        /// value. For example, a flicker of 0.4 gives 0.5 + 0.4 × 0.5 = 0.7. Game time is divided
        /// by 1.5 before sampling, and Alpha is set before base.Update runs.
        /// </summary>
        public override void Update(TimeSpan totalGameTime)
        {
            if (stage > 3 && !dyingEffectOverride)
            {
                float opacity = 0.5f;
                Alpha = opacity + (LightEmitter.Flicker(totalGameTime.Divide(1.5)) * (1 - opacity));
            }
            
            base.Update(totalGameTime);
        }

        /// <summary>
        /// The stage is read first and defaults to 0 when the element is absent. SwitchStage(stage,
        /// stage) then rebuilds abilities, masteries, multipliers and size modifiers for that
        /// stage. Because from equals to, the buff reset, the passive reapplication and the
        /// resource refill are skipped. The base load runs afterwards.
        /// </summary>
        protected override void LoadFromXml(System.Xml.Linq.XElement xml)
        {
            stage = xml.ElementByName("stage").ToInt(0);

            SwitchStage(stage, stage);

            base.LoadFromXml(xml);
        }

        /// <summary>
        /// Only the stage is written here. Everything SwitchStage derives from it is rebuilt on
        /// load rather than saved by this class.
        /// </summary>
        protected override void SaveToXml(System.Xml.Linq.XElement xml)
        {
            xml.Add(stage.ToXml("stage"));
            
            base.SaveToXml(xml);
        }

        /// <summary>
        /// Size modifiers are removed while stage still holds the old value, so they are computed
        /// from the old Size. They are re-added from the new Size after stage is set. For example,
        /// moving from stage 1 to stage 2 removes Large modifiers and adds Huge ones.
        /// </summary>
        protected virtual void SwitchStage(int from, int to)
        {
            Speed.RemoveModifier(SpeedModifierSize.FromSize(Size));
            MaxMeleeDamage.RemoveModifier(DamageModifierSize.FromSize(Size));
            MinMeleeDamage.RemoveModifier(DamageModifierSize.FromSize(Size));

            // Abilities and masteries are cleared on every call, so each branch below builds its
            // set from nothing. Stage 0 and stages above 3 end with none from this method.
            ClearAbilities();

            masteries.Clear();

            // Buffs are cleared and ChimeraHax is added only on a real change. A load, or setting
            // Stage to its current value, keeps the current buffs.
            if (from != to)
            {
                Buffs.Clear(false);
                Buffs.Add(new StatusEffects.ChimeraHax());
            }

            stage = to;
            // Stages 1 to 3 each set AggroType to hostile, and other stages leave it unchanged.
            // Stage 1 adds 24 abilities and leather armor mastery.
            if (to == 1)
            {
                AggroType = AggressionType.Hostile;

                AddAbility(new Envenom(this));
                AddAbility(new Underfoot(this));
                AddAbility(new Scurry(this));
                AddAbility(new Agile(this));
                AddAbility(new LifeLeech(this));
                AddAbility(new Innocuous(this));
                AddAbility(new DiveAttack(this));
                AddAbility(new HardTarget(this));
                AddAbility(new Fear(this));
                AddAbility(new Paralytic(this));
                AddAbility(new Retaliation(this));
                AddAbility(new NightmareFuel(this));
                AddAbility(new Carrion(this));
                AddAbility(new AcidReflux(this));
                AddAbility(new BroodMother(this));
                AddAbility(new Charge(this));
                AddAbility(new Gore(this));
                AddAbility(new BodySlam(this));
                AddAbility(new Tough(this));
                AddAbility(new Bloodlust(this));
                AddAbility(new ArmorMaster(this));
                AddAbility(new Colossus(this));
                AddAbility(new Stomp(this));
                AddAbility(new Overpower(this));

                masteries.Add(new Masteries.LeatherArmorMastery());
            }
            else if (to == 2)
            {
                // Stage 2 adds 26 abilities and sword mastery.
                AggroType = AggressionType.Hostile;

                AddAbility(new BodySlam(this));
                AddAbility(new Shambler(this));
                AddAbility(new Biohazard(this));
                AddAbility(new Rot(this));
                AddAbility(new Rust(this));
                AddAbility(new Guard(this));
                AddAbility(new WeaponMaster(this));
                AddAbility(new Gravelord(this));
                AddAbility(new Wicked(this));
                AddAbility(new ArmorMaster(this));
                AddAbility(new HeartStrike(this));
                AddAbility(new Ethereal(this));
                AddAbility(new Swordplay(this));
                AddAbility(new Scythe(this));
                AddAbility(new BoneSpear(this));
                AddAbility(new Grim(this));
                AddAbility(new Paralytic(this));
                AddAbility(new Fear(this));
                AddAbility(new NightmareFuel(this));
                AddAbility(new LifeLeech(this));
                AddAbility(new Chill(this));
                AddAbility(new ShockingGrasp(this));
                AddAbility(new Agony(this));
                AddAbility(new Horde(this));
                AddAbility(new Vomit(this));
                AddAbility(new Enrage(this));

                masteries.Add(new Masteries.SwordMastery());
            }
            else if (to == 3)
            {
                // Stage 3 adds 19 abilities and nine masteries.
                AggroType = AggressionType.Hostile;

                AddAbility(new Envenom(this));
                AddAbility(new Scurry(this));
                AddAbility(new Agile(this));
                AddAbility(new Charge(this));
                AddAbility(new Inferno(this));
                AddAbility(new Volatile(this));
                AddAbility(new LifeLeech(this));
                AddAbility(new DiveAttack(this));
                AddAbility(new HardTarget(this));
                AddAbility(new MagicMissile(this));
                AddAbility(new ManaShield(this));
                AddAbility(new Blink(this));
                AddAbility(new Respiration(this));
                AddAbility(new WeaponMaster(this));
                AddAbility(new ArmorMaster(this));
                AddAbility(new StaffMaster(this));
                AddAbility(new AccessoryMaster(this));
                AddAbility(new Fireball(this));
                AddAbility(new Arcane(this));

                masteries.Add(new Masteries.ClothArmorMastery());
                masteries.Add(new Masteries.SwordMastery());
                masteries.Add(new Masteries.TwoHandedSwordMastery());
                masteries.Add(new Masteries.DaggerMastery());
                masteries.Add(new Masteries.ShieldMastery());
                masteries.Add(new Masteries.HeavyBootsMastery());
                masteries.Add(new Masteries.LightBootsMastery());
                masteries.Add(new Masteries.StaffMastery());
                masteries.Add(new Masteries.EarringMastery());
            }

            Strength.BaseMultiplier = StrengthMultiplier;
            Power.BaseMultiplier = PowerMultiplier;
            Focus.BaseMultiplier = FocusMultiplier;
            Force.BaseMultiplier = ForceMultiplier;
            Toughness.BaseMultiplier = ToughnessMultiplier;
            Resistance.BaseMultiplier = ResistanceMultiplier;
            // Constitution is the only multiplier that is doubled. For example, stage 1's 1.05
            // becomes 2.1, and stage 0 or stages above 3 get 1.8.
            Constitution.BaseMultiplier = ConstitutionMultiplier * 2;
            Endurance.BaseMultiplier = EnduranceMultiplier;
            Spirit.BaseMultiplier = SpiritMultiplier;

            Speed.AddModifier(SpeedModifierSize.FromSize(Size));
            MaxMeleeDamage.AddModifier(DamageModifierSize.FromSize(Size));
            MinMeleeDamage.AddModifier(DamageModifierSize.FromSize(Size));

            // Passives are reapplied only on a real change, after the new abilities, multipliers
            // and size modifiers are in place.
            if (from != to)
            {
                ApplyPassives();
            }

            // Clearing sprite makes the Sprite getter load the new stage's sprite and reapply
            // direction on the next read.
            this.sprite = null;

            // On a real change, health, mana and stamina are refilled to their maxima, which are
            // read after the new multipliers and passives are set.
            if (from != to)
            {
                Health.Current = Health.Max;
                Mana.Current = Mana.Max;
                Stamina.Current = Stamina.Max;
            }

            // Only stages above 3 call ReloadGraphics here, so a lower stage does not retire an
            // existing emitter through this method.
            if (stage > 3) { ReloadGraphics(); }
        }

        /// <summary>
        /// While switchingStage is set, the base call is skipped entirely, so health stays at the 1
        /// that QueueStageAdvance set until the queued advance runs.
        /// </summary>
        public override void TakeDamage(int dam, bool critical, bool isProc, DamageType dmgType, Vector2 dmgDirection, IMobile source, IEnumerable<IEntity> allSources = null, bool canCancelDeath = true)
        {
            if (!switchingStage)
            {
                base.TakeDamage(dam, critical, isProc, dmgType, dmgDirection, source, allSources, canCancelDeath);
            }
        }

        /// <summary>
        /// Health is forced to 1 and damage is blocked before the callback is queued. The action is
        /// marked _IsNext, and the callback ignores its arguments and simply calls AdvanceStage.
        /// </summary>
        public void QueueStageAdvance()
        {
            Health.Current = 1;
            switchingStage = true;
            ActiveActions.AddToQueue(
                new CallbackAction(this,
                    (IMobile m, CallbackAction a, Object o) =>
                    {
                        AdvanceStage();
                    }
                )
                { _IsNext = true });
        }

        /// <summary>
        /// Convo.Scenes.SwitchBossStage is called only for stages 1 to 3. The switchingStage flag
        /// is cleared in every case, so damage applies again once this method runs.
        /// </summary>
        private void AdvanceStage()
        {
            if (stage >= 1 && stage <= 3)
            {
                Convo.Scenes.SwitchBossStage(this);
            }

            switchingStage = false;
        }

        /// <summary>
        /// The search first tries points 4 to 7 steps up-right and up-left of the player, nearest
        /// distance first and up-right before up-left at each distance, which gives eight
        /// candidates. It then tries the same eight below the player. A candidate must pass
        /// CanMoveTo, be in the player's line of sight and not be the chimera's own position.
        /// </summary>
        public Point GetBlinkDestination()
        {
            Point? target;
            target = GetBlinkDestination(4, 7, Direction.UpRight, Direction.UpLeft);

            if (target != null)
            {
                return target.Value;
            }

            target = GetBlinkDestination(4, 7, Direction.DownRight, Direction.DownLeft);

            if (target != null)
            {
                return target.Value;
            }

            // If none of those 16 points fits, every cell in the 15 by 15 square centred on the
            // player is checked with the same three tests.
            List<Point> escape_spots = new List<Point>();

            for (int y = -7; y <= 7; y++)
            {
                for (int x = -7; x <= 7; x++)
                {
                    Point Position = new Point(Engine.Player.Mobile.X + x, Engine.Player.Mobile.Y + y);
                    if (Engine.Player.Mobile.HasLineOfSight(Position.X, Position.Y) && Position != this.Position && CanMoveTo(Position))
                        escape_spots.Add(Position);
                }
            }

            // The generator is built with a fixed seed on every call, so the same list of spots
            // always yields the same pick. With no spots, the chimera's current position is
            // returned.
            MersenneTwister random = new MersenneTwister(1234567890);
            if (escape_spots.Count > 0)
            {
                return escape_spots[random.Next(escape_spots.Count)];
            }

            return Position;
        }

        /// <summary>
        /// Returns the first point, in distance-then-direction order, that passes the checks, or
        /// null if none does. CanMoveTo runs before the line-of-sight test.
        /// </summary>
        private Point? GetBlinkDestination(int minDist, int maxDist, params Direction[] directions)
        {
            for (int d = minDist; d <= maxDist; d++)
            {
                foreach (Direction direction in directions)
                {
                    Point point = Engine.Player.Mobile.Position;
                    point = point.Translate(direction, d);
                    if (CanMoveTo(point.X, point.Y) && Engine.Player.Mobile.HasLineOfSight(point.X, point.Y) && point != Position)
                    {
                        return point;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Setting Stage always goes through SwitchStage, even with the current value. In that case
        /// SwitchStage rebuilds without resetting buffs or resources.
        /// </summary>
        public int Stage
        {
            get { return stage; }
            set { SwitchStage(stage, value); }
        }

        public override bool Flies { get { return false; } }
        public override bool Winged { get { return true; } }

        int stage;
        /// <summary>
        /// Size is large at stage 1, huge at stage 2 and medium at stage 3. Other stages fall back
        /// to base.Size, and SwitchStage reads this property for the size modifiers.
        /// </summary>
        public override EntitySize Size
        {
            get
            {
                if (stage == 1)
                    return EntitySize.Large;

                if (stage == 2)
                    return EntitySize.Huge;

                if (stage == 3)
                    return EntitySize.Medium;

                return base.Size;
            }
        }

        /// <summary>
        /// Stages 1 to 4 map to fixed sprite names. Any other stage, including 0, uses
        /// GraphicsResource, or null when it is empty.
        /// </summary>
        public Graphics.Sprites.ISprite GetStageSprite(int s)
        {
            switch (s)
            {
                case 1:
                    return Resources.GetSprite("chimera_beast");
                case 2:
                    return Resources.GetSprite("chimera_undead");
                case 3:
                    return Resources.GetSprite("chimera_magic");
                case 4: // death animation
                    return Resources.GetSprite("chimera_dying");
                default:
                    return GraphicsResource.IsNullOrEmpty() ? null : Resources.GetSprite(GraphicsResource);
            }
        }

        /// <summary>
        /// The getter loads lazily: when sprite is null, it fetches the current stage's sprite and
        /// reapplies Direction so the new sprite faces the same way.
        /// </summary>
        public override Graphics.Sprites.ISprite Sprite
        {
            get
            {
                if (sprite == null)
                {
                    sprite = GetStageSprite(Stage);
                    SetDirection(Direction);
                }

                return sprite;
            }
            set
            {
                base.Sprite = value;
                SetDirection(Direction);
            }
        }

        /// <summary>
        /// Set by QueueStageAdvance, cleared by AdvanceStage and checked by TakeDamage.
        /// </summary>
        bool switchingStage;

        bool dyingEffectOverride;
        /// <summary>
        /// Turning the override on retires the embers and stops Update's flicker. Turning it off
        /// does not restart either.
        /// </summary>
        public bool DyingEffectOverride
        {
            get { return dyingEffectOverride; }
            set
            {
                dyingEffectOverride = value;

                if (dyingEffectOverride)
                {
                    if (embers != null)
                    {
                        embers.Done = true;
                    }
                }
            }
        }

        /// <summary>
        /// The ember emitter for stages above 3, kept so it can be marked Done on a reload or when
        /// the dying override is set.
        /// </summary>
        EmberEmitter embers;
    }
}
