/*
 * Defines the lich lord bosses: an abstract base that stays neutral and takes no real harm until
 * it is activated, plus two concrete variants that differ in stats, abilities, masteries and
 * starting inventory. When the player damages a dormant lich, the damage is applied and OnActivate
 * is raised with outOfOrder set. Flipping the activated state and turning the lich hostile is done
 * only by the parameterless Activate, which subscribers are left to call. Despawn moves the
 * LichLevel from one stage to the next and, once none of the three lich characters is alive,
 * records the group's death and may unlock an achievement. Inventory and activation state are
 * saved to XML along with the base mobile data.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework.AI;
using MidBoss.Combat;
using MidBoss.Convo;
using MidBoss.Entities.Abilities;
using MidBoss.Graphics;
using MidBoss.Items;
using MidBoss.PC;
using Microsoft.Xna.Framework;
using MidBoss.Environments;
using System.Xml.Linq;
using Galsavel.Framework.Xml;

namespace MidBoss.Entities
{
    public abstract class LichLord : Mobile, Special.IMonsterInventory
    {
        /// <summary>
        /// Handlers receive the lich that raised the event and whether it was triggered out of
        /// order; TakeDamage passes true when the player strikes a dormant lich.
        /// </summary>
        public delegate void ActivateDelegate(LichLord entity, bool outOfOrder);
        public event ActivateDelegate OnActivate;
        /// <summary>
        /// Every lich starts with a 27-slot inventory, and LoadFromXml reuses that length when
        /// restoring.
        /// </summary>
        public LichLord(long? id = null) : base(id)
        {
            this.inventory = new Inventory(27);
        }
        public bool CanUseItems { get { return true; } }
        /// <summary>
        /// Setting another LichLord as the target is silently ignored, so the liches never target
        /// each other; any other value, including null, is passed to the base.
        /// </summary>
        public override IMobile Target
        {
            get
            {
                return base.Target;
            }
            set
            {
                if (value is LichLord)
                    return;
                base.Target = value;
            }
        }
        private Inventory inventory;
        public Inventory Inventory { get { return this.inventory; } }
        private bool activated;
        public bool Activated { get { return this.activated; } }
        /// <summary>
        /// A dormant lich never wanders; after activation it uses the base chance.
        /// </summary>
        public override double MeanderChance
        {
            get
            {
                return this.activated ? base.MeanderChance : 0;
            }
        }

		/// <summary>
		/// Once activated, damage is handled exactly as by the base. While dormant, only a hit from
		/// the player does real damage. Any other source still goes through the base call, but with
		/// the amount forced to 0 and no critical, so the lich loses nothing.
		/// </summary>
		public override void TakeDamage(int dam, bool critical, bool isProc, DamageType dmgType, Vector2 dmgDirection, IMobile source, IEnumerable<IEntity> allSources = null, bool canCancelDeath = true)
        {
            if (this.activated)
            {
                base.TakeDamage(dam, critical, isProc, dmgType, dmgDirection, source, allSources, canCancelDeath);
                return;
            }
            if (source != null && source.IsPlayer)
            {
                var fool = Conversation.Game.FindCharacterEntity(Characters.TheFool) as IMobile;
                var general = Conversation.Game.FindCharacterEntity(Characters.TheGeneral) as IMobile;
                var monarch = Conversation.Game.FindCharacterEntity(Characters.TheMonarch) as IMobile;

                // The flag is set only if all three lich characters can be found and are alive at
                // this first player hit, so a missing character entity also prevents it. For
                // example, attacking the General while the Fool still lives sets the flag.
                if (fool != null && !fool.IsDead && general != null && !general.IsDead && monarch != null && !monarch.IsDead)
                {
                    Engine.Player.Flags.Add(GameFlags.LichLordsDishonorableStart);
                }
                base.TakeDamage(dam, critical, isProc, dmgType, dmgDirection, source, allSources, canCancelDeath);
                // Damage is applied before the event is raised. This overload only notifies
                // subscribers and does not set activated itself, so later hits keep taking this
                // dormant path until something calls Activate().
                this.Activate(true);
            }
            else
            {
                base.TakeDamage(0, false, isProc, dmgType, dmgDirection, source, allSources, canCancelDeath);
            }
        }

        /// <summary>
        /// The delegate is copied to a local before the null check so it cannot become null between
        /// the check and the call. With no subscribers nothing happens.
        /// </summary>
        public void Activate(bool outOfOrder)
        {
            var se = this.OnActivate;
            if (se != null)
            {
                se(this, outOfOrder);
            }
        }

        /// <summary>
        /// The first call marks the lich activated, makes it hostile and aggroes the player's
        /// mobile; any later call does nothing.
        /// </summary>
        public void Activate()
        {
            if (this.activated == false)
            {
                this.activated = true;
                this.AggroType = AggressionType.Hostile;
                this.AggroTarget(Engine.Player.Mobile);
            }
        }

        public override void StartDeathAnimation(Vector2 dmgDirection)
        {
            // An animation that is still running is cancelled first, so the death animation
            // replaces it instead of overlapping it.
            if (this.Animation != null && this.Animation.Ended == false)
            {
                this.Animation.Cancel();
            }
            this.Animation = new LichDeathAnimation(this, dmgDirection);
            this.Animation.Start();
        }

        /// <summary>
        /// The Fool's despawn starts the General stage, the General's starts the Monarch stage, and
        /// the Monarch has no next stage. For those two stages World must be a LichLevel or the
        /// cast throws.
        /// </summary>
        public override void Despawn()
        {
            switch (Stage)
            {
                case LichLevel.Stage.Fool:
                    ((LichLevel)World).StartStage(LichLevel.Stage.General);
                    break;
                case LichLevel.Stage.General:
                    ((LichLevel)World).StartStage(LichLevel.Stage.Monarch);
                    break;
            }
            var fool = Conversation.Game.FindCharacterEntity(Characters.TheFool) as IMobile;
            var general = Conversation.Game.FindCharacterEntity(Characters.TheGeneral) as IMobile;
            var monarch = Conversation.Game.FindCharacterEntity(Characters.TheMonarch) as IMobile;

            // A character that cannot be found counts as dead, so the flag is set once none of the
            // three is alive, whichever lich despawned last.
            if ((fool == null || fool.IsDead) &&
                (general == null || general.IsDead) &&
                (monarch == null || monarch.IsDead))
            {
                Engine.Player.Flags.Add(GameFlags.LichLordsDead);
                // The achievement needs both conditions: every lich gone and the
                // dishonorable-start flag recorded earlier by TakeDamage.
                if (Engine.Player.Flags.Contains(GameFlags.LichLordsDishonorableStart))
                {
                    Engine.Steam.Stats.Unlock(Steam.MidBossSteam.Achievements[Steam.AchievementType.ACH_LICH_LORDS]);
                }
            }

            // Base despawn runs last, after the stage change and the flag checks.
            base.Despawn();
        }

        public abstract Environments.LichLevel.Stage Stage
        {
            get;
        }

        /// <summary>
        /// Loot is drawn from the lich's own inventory, so what GenerateInventory put there decides
        /// the drops; firstKill is not used.
        /// </summary>
        public override IEnumerable<IItem> GenerateLoot(bool firstKill)
        {
            return Loot.Generate(Entity.GetRandom(this), this.Inventory, 1d, -1);
		}

		/// <summary>
		/// Subclasses fill the inventory created by the constructor.
		/// </summary>
		public abstract void GenerateInventory();
        public override int BaseSpeed { get { return 5; } }
        public override EntitySize BaseSize { get { return EntitySize.Medium; } }
        public override CreatureType Type { get { return CreatureType.Undead | CreatureType.Humanoid; } }
        public override AggressionType BaseAggression { get { return AggressionType.Neutral; } }
        public override bool CanPossess { get { return false; } }
        public override string CannotPossessMessage { get { return "The lich's phylactery protects it from possession."; } }
        /// <summary>
        /// Default chances for using items and potions; TheMonarch overrides both.
        /// </summary>
        public virtual double ItemUseChance { get { return 0.3; } }
        public virtual double PotionUseChance { get { return 0.5; } }

        public override double DetectionRate { get { return 10; } }

		/// <summary>
		/// The inventory and activated flag are written before the base data, under the element
		/// names that LoadFromXml reads back.
		/// </summary>
		protected override void SaveToXml(XElement xml)
		{
			xml.Add(this.inventory.ToXml("inventory"));
			xml.Add(IntegralToXml.ToXml(this.activated, "activated"));

			base.SaveToXml(xml);
		}

		protected override void LoadFromXml(XElement xml)
		{
			var xInventory = xml.ElementByName("inventory");

			if (xInventory != null)
			{
				// A fresh inventory of the current length (27 from the constructor) is filled from
				// the saved element; if the element is absent, the constructor's inventory is
				// kept.
				this.inventory = (Inventory)new Inventory(this.inventory.Length).FromXml(xInventory);
			}

			// A save without an activated element loads as dormant.
			this.activated = XElementToIntegral.ToBool(xml.ElementByName("activated"), false);

			base.LoadFromXml(xml);
		}
    }

	/// <summary>
	/// Melee-leaning lich: strength 1.2 and endurance 1.15 against power and spirit 0.5, with
	/// sword, plate armor and heavy boots masteries.
	/// </summary>
	[Hazard(Combat.HazardLevel.MiniBoss, Special = true)]
    [DeathSource(CustomFormat = "got cut into tiny pieces by the general!")]
    [Spawnable("The general")]
    public class TheGeneral : LichLord
    {
        public override string GraphicsResource { get { return "the_general"; } }
        public override int BaseViolence { get { return 105; } }
        public override int BaseCruelty { get { return 75; } }
        public override int BaseRelentlessness { get { return 85; } }
        public override int BaseAdamancy { get { return 95; } }
        public override double StrengthMultiplier { get { return 1.2; } }
        public override double PowerMultiplier { get { return 0.5; } }
        public override double FocusMultiplier { get { return 0.75; } }
        public override double ForceMultiplier { get { return 0.7; } }
        public override double ToughnessMultiplier { get { return 1.05; } }
        public override double ResistanceMultiplier { get { return 0.75; } }
        public override double ConstitutionMultiplier { get { return 0.95; } }
        public override double EnduranceMultiplier { get { return 1.15; } }
        public override double SpiritMultiplier { get { return 0.5; } }
        public override double CastChance { get { return 0.4; } }
        public override double DefensiveCastChance { get { return 0.3; } }
        public override Environments.LichLevel.Stage Stage { get { return Environments.LichLevel.Stage.General; } }

        public TheGeneral(long? id = null) : base(id)
        {
            this.AddAbility(new PhantomStrike(this));
            this.masteries.Add(new Masteries.PlateArmorMastery());
            this.masteries.Add(new Masteries.HeavyBootsMastery());
            this.masteries.Add(new Masteries.SwordMastery());
        }

        /// <summary>
        /// Fills 14 of the 27 slots: four tomes, then four health potions and six stamina potions
        /// generated at the world's BaseHazard. Because World is read, the lich must already be
        /// placed in a world.
        /// </summary>
        public override void GenerateInventory()
        {
            var random = Entity.GetRandom(this, false);
            this.Inventory.Add(ItemFactory.CreateTome(random, typeof(Gravelord), 10));
            this.Inventory.Add(ItemFactory.CreateTome(random, typeof(HeartStrike), 15));
            this.Inventory.Add(ItemFactory.CreateTome(random, typeof(BoneSpear), 15));
            this.Inventory.Add(ItemFactory.CreateTome(random, typeof(Charge), 15));
            for (int i = 0; i < 4; i++)
            {
                this.Inventory.Add(Loot.GenerateItem(random, typeof(Items.Potions.HealthPotion), World.BaseHazard));
            }
            for (int i = 0; i < 6; i++)
            {
                this.Inventory.Add(Loot.GenerateItem(random, typeof(Items.Potions.StaminaPotion), World.BaseHazard));
            }
        }

        protected override void CreateAI()
        {
			this.AI.BaseNode = new AI.DefaultAI();
		}
    }

    /// <summary>
    /// Caster-leaning lich: spirit 1.2, power 1.15 and resistance 1.05. Its item-use chance (0.75)
    /// is the highest, but its potion-use chance (0.33) is below the default of 0.5.
    /// </summary>
    [Hazard(Combat.HazardLevel.MiniBoss, Special = true)]
    [DeathSource(CustomFormat = "didn't respect the monarch's divine right to rule!")]
    [Spawnable("The monarch")]
    public class TheMonarch : LichLord
    {
        public override string GraphicsResource { get { return "the_monarch"; } }
        public override int BaseViolence { get { return 95; } }
        public override int BaseCruelty { get { return 85; } }
        public override int BaseRelentlessness { get { return 105; } }
        public override int BaseAdamancy { get { return 75; } }
        public override double StrengthMultiplier { get { return 0.7; } }
        public override double PowerMultiplier { get { return 1.15; } }
        public override double FocusMultiplier { get { return 0.5; } }
        public override double ForceMultiplier { get { return 0.5; } }
        public override double ToughnessMultiplier { get { return 0.75; } }
        public override double ResistanceMultiplier { get { return 1.05; } }
        public override double ConstitutionMultiplier { get { return 0.95; } }
        public override double EnduranceMultiplier { get { return 0.75; } }
        public override double SpiritMultiplier { get { return 1.2; } }
        public override double CastChance { get { return 0.25; } }
        public override double DefensiveCastChance { get { return 0.3; } }
        public override double ItemUseChance { get { return 0.75; } }
        public override double PotionUseChance { get { return 0.33; } }
        public override Environments.LichLevel.Stage Stage { get { return Environments.LichLevel.Stage.Monarch; } }

        public TheMonarch(long? id = null) : base(id)
        {
            this.AddAbility(new Conscription(this));
            this.masteries.Add(new Masteries.ClothArmorMastery());
            this.masteries.Add(new Masteries.StaffMastery());
            this.masteries.Add(new Masteries.EarringMastery());
        }

        /// <summary>
        /// Same layout as TheGeneral's inventory, 14 items in all, but with different tomes and six
        /// mana potions in place of stamina potions.
        /// </summary>
        public override void GenerateInventory()
        {
            var random = Entity.GetRandom(this, false);
            this.Inventory.Add(ItemFactory.CreateTome(random, typeof(MagicMissile), 15));
            this.Inventory.Add(ItemFactory.CreateTome(random, typeof(Blink), 15));
            this.Inventory.Add(ItemFactory.CreateTome(random, typeof(Ethereal), 10));
            this.Inventory.Add(ItemFactory.CreateTome(random, typeof(Stomp), 10));
            for (int i = 0; i < 4; i++)
            {
                this.Inventory.Add(Loot.GenerateItem(random, typeof(Items.Potions.HealthPotion), World.BaseHazard));
            }
            for (int i = 0; i < 6; i++)
            {
                this.Inventory.Add(Loot.GenerateItem(random, typeof(Items.Potions.ManaPotion), World.BaseHazard));
            }
        }

        protected override void CreateAI()
        {
            this.AI.BaseNode = new AI.DefaultAI();
		}
    }
}
