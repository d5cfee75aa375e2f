/*
 * Shared behaviour of every creature on the map: its attribute block, turn cycle, movement and
 * pathing, targeting, damage, healing, death, loot and save data. A turn runs StartTurn, which
 * handles regeneration, buff ticks, the summon countdown and a Scan for enemies. TakeTurn then
 * ticks the AI container until a move, attack or ability calls EndTurn or the AI resolves, and
 * ResetTurn later pushes NextTurn forward by TurnTime. Damage goes through TakeDamage, which
 * updates statistics and lets status effects veto death before loot drops and the death animation
 * or Died runs. Subclasses supply the abstract base stats and multipliers that FillAttributes
 * wires into the dependent attributes.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.AI;
using Galsavel.Framework.AI.AStar;
using Galsavel.Framework.IO;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Combat;
using MidBoss.Convo;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;
using MidBoss.Environments;
using MidBoss.Events;
using MidBoss.GUI;
using MidBoss.Graphics;
using MidBoss.Items;
using MidBoss.Items.LootTables;
using MidBoss.PC;

namespace MidBoss.Entities
{
	[Saved]
	public abstract class Mobile :
		Entity, IMobile, IAIOwner
	{
		public const int MetaStatsPerHazard = 16;

		/// <summary>
		/// Set when an attack or a turn-ending ability is used inside the current turn. The next
		/// StartTurn reads it to cut stamina regeneration to a quarter and mana regeneration to
		/// zero, then clears it.
		/// </summary>
		private bool acted;
		private int movesPerTurn;
		/// <summary>
		/// Moves made since the last StartTurn. Moved ends the turn once this reaches movesPerTurn,
		/// and StartTurn scales stamina regeneration by it before resetting it to 0.
		/// </summary>
		private int timesMoved;
		[Unsaved]
		private AIContainer ai;
		/// <summary>
		/// Time of this mobile's next turn, in the same units as TurnTime. The constructor places
		/// it at a random point within the first TurnTime, ResetTurn advances it by one TurnTime,
		/// and the TurnTimeScalar setter rebases it.
		/// </summary>
		private float nextTurn;
		protected bool isPlayer;
		private AggressionType aggressionType;
		private bool isMinion;
		[Unsaved]
		private int? summonTime;
		[Unsaved]
		private int turnTimeScalar;
		[Unsaved]
		private Random idleRandom;
		[Unsaved]
		private Random juggleRandom;
		/// <summary>
		/// Cache for FormName; null until the property is first read.
		/// </summary>
		private string _formName;

		/// <summary>
		/// Order matters here: Random must exist before nextTurn is rolled, and FillAttributes must
		/// run before that line because TurnTime reads speed. CreateAI, FillAttributes and the Base
		/// and multiplier properties they read are virtual calls made from the base constructor, so
		/// subclass overrides run before the subclass constructor body and must not rely on state
		/// that body sets.
		/// </summary>
		public Mobile(long? id = null):
			base(id)
		{
			turnTimeScalar = 100;

			if (id.HasValue)
			{
				// With an id, the generator is seeded from the engine seed and the id, so a mobile
				// with the same id and engine seed replays the same rolls. Without an id it gets a
				// generator created without an explicit seed.
				Random = new Xorshift(SeedGenerator.GetSeed(Engine.Seed, id.Value));
			} else
			{
				Random = new Xorshift();
			}

			ai = new AIContainer(this, null);
			CreateAI();
			FillAttributes();
			buffs = new Buffs(this);
			abilities = new List<Ability>();
			masteries = new List<ItemMastery>();
			// Spreads first turns over one TurnTime. With speed 5, TurnTime is 10 / 5 = 2, so
			// nextTurn starts somewhere in [0, 2).
			nextTurn = (float)Random.NextDouble() * TurnTime;
			lootTable = new MobLoot();
			// Seeded from this instance's hash code, so idle behaviour varies between mobiles
			// without drawing on the gameplay generator.
			idleRandom = new MersenneTwister(GetHashCode());
			// Random phase added to the clock in the grim-health flash in Render, so different
			// mobiles reach their flash windows at different moments.
			colorShiftOffset = (float)colorShiftRandom.NextDouble() * MathHelper.TwoPi;
			canMeander = true;
		}

		/// <summary>
		/// Indicates whether mobiles at grim health should flash when drawn.
		/// This value cannot be saved.
		/// </summary>
		[Unsaved]
		public static bool Grim = false;
		[Unsaved]
		private float colorShiftOffset;
		[Unsaved]
		private static Random colorShiftRandom = new MersenneTwister();

		/// <summary>
		/// The rotation that should be applied to this entity if it dies in its death animation. 
		/// Defaults to 90 degrees to the right.
		/// This is unsaved.
		/// </summary>
		[Unsaved]
		protected float deathRotation = MathHelper.PiOver2;

		public float DeathRotation
		{
			get => deathRotation;
			set => deathRotation = value;
		}

		public AIContainer AI
		{
			get => ai;
			protected set => ai = value;
		}

		public float NextTurn
		{
			get => nextTurn;
			set => nextTurn = value;
		}

		public int MovesPerTurn
		{
			get => movesPerTurn;
			set => movesPerTurn = value;
		}

		public int MovesLeft => movesPerTurn - timesMoved;

		public  bool MoveStarted => moveStarted;

		public float BaseTurnTime => 10.0f / speed;
		/// <summary>
		/// Example: speed 5 gives BaseTurnTime 10 / 5 = 2, and a scalar of 150 makes TurnTime 2 ×
		/// 1.5 = 3. The comparison with 100 only skips the multiplication.
		/// </summary>
		public float TurnTime => TurnTimeScalar != 100 ? BaseTurnTime * (TurnTimeScalar / 100f) : BaseTurnTime;

		public bool TurnEnded
		{
			get
			{
				return turnEnded;
			}
		}

		public bool IsPlayer
		{
			get
			{
				return isPlayer;
			}
		}

		public bool IsDead
		{
			get
			{
				// Dead as soon as Health, cast to int, is zero or below; TakeDamage and Heal both
				// test this before doing anything else.
				return (int)Health <= 0;
			}
		}

		public virtual bool ShowMid
		{
			get => true;
		}

		/// <summary>
		/// Defaults to BaseSize, but FillAttributes reads BaseSize directly, so overriding Size
		/// alone does not change the speed or melee damage size modifiers.
		/// </summary>
		public virtual EntitySize Size
		{
			get => BaseSize;
		}

		public AggressionType AggroType
		{
			get => aggressionType;
			set => aggressionType = value;
		}

		public bool IsMinion
		{
			get => isMinion;
			set => isMinion = value;
		}

		public bool IsSummon
		{
			get => summonTime.HasValue;
		}

		/// <summary>
		/// Reads 0 for mobiles that are not summons. Assigning any value, including 0, makes
		/// summonTime non-null and so turns the mobile into a summon.
		/// </summary>
		public int SummonTime
		{
			get
			{
				if (summonTime == null)
				{
					return 0;
				} else
				{
					return summonTime.Value;
				}
			}
			set
			{
				summonTime = value;
			}
		}

		public string FormName
		{
			get
			{
				// After the first read the cached name is returned, so later changes to Name are
				// not reflected here.
				if (_formName != null)
				{
					return _formName;
				} else
				{
					// For a type tagged with IsFormAttribute, the name comes from a freshly
					// spawned instance of the entity the attribute points at, so a form reports
					// its base creature's name. DropLoot and Killed use this name as the key in
					// Engine.KilledMobs, so all forms of one creature share a first-kill record.
					var attrib = GetType().GetCustomAttribute(typeof(MidBoss.Attributes.IsFormAttribute)) as MidBoss.Attributes.IsFormAttribute;
					if (attrib != null)
					{
						SpawnableEntity entity = Spawner.SpawnableEntities[attrib.Type];
						IMobile instance = (IMobile)Spawner.InstanceEntity(entity);
						_formName = instance.Name;
						return _formName;
					} else
					{
						_formName = Name;
						return _formName;
					}
				}
			}
		}

		/// <summary>
		/// Indicates whether this Mobile should pursue or attack its Target.
		/// </summary>
		public bool Aggro
		{
			get
			{
				if (IsPlayer)
					return false;
				if (Target == null)
					return false; //Not aggro if we don't have anything to attack
				if (Target.IsDead)
					return false;
				// Friendly mobiles never count as aggressive toward the player or minions, even
				// when one of those is their Target. Hostile and neutral mobiles are aggressive
				// toward any live target.
				if (AggroType == AggressionType.Friendly)
				{
					if (Target.IsPlayer || Target.IsMinion)
						return false;
				}
				return true;
			}
		}

		private EntityReference target = default(EntityReference);

		/// <summary>
		/// Specifies the mobile that this Mobile is targeting.
		/// </summary>
		public virtual IMobile Target
		{
			get
			{
				// A reference to itself is cleared on read, so a mobile never reports itself as
				// its own target.
				var tar = target.Entity as IMobile;
				if (tar == (IMobile)this)
				{
					target.Entity = null;
					return null;
				} else
				{
					return tar;
				}
			}
			set
			{
				//Minions can only target mobiles that aren't on the player's side.
				if (isMinion && value != null)
					if (value.IsPlayer || value.IsMinion)
						return;

				target.Entity = value;

				// For non-player mobiles, picking a target out of line of sight, or while not
				// placed in a world, resets attackedTarget. Picking a visible target leaves the
				// flag as it was.
				if (!isPlayer && value != null)
				{
					if (World == null || !World.LineOfSight(this.Position, value.Position, false, true))
					{
						attackedTarget = false;
					}
				}
			}
		}

		public bool IsDying
		{
			get
			{
				if (IsDead)
				{
					// True only during a running DeathAnimation. Once that animation ends the
					// mobile is still dead but no longer dying, and Render uses this to stop the
					// grim flash.
					if (Animation != null && Animation is DeathAnimation && !Animation.Ended)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool Paused
		{
			get
			{
				return Engine.PauseLogic;
			}
		}

		public bool AttackedTarget
		{
			get
			{
				return attackedTarget;
			}
			set
			{
				attackedTarget = value;
			}
		}

		/// <summary>
		/// Fixed at one tile; PathToDestination uses it to decide whether the mobile should stay
		/// within attack range of its destination.
		/// </summary>
		public int Reach
		{
			get
			{
				return 1;
			}
		}

		private Point? destination;

		public Point? Destination
		{
			get
			{
				return destination;
			}
			set
			{
				destination = value;
			}
		}

		public bool HasPath
		{
			get
			{
				// A stack that was emptied by FollowPath counts as no path, the same as null.
				return (path != null) && (path.Count > 0);
			}
		}

		[Unsaved]
		private Buffs buffs;

		public Buffs Buffs
		{
			get
			{
				return buffs;
			}
		}

		public bool IsVisible
		{
			get
			{
				if (World == null || World.LitTiles == null)
				{
					return false;
				}
				// Only a mobile standing on a lit tile of its current world is visible. This gates
				// idle animations, death animations and end-of-turn delays.
				return World.LitTiles.Contains(Position);
			}
		}

		public int Hazard
		{
			get => GetHazard();
		}

		[Unsaved]
		private Stack<IPathNode> path;
		[Unsaved]
		private HazardAttribute hazardAttribute;
		[Unsaved]
		private bool cachedHazard = false;

		[Unsaved]
		private List<Ability> abilities;

		public List<Ability> Abilities
		{
			get => abilities;
		}

		public override bool CanSave
		{
			// Dead mobiles are left out of saves even if the base entity could be saved.
			get => base.CanSave && !IsDead;
		}

		public virtual double MeanderChance
		{
			get => 0.075;
		}

		/// <summary>
		/// The loot table that this mobile refers to when auto-generating loot.
		/// </summary>
		[Unsaved]
		private LootTable lootTable;

		public LootTable LootTable
		{
			get => lootTable;
			set => lootTable = value;
		}

		public bool Locked
		{
			get
			{
				return BaseLocked;
			}
		}

		/// <summary>
		/// The mobile that killed this one.
		/// </summary>
		[Unsaved]
		private IMobile deathSource = null;
		[Unsaved]
		private List<IEntity> allDeathSources = null;

		[Unsaved]
		private bool invulnerable = false;

		[Unsaved]
		private FormColorAttribute colorAttribute;

		[Unsaved]
		private bool cachedFormColor = false;

		[Unsaved]
		private bool attackedTarget = false;

		public bool Invulnerable
		{
			get => invulnerable;
			set => invulnerable = value;
		}

		[Unsaved]
		private TimeSpan nextIdleCheck = TimeSpan.Zero;

		[Unsaved]
		private bool inTurn = false;

		[Unsaved]
		protected List<ItemMastery> masteries;

		[Unsaved]
		private bool canMeander;

		/// <summary>
		/// Gets or sets whether this Mobile should meander (move in a random direction) while idle.
		/// </summary>
		public bool CanMeander
		{
			get => canMeander;
			set => canMeander = value;
		}
		[Unsaved]
		private CharacterLevel level;
		[Unsaved]
		private Violence violence;
		[Unsaved]
		private Cruelty cruelty;
		[Unsaved]
		private Relentlessness relentlessness;
		[Unsaved]
		private Adamancy adamancy;
		[Unsaved]
		private Strength strength;
		[Unsaved]
		private Power power;
		[Unsaved]
		private Focus focus;
		[Unsaved]
		private Force force;
		[Unsaved]
		private Toughness toughness;
		[Unsaved]
		private Resistance resistance;
		[Unsaved]
		private Constitution constitution;
		[Unsaved]
		private Endurance endurance;
		[Unsaved]
		private Spirit spirit;
		[Unsaved]
		private Health health;
		[Unsaved]
		private Stamina stamina;
		[Unsaved]
		private Mana mana;
		[Unsaved]
		private Speed speed;
		[Unsaved]
		private Critical critical;
		[Unsaved]
		private Accuracy accuracy;
		[Unsaved]
		private Evasion evasion;
		[Unsaved]
		private Stealth stealth;
		[Unsaved]
		private MaxMeleeDamage maxMeleeDamage;
		[Unsaved]
		private MinMeleeDamage minMeleeDamage;
		[Unsaved]
		private MaxMagicDamage maxMagicDamage;
		[Unsaved]
		private MinMagicDamage minMagicDamage;

		public bool IsGodChampion
		{
			get { return Meta.ContainsKey("godChampion"); }
		}

		public double PhysDmgReduction
		{
			get
			{
				// Player-controlled mobiles sum PhysDR over every equipment bonus the player
				// wears, as whole percentages. Bonuses of 10 and 5 give 15, which is returned as
				// 0.15.
				if (IsPlayer)
				{
					//Equipment damage reduction affects player versions of these bosses (as long as the damage is physical, of course)
					int val = 0;
					if (Engine.Player != null && Engine.Player.Equipment != null)
					{
						foreach (IItem item in Engine.Player.Equipment)
						{
							var equip = item as IEquippable;
							if (equip != null)
							{
								foreach (IEquipmentBonus bonus in equip.Bonuses)
								{
									var drB = bonus as EquipmentDRBonus;
									if (drB != null)
									{
										val += drB.PhysDR; 
									}
								}
							}
						}
					}
					return val / 100.0;
				} else
				{
					//Only God Champions have damage reduction
					if (IsGodChampion)
					{
						// drVal comes from Meta as dynamic. A number divides normally, so 20 gives
						// 20 / 100.0 = 0.2, while a value that cannot be divided throws at run
						// time and the catch falls back to 0.15.
						if (!Meta.TryGetValue("godChampionPhysDR", out dynamic drVal))
							return 0.15; //if there is no God Champion damage reduction, assume 15% damage reduction. This is the default value for God Champions.

						try
						{
							return drVal / 100.0;
						} catch
						{
							return 0.15;
						}
					} else
					{
						return 0.0;
					}
				}
			}
		}

		public double MagDmgReduction
		{
			get
			{
				// Same calculation as PhysDmgReduction, but it sums MagDR from equipment and reads
				// godChampionMagDR from Meta.
				if (IsPlayer)
				{
					//Equipment damage reduction affects player versions of these bosses (as long as the damage is magical, of course)
					int val = 0;
					if (Engine.Player != null && Engine.Player.Equipment != null)
					{
						foreach (IItem item in Engine.Player.Equipment)
						{
							var equip = item as IEquippable;
							if (equip != null)
							{
								foreach (IEquipmentBonus bonus in equip.Bonuses)
								{
									var drB = bonus as EquipmentDRBonus;
									if (drB != null)
									{
										val += drB.MagDR; 
									}
								}
							}
						}
					}
					return val / 100.0;
				} else
				{
					//Only God Champions have damage reduction
					if (IsGodChampion)
					{
						if (!Meta.TryGetValue("godChampionMagDR", out dynamic drVal))
							return 0.15; //if there is no God Champion damage reduction, assume 15% damage reduction. This is the default value for God Champions.

						try
						{
							return drVal / 100.0;
						} catch
						{
							return 0.15;
						}
					} else
					{
						return 0.0;
					}
				}
			}
		}

		public Color TypeColor
		{
			get
			{
				// The attribute lookup runs once per instance and its result is cached, including
				// a null result, so types without FormColorAttribute return Transparent without
				// repeating reflection.
				if (!cachedFormColor)
				{
					colorAttribute = GetType().GetCustomAttribute(typeof(FormColorAttribute)) as FormColorAttribute;
					cachedFormColor = true;
				}
				if (colorAttribute == null)
				{
					return Color.Transparent;
				} else
				{
					return colorAttribute.Value;
				}
			}
		}

		public IEnumerable<ItemMastery> Masteries
		{
			get
			{
				// Player-controlled mobiles use the player's active masteries, or none when no
				// player exists. Others use the masteries carried by an ItemGrandmaster buff when
				// they have one, and their own list otherwise. A null list on that buff yields an
				// empty sequence.
				if (isPlayer)
				{
					if (Engine.Player == null)
					{
						return Enumerable.Empty<ItemMastery>();
					} else
					{
						return Engine.Player.ActiveMasteries;
					}
				} else
				{
					if (Buffs.GetBuff(ItemGrandmaster.BuffName) is ItemGrandmaster grandmaster)
					{
						return (grandmaster.Masteries ?? Enumerable.Empty<ItemMastery>()).Select(m => m);
					} else
					{
						return this.masteries;
					}
				}
			}
		}

		public int TurnTimeScalar
		{
			get => turnTimeScalar;
			set
			{
				// The pending turn is rebased onto the new duration. With NextTurn 7 and TurnTime
				// 2, changing the scalar from 100 to 50 gives 7 − 2 + 1 = 6. Values under 10 are
				// raised to 10, so TurnTime never drops below a tenth of BaseTurnTime.
				NextTurn -= TurnTime;
				turnTimeScalar = Math.Max(10, value);
				NextTurn += TurnTime;
			}
		}

		public CharacterLevel Level => level;
		public Violence Violence => violence;
		public Cruelty Cruelty => cruelty;
		public Relentlessness Relentlessness => relentlessness;
		public Adamancy Adamancy => adamancy;
		public Strength Strength => strength;
		public Power Power => power;
		public Focus Focus => focus;
		public Force Force => force;
		public Toughness Toughness => toughness;
		public Resistance Resistance => resistance;
		public Constitution Constitution => constitution;
		public Endurance Endurance => endurance;
		public Spirit Spirit => spirit;
		public Health Health => health;
		public Stamina Stamina => stamina;
		public Mana Mana => mana;
		public Speed Speed => speed;
		public Critical Critical => critical;
		public Accuracy Accuracy => accuracy;
		public Evasion Evasion => evasion;
		public Stealth Stealth => stealth;
		public MaxMeleeDamage MaxMeleeDamage => maxMeleeDamage;
		public MinMeleeDamage MinMeleeDamage => minMeleeDamage;
		public MaxMagicDamage MaxMagicDamage => maxMagicDamage;
		public MinMagicDamage MinMagicDamage => minMagicDamage;

		/// <summary>
		/// The four base attributes that FillAttributes derives every core attribute from.
		/// </summary>
		public virtual IEnumerable<ModifiableAttribute> MetaAttributes
		{ 
			get
			{
				yield return Violence;
				yield return Cruelty;
				yield return Relentlessness;
				yield return Adamancy;
			}
		}

		/// <summary>
		/// GetAttributeByName returns the first entry here whose Name matches, so the order
		/// matters. Accuracy comes before Critical here, unlike the field order, and the four meta
		/// attributes come last.
		/// </summary>
		public virtual IEnumerable<ModifiableAttribute> Attributes
		{
			get
			{
				yield return Strength;
				yield return Power;
				yield return Focus;
				yield return Force;
				yield return Toughness;
				yield return Resistance;
				yield return Constitution;
				yield return Endurance;
				yield return Spirit;
				yield return Health;
				yield return Stamina;
				yield return Mana;
				yield return Speed;
				yield return Accuracy;
				yield return Critical;
				yield return Evasion;
				yield return Stealth;
				yield return MaxMeleeDamage;
				yield return MinMeleeDamage;
				yield return MaxMagicDamage;
				yield return MinMagicDamage;
				yield return Violence;
				yield return Cruelty;
				yield return Relentlessness;
				yield return Adamancy;
			}
		}

		/// <summary>
		/// The nine attributes that FillAttributes builds from a meta attribute and a per-type
		/// multiplier.
		/// </summary>
		public virtual IEnumerable<CoreAttribute> CoreAttributes
		{
			get
			{
				yield return Strength;
				yield return Power;
				yield return Focus;
				yield return Force;
				yield return Toughness;
				yield return Resistance;
				yield return Constitution;
				yield return Endurance;
				yield return Spirit;
			}
		}

		public abstract CreatureType Type { get; }
		public abstract int BaseViolence { get; }
		public abstract int BaseCruelty { get; }
		public abstract int BaseRelentlessness { get; }
		public abstract int BaseAdamancy { get; }
		public virtual int BaseMovesPerTurn { get => 1; }
		public virtual int BaseSpeed { get => 5; }
		public virtual EntitySize BaseSize { get => EntitySize.Medium; }
		public abstract double StrengthMultiplier { get; }
		public abstract double PowerMultiplier { get; }
		public abstract double FocusMultiplier { get; }
		public abstract double ForceMultiplier { get; }
		public abstract double ToughnessMultiplier { get; }
		public abstract double ResistanceMultiplier { get; }
		public abstract double ConstitutionMultiplier { get; }
		public abstract double EnduranceMultiplier { get; }
		public abstract double SpiritMultiplier { get; }
		public abstract double CastChance { get; }
		public abstract double DefensiveCastChance { get; }
		public abstract double DetectionRate { get; }
		public override bool Palettized { get => true; }
		public override bool FogOfWar { get => true; }
		/// <summary>
		/// Level comes from the hazard rating, and FillAttributes passes the level into Health,
		/// Stamina and Mana. A HazardAttribute on the type therefore sets both the level and the
		/// size of those pools.
		/// </summary>
		public int BaseLevel { get => Hazard; }
		public virtual int BaseAccuracy { get => 100; }
		public virtual int BaseEvasion { get => 0; }
		public virtual int BaseStealth { get => 0; }
		public virtual AggressionType BaseAggression { get => AggressionType.Hostile; }
		public virtual double DropChance { get => 0.25; }
		public virtual bool Flies { get => false; }
		public virtual bool Winged { get => false; }
		public virtual bool BaseLocked { get => false; }
		public virtual string LockMessage { get => "A heroic spirit resists you."; }
		public virtual bool FreeFirstAbility { get => true; }
		public virtual bool CanPossess { get => true; }
		public virtual string CannotPossessMessage { get => null; }
		public virtual bool Obscured { get => false; }

		public virtual bool CanDropLore { get => true; }

		/// <summary>
		/// Occurs when this entity is dying.
		/// </summary>
		public event DeathHandler OnDeath;
		/// <summary>
		/// Occurs when this entity is casting a de-possess ability.
		/// </summary>
		public event DepossessHandler OnDepossess;
		/// <summary>
		/// Occurs when this entity is taking damage.
		/// Note that this should NOT be used to actually apply damage, just to perform post-damage actions.
		/// </summary>
		public event DamageHandler OnDamage;

		public override string GetCauseOfDeath()
		{
			// Without a DeathSourceAttribute, a mobile named "ogre" produces "got killed by an
			// ogre!". A CustomFormat from the attribute replaces this format and receives the verb
			// as {0} and the article plus name as {1}.
			string format = "got {0} by {1}!";
			string verb;
			string entityName;
			string article;
			var attrib = GetType().GetCustomAttribute(typeof(DeathSourceAttribute)) as DeathSourceAttribute;
			if (attrib != null)
			{
				verb = attrib.Verb ?? "killed";
				string adjective = attrib.Adjective ?? "";
				string entity = attrib.Entity ?? Entity.FormatName(this, true, null, false);
				// The adjective, when present, is placed before the entity name, with one space
				// between them.
				entityName = !adjective.IsNullOrEmpty() ? adjective + " " + entity : entity;
				article = attrib.Article;
				if (attrib.CustomFormat != null)
				{
					format = attrib.CustomFormat;
				}
			} else
			{
				verb = "killed";
				entityName = Entity.FormatName(this, true, null, false);
				article = null;
			}
			// An empty name falls back to "monster", so entityName[0] below always has a character
			// to read.
			if (entityName.IsNullOrEmpty())
			{
				entityName = "monster";
			}
			if (article == null)
			{
				article = entityName[0].IsVowel() ? "an" : "a";
			}
			return string.Format(format, verb, article + " " + entityName);
		}

		public override void Render(SpriteBatch batch, Vector2 position, Color color, bool occludes, float z, SpriteRot rot)
		{
			// After the plain sprite is drawn, it is drawn again once for each buff that sets
			// EntityColor, with that colour as the tint, so buff tints stack over the base image.
			base.Render(batch, position, color, occludes, z, rot);
			if (buffs != null && buffs.Count > 0)
			{
				foreach (StatusEffect buff in buffs)
				{
					if (buff.EntityColor.HasValue)
					{
						base.Render(batch, position, buff.EntityColor.Value, occludes, z, rot);
					}
				}
			}
			//Mobiles at grim health flash now and then
			if (Grim && MidBoss.Entities.StatusEffects.Grim.IsGrim(Health) && !IsPlayer && !IsDead && !IsDying)
			{
				// The clock advances five radians per real second plus this mobile's phase. step
				// equals 2 only while the sine is in [0.5, 0.75), which happens twice per cycle.
				// In the first window the wrapped phase is below π/2, giving red, and in the
				// second it is past π/2, giving yellow. The overlay is drawn at a third of the
				// current alpha.
				float time = (float)Timing.RealTime.TotalSeconds * 5f + colorShiftOffset;
				float wave = (float)Math.Sin(time);
				int step = (int)(wave * 4f);
				if (step == 2)
				{
					Color flash = Calc.Wrap(time, MathHelper.TwoPi) > MathHelper.PiOver2 ? Color.Yellow : Color.Red;
					base.Render(batch, position, Palettized ? Engine.Palette.GetPaletteColor(flash, flash, flash, Alpha * 0.33f) : flash * Alpha * 0.33f, occludes, z, rot);
				}
			}
		}

		public virtual MidBoss.Graphics.IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
		{
			// Default trail for melee hits, a stab emitter with blunt hit sparks. Subclasses
			// override this to change how their attacks look.
			return new StabWeaponEmitter(source, target) { HitSparkType = HitSparkType.Blunt };
		}

		/// <summary>
		/// Hook run from the constructor after the AI container exists, so overrides can attach
		/// their behaviour to ai.
		/// </summary>
		protected virtual void CreateAI()
		{
		}

		protected void FillAttributes()
		{
			// Builds the attribute graph from the bottom up. The meta attributes come first.
			// Violence then feeds Strength and Power, Cruelty feeds Focus and Force, Adamancy
			// feeds Toughness and Resistance, and Relentlessness feeds Constitution, Endurance and
			// Spirit. The pools and damage ranges follow. Each constructor receives objects
			// created on earlier lines, so moving a line above its inputs would hand it null.
			level = new CharacterLevel(BaseLevel);

			violence = new Violence(BaseViolence);
			cruelty = new Cruelty(BaseCruelty);
			relentlessness = new Relentlessness(BaseRelentlessness);
			adamancy = new Adamancy(BaseAdamancy);

			strength = new Strength(violence, StrengthMultiplier);
			power = new Power(violence, PowerMultiplier);
			focus = new Focus(cruelty, FocusMultiplier);
			force = new Force(cruelty, ForceMultiplier);
			toughness = new Toughness(adamancy, ToughnessMultiplier);
			resistance = new Resistance(adamancy, ResistanceMultiplier);
			constitution = new Constitution(relentlessness, ConstitutionMultiplier);
			endurance = new Endurance(relentlessness, EnduranceMultiplier);
			spirit = new Spirit(relentlessness, SpiritMultiplier);

			health = new Health(level, constitution);
			stamina = new Stamina(level, endurance);
			mana = new Mana(level, spirit);
			// Speed combines BaseSpeed with a modifier taken from BaseSize; the same size feeds
			// the melee damage modifiers below.
			speed = new Speed(BaseSpeed, SpeedModifierSize.FromSize(this.BaseSize));

			critical = new Critical(focus);
			accuracy = new Accuracy(BaseAccuracy);
			evasion = new Evasion(BaseEvasion);
			stealth = new Stealth(BaseStealth);

			maxMeleeDamage = new MaxMeleeDamage(strength, DamageModifierSize.FromSize(this.BaseSize));
			// Minimum melee damage depends on the maximum, so maxMeleeDamage must be created
			// first; the magic pair follows the same rule.
			minMeleeDamage = new MinMeleeDamage(focus, maxMeleeDamage, DamageModifierSize.FromSize(this.BaseSize));
			maxMagicDamage = new MaxMagicDamage(power);
			minMagicDamage = new MinMagicDamage(focus, maxMagicDamage);

			// Calling FillAttributes again replaces every attribute object and resets aggression
			// and moves per turn to their base values.
			aggressionType = BaseAggression;
			movesPerTurn = BaseMovesPerTurn;
		}

		/// <summary>
		/// Runs at the start of each turn, before TakeTurn. It applies regeneration adjusted by
		/// what the mobile did last turn, ticks buffs, resets the per-turn counters, rerolls Juggle
		/// abilities, and counts down summons. An expired summon gets its death queued; any other
		/// mobile scans for targets.
		/// </summary>
		public void StartTurn(TimeSpan gameTime)
		{
			float staRegen = RegenStamina();
			float manaRegen = RegenMana();
			lastTurnTime = gameTime;

			//If this creature has acted this turn, it cannot regen mana or stamina at anywhere near the normal rate (stamina at 1/4 normal rate and no mana regen)
			if (acted)
			{
				staRegen = staRegen / 4;
				manaRegen = 0;
			} else if (timesMoved > 0)
			{
				// Example with two moves per turn: after 1 move, 1 − (1 / 2 × 0.5) = 0.75 of
				// normal stamina; after 2 moves, 0.5. Math.Min caps the moves counted so extra
				// moves cannot push the rate below 50%.
				float percentUsed = 1 - (Math.Min(timesMoved, movesPerTurn) / (float)MovesPerTurn * 0.5f); //If the mobile movement is being delayed, then its stamina regen is linearly interpolated between 50% and 100%.
				staRegen *= percentUsed;
				manaRegen = 0; //No mana regen if mobile has started moving
			}

			if (Buffs != null)
			{
				if (Buffs.Contains(AetherRespiration.BuffName))
				{
					//Aether respiration lets mobiles regain some mana on turns where they would normally regain less.
					var defaultRegen = RegenMana();
					if (manaRegen < defaultRegen)
					{
						// Example: with default regeneration 4 and current 0, mana becomes min(4,
						// 0 + 2) = 2. With current 3 it becomes min(4, 5) = 4, so the boost never
						// exceeds the normal rate.
						manaRegen = Math.Min(defaultRegen, manaRegen + (defaultRegen / 2));
					}
				}

				double staMulti = 1;
				double manaMulti = 1;

				// Buff multipliers are offsets added to 1. Buffs returning 0.5 and −0.25 give
				// 1.25. A sum below zero is clamped to 0, so this step never flips regeneration
				// negative.
				foreach (StatusEffect buff in Buffs)
				{
					manaMulti += buff.GetManaRegenMultiplier();
					staMulti += buff.GetStaminaRegenMultiplier();
				}

				manaMulti = Math.Max(0.0, manaMulti);
				manaRegen = (float)(manaRegen * manaMulti);

				staMulti = Math.Max(0.0, staMulti);
				staRegen = (float)(staRegen * staMulti);
			}

			// Any buff with a per-turn stamina or mana cost cancels that regeneration completely,
			// after all the multipliers have been applied.
			foreach (StatusEffect buff in Buffs)
			{
				if (buff.StaCostPerTurn > 0)
				{
					staRegen = 0;
				}
				if (buff.ManaCostPerTurn > 0)
				{
					manaRegen = 0;
				}
			}

			Stamina.Current += staRegen;
			Mana.Current += manaRegen;

			// Buffs age by one second per turn, whatever this mobile's TurnTime is.
			buffs.Tick(TimeSpan.FromSeconds(1));
			timesMoved = 0;
			acted = false;
			inTurn = true;

			// Juggle abilities are reseeded every turn from one generator per mobile. It is
			// created on first use and saved in SaveToXml, so the juggle sequence survives a
			// reload.
			foreach (Ability a in (IsPlayer ? Engine.Player.ActiveAbilities : this.Abilities))
			{
				if (a is Juggle)
				{
					if (juggleRandom == null)
					{
						juggleRandom = Entity.GetRandom(this, true);
					}
					((Juggle)a).SetAbility(juggleRandom);
				}
			}

			if (IsSummon)
			{
				// The countdown runs before the check below. A summon created with 3 acts on the
				// turns where it reaches 2 and 1, and is removed at the StartTurn that brings it
				// to 0.
				summonTime--;
			}
			if (IsSummon && SummonTime <= 0)
			{
				if (Animation != null && !Animation.Ended)
				{
					Animation.Cancel();
				}
				DeathAnimation anim = new DeathAnimation(this, Galsavel.Framework.Xna.RandomVector.Vector2(idleRandom ?? Random));
				// The death animation does not despawn the mobile itself. Instead the action's
				// OnFinish calls Despawn, so removal happens only after the queued animation has
				// played.
				anim.DespawnOnFinish = false;
				var cAnim = new Combat.AnimationAction(this, anim);
				cAnim.OnFinish += (GameAction a) =>
				{
					Despawn();
				};
				Animation = anim;
				Combat.ActiveActions.AddToQueue(cAnim);
			}
			else
			{
				// Expiring summons skip Scan, so they never pick up a new target on their last
				// turn.
				Scan();
			}
		}

		protected virtual float RegenStamina()
		{
			// Example: an Endurance of 10 restores 4 stamina per turn before the adjustments in
			// StartTurn; RegenMana gives 1 mana for a Spirit of 10.
			return endurance / 2.5f;
		}

		protected virtual float RegenMana()
		{
			return spirit / 10f;
		}

		protected override void AnimationEnded()
		{
			// Every finished animation pushes the next idle check 3 to 4 seconds past the last
			// recorded game time, so idle animations do not follow directly after real ones.
			base.AnimationEnded();
			IncrementIdleCheck();
		}

		private void IncrementIdleCheck()
		{
			nextIdleCheck = this.lastGameTime + TimeSpan.FromSeconds(3) + TimeSpan.FromSeconds(idleRandom.NextDouble());
		}

		public override void Update(TimeSpan totalGameTime)
		{
			base.Update(totalGameTime);

			// Zero means no check is scheduled; the else branch schedules the first one 1 to 6
			// seconds ahead.
			if (nextIdleCheck != TimeSpan.Zero)
			{
				if (totalGameTime >= nextIdleCheck)
				{
					if (IsVisible)
					{
						if (MidBoss.Convo.Conversation.IsActive)
						{
							// While a conversation is running, the check is postponed 2.5 to 5
							// seconds without rolling for an animation.
							nextIdleCheck = totalGameTime + TimeSpan.FromSeconds(2.5) + TimeSpan.FromSeconds(idleRandom.NextDouble() * 2.5);
							return;
						}
						if (Animation == null && (!IsDead && !Engine.PauseLogic))
						{
							// Player-controlled mobiles may idle during their own turn; other
							// mobiles only idle between turns.
							if (!inTurn || (isPlayer))
							{
								// 15% chance per check. Next(3) returns 0, 1 or 2, so the three
								// animations are equally likely and the default branch is never
								// taken.
								if (idleRandom.NextDouble() < 0.15)
								{
									MidBoss.Graphics.Animation anim;
									switch (idleRandom.Next(3))
									{
										case 0:
											anim = new IdleAnimRocking(this);
											break;
										case 1:
											anim = new IdleAnimHopping(this);
											break;
										case 2:
											anim = new IdleAnimLookBack(this);
											break;
										default:
											anim = new IdleAnimRocking(this);
											break;
									}
									Animation = anim;
									anim.Start();
									nextIdleCheck = totalGameTime + TimeSpan.FromSeconds(2.5) + TimeSpan.FromSeconds(idleRandom.NextDouble() * 2.5);
								}
							}
						}
						// The extra half second is added on every visible check, including right
						// after a new schedule. A check that rolls no animation therefore retries
						// half a second later.
						nextIdleCheck += TimeSpan.FromSeconds(0.5);
					} else
					{
						// Off-screen mobiles are checked only every five seconds.
						nextIdleCheck += TimeSpan.FromSeconds(5);
					}
				}
			} else
			{
				nextIdleCheck = totalGameTime + TimeSpan.FromSeconds(1) + TimeSpan.FromSeconds(idleRandom.NextDouble() * 5);
			}
		}

		private void OnFinishTurn()
		{
			// Gives each buff its end-of-turn hook; a buff whose OnEndTurn returns true is removed
			// from the mobile.
			foreach (StatusEffect buff in buffs)
			{
				if (buff.OnEndTurn(this))
				{
					buffs.Remove(buff);
				}
			}
		}

		private bool turnEnded = false;

		[Unsaved]
		private TimeSpan lastTurnTime = TimeSpan.Zero;

		[Unsaved]
		private bool cancelDeathAnim = false;

		/// <summary>
		/// Returns Paused whenever engine logic is paused and Done once the turn has ended, after
		/// running the end-of-turn buff hooks. The player gets WaitingForInput. Any other mobile
		/// runs its AI until the AI resolves or the turn ends.
		/// </summary>
		public TurnState TakeTurn(TimeSpan gameTime)
		{
			lastTurnTime = gameTime;
			NodeState result;

			if (Engine.PauseLogic)
			{
				return TurnState.Paused;
			}

			// A turn already ended by a move, attack or ability during an earlier call is
			// completed here.
			if (turnEnded)
			{
				OnFinishTurn();
				return TurnState.Done;
			}

			//Need to check for pauseLogic here, because the AI can ask the Engine to pause logic in the middle of takeTurn()
			result = NodeState.Pending;
			int count = 0;
			if (!IsPlayer)
			{
				// Each tick may succeed, fail, end the turn or pause engine logic, and any of
				// these stops the loop.
				while ((result != NodeState.Failed && result != NodeState.Succeeded && !Engine.PauseLogic && turnEnded == false))
				{
					result = ai.Tick(gameTime);
					count++;
					// After 101 ticks without resolving, the tree's state is written to both logs
					// and the loop stops, which falls through to passing the turn.
					if (count > 100)
					{
						var str = "AI with base node '" + ai.BaseNode + "' in '" + this + "' timed out. State dump follows:\n";
						str += ai.BaseNode.ReportState();
						MidBoss.Log.WriteLine(LogType.Debug, str);
						this.Log(str);
						break;
					}
				}
			}

			if (Engine.PauseLogic)
			{
				return TurnState.Paused;
			}

			if (IsPlayer)
			{
				// Player is being controlled elsewhere.
				return TurnState.WaitingForInput;
			} else
			{
				this.Log("Turn passed");
				// When the AI finishes without ending the turn, the turn is passed with Pass only
				// if DelayOnPass is set. Otherwise OnFinishTurn runs directly and Done is returned
				// with turnEnded still false.
				if (Engine.DelayOnPass && !Engine.PauseLogic)
				{
					Pass();
				}
				if (!Engine.PauseLogic)
				{
					OnFinishTurn();
					return TurnState.Done;
				} else
				{
					return TurnState.Paused;
				}
			}
		}

		public virtual void Scan()
		{
			// Player-controlled and neutral mobiles never acquire targets here.
			if (isPlayer)
			{
				return;
			}
			if (AggroType == AggressionType.Neutral)
			{
				return;
			}
			// GetTargetCandidates yields nothing while the current target is alive, so Scan only
			// looks for a new target once the old one is gone. Shuffling means the first candidate
			// to pass detection is a random pick.
			var enemies = GetTargetCandidates(false).ToList();
			enemies.Shuffle();
			foreach (var enemy in enemies)
			{
				if (TryDetect(enemy))
				{
					AggroTarget(enemy);
					break;
				}
			}
		}

		public void AggroTarget(IMobile mob)
		{
			// changedTarget is computed before the assignment, so the aggro animation plays only
			// when the target really changes.
			var changedTarget = this.Target != mob;
			// The Target setter ignores friendly targets for minions, so the comparison below
			// detects a rejected assignment.
			Target = mob;

			if (Target != mob)
				return; //Trying to target a friendly.

			if (mob == null)
				return; //No new target = no aggro, no aggro = no notification or animation
			if (mob.IsPlayer)
			{
				Tutorial.Detected = true;
			}
			if (changedTarget)
			{
				if (Animation != null)
					Animation.Cancel();
				// Any current animation is cancelled and the aggro animation is queued as a combat
				// action.
				Animation = new AggroAnimation(this);
				ActiveActions.AddToQueue(new MidBoss.Combat.AnimationAction(this, Animation));
			}
		}

		private bool TryDetect(IMobile mobile)
		{
			// The chance is DetectionRate minus the target's stealth as a fraction of 100. A rate
			// of 0.8 against stealth 30 gives 0.5. Stealth at or above DetectionRate × 100 makes
			// detection impossible, because NextDouble is never below zero.
			var stealthP = (int)mobile.Stealth / 100.0;
			var detectRate = DetectionRate - stealthP;
			var rand = Random.NextDouble();
			return (rand < detectRate);
		}

		/// <summary>
		/// Gets the mobiles that should be considered as targets in Scan().
		/// </summary>
		/// <param name="ability">Whether this should be treated as an ability check when gathering visible tiles.</param>
		private IEnumerable<IMobile> GetTargetCandidates(bool ability)
		{
			// Candidates come only from the tiles GetVisibleTiles reports around this position,
			// and only when there is no live target. The first matching branch decides: hostile
			// mobiles take the player and minions, friendly mobiles take non-player hostile
			// mobiles, and minions also take any non-player mobile whose live target is the
			// player.
			if (World != null && (Target == null || Target.IsDead))
			{
				var mobiles = from mob in World.GetMobiles(false, true, MidBoss.Graphics.Renderer.GetVisibleTiles(World, this.Position, 6, ability, null)) where (mob != (IMobile)this) select mob;
				foreach (IMobile mobile in mobiles)
				{
					if (AggroType == AggressionType.Hostile &&
						(mobile.IsPlayer || mobile.IsMinion))
					{
						yield return mobile;
					} else if (AggroType == AggressionType.Friendly &&
							   !mobile.IsPlayer && mobile.AggroType == AggressionType.Hostile)
					{
						yield return mobile;
					} else if (IsMinion && !mobile.IsPlayer && mobile.Target != null && !mobile.Target.IsDead && mobile.Target.IsPlayer)
					{
						//Minions go after mobiles that are targeting the player.
						yield return mobile;
					}
				}
			}
		}

		[Unsaved]
		private bool moveStarted = false;

		public void StartMove(Direction dir)
		{
			// The direction is updated even when a move has already started. The moveStarted flag
			// blocks a second animation until Move or CancelMove clears it.
			this.Direction = dir;
			if (moveStarted)
				return;
			moveStarted = true;
			Microsoft.Xna.Framework.Point from = Position;
			Microsoft.Xna.Framework.Point target = Position.Translate(dir);
			if (CanMoveTo(target))
			{
				// The animation starts before the move is resolved and without a pause. If the
				// move then fails, Move cancels it.
				AnimateMove(from, false);
			}
		}

		public void CancelMove()
		{
			CancelAnimation();
			// Height is reset along with the animation, so a cancelled hop does not leave the
			// sprite raised.
			this.Height = 0;
			moveStarted = false;
		}

		public bool Move(Direction dir)
		{
			this.Direction = dir;
			Microsoft.Xna.Framework.Point from = Position;
			Microsoft.Xna.Framework.Point target = Position.Translate(dir);
			moveStarted = false;
			// World is captured before moving. A move that leaves the mobile in a different World
			// cancels the animation instead of animating from a tile in the old one.
			Level level = World;
			if (!TryMoveTo(target))
			{
				CancelAnimation();
				return false;
			}
			if (level == World)
			{
				// The move may have changed the World, and hence the animation location.
				if (Engine.MoveAnimations || IsPlayer)
				{
					AnimateMove(from);
				}
			} else
			{
				CancelAnimation();
			}

			foreach (ItemMastery mastery in Masteries)
			{
				foreach (Reroller reroll in ItemMastery.GetRolls(this, mastery))
				{
					if (reroll.Roll(this, mastery))
					{
						// timesMoved still holds the count before this move, so the flag is true
						// only on the first move of the turn; Moved increments it afterwards.
						mastery.Effect.OnMove(this, timesMoved == 0, reroll.Mastery != null);
					}
				}
			}

			Moved();
			return true;
		}

		protected virtual void AnimateMove(Point from, bool pause = true)
		{
			// Moves onto tiles the player cannot see are not animated.
			if (!World.IsVisible(Position))
			{
				return;
			}
			var anim = Animation as MoveAnimation;
			// A running MoveAnimation is reused rather than restarted. Any other unfinished
			// animation is cancelled before a new move animation starts at its first frame.
			if (anim == null || anim.Ended)
			{
				if (Animation != null && !Animation.Ended)
				{
					CancelAnimation();
				}
				anim = new MoveAnimation(this, from, pause);
				anim.Start();
				anim.Animate(TimeSpan.Zero);
				Animation = anim;
				if (pause)
				{
					// With pause set, the animation is made active in ActiveActions with _IsNext,
					// placing it ahead in the combat action order.
					Combat.ActiveActions.MakeActive(new Combat.AnimationAction(this, anim) { _IsNext = true });
				}
			} else
			{
				// Let (possibly queued) animations finish before moving
				if (pause)
				{
					Combat.ActiveActions.MakeActive(new Combat.AnimationAction(this, anim) { _IsNext = true });
				}
			}
		}

		public void Moved()
		{
			// Example with MovesPerTurn 2: the first call logs 1/2 and keeps the turn open, and
			// the second logs 2/2 and ends it.
			this.Log("Moving {0}/{1}", ++timesMoved, MovesPerTurn);
			if (timesMoved < MovesPerTurn)
			{
				// Can still move
			} else
			{
				EndTurn();
			}
		}

		public bool TryMoveTo(Point target)
		{
			return TryMoveTo(target, true, true);
		}

		public bool TryMoveTo(Point target, bool validateMove, bool checkReachable)
		{
			// SetPosition may refuse the move, so success is judged by whether the position
			// changed. Moving to the current tile always counts as success.
			Point oldPos = Position;
			SetPosition(target, validateMove, checkReachable);
			return (Position != oldPos || (target == oldPos));
		}

		public bool PathToDestination(bool ignoreCutsceneTriggers)
		{
			// Returns true when the world pathfinder found a route, or when the straight-ray
			// fallback set a single step. It returns false when there is no destination, the
			// mobile is already there, or only the neighbour fallback was used, and that last case
			// can still leave a one-step path.
			if (Destination == null)
			{
				path = null;
				return false;
			}
			if (Position == Destination.Value)
			{
				path = null;
				return false;
			}

			path = World.GetPath(Position, Destination.Value, ignoreCutsceneTriggers);
			if (!HasPath)
			{
				//Pathfinding failed. Determine new path destination one tile at a time.
				GridRay ray = new GridRay(Position, Destination.Value);
				while (!HasPath && !ray.Done)
				{
					var step = ray.Step();
					if (step != Position)
					{
						if (!CanMoveTo(step, true, ignoreCutsceneTriggers))
						{
							break;
						}
						path = new Stack<IPathNode>();
						path.Push(new GridNode(step.X, step.Y));
						break;
					}
				}
			}

			if (!HasPath)
			{
				//Path still is null. Try to determine what direction to go.
				var closest = float.MaxValue;
				List<Point> closestPoint = null;
				for (var y = -1; y < 2; y++)
					for (var x = -1; x < 2; x++)
						if (x != 0 || y != 0) //Avoid null direction result, we don't want to go nowhere
						{
							var point = Position.Add(new Point(x, y));
							if (CanMoveTo(point, true, ignoreCutsceneTriggers))
							{
								var val = Vector2.Distance(Destination.Value.ToVector2(), point.ToVector2());
								if (val < closest)
								{
									closestPoint = new List<Point>();
									closestPoint.Add(point);
									closest = val;
								} else if (val == closest)
								{
									closestPoint.Add(point);
								}
							}
						}
				if (closestPoint != null && closestPoint.Count > 0)
				{
					// If the mobile is already within Reach of the destination, only tied
					// neighbours that keep it within Reach are accepted. Candidates are drawn at
					// random and removed, so if none qualify the path stays empty.
					bool preferInRange = InRange(Position, destination.Value, Reach);
					int r;
					while (!HasPath && closestPoint.Count > 0)
					{
						r = Random.Next(closestPoint.Count);
						var point = closestPoint[r];
						closestPoint.RemoveAt(r);

						//If the mobile can attack (i.e. is in melee range)
						if ((!preferInRange) || (preferInRange && InRange(point, destination.Value, Reach)))
						{
							path = new Stack<IPathNode>();
							path.Push(new GridNode(point.X, point.Y));
						}
					}
				}
				return false;
			}
			return true;
		}

		public void FollowPath()
		{
			// Takes at most one step per call. The node is popped only after a successful Move. A
			// failed move into a walkable tile keeps the node for a retry, while a tile that is
			// not walkable clears both path and destination.
			if (HasPath)
			{
				GridNode node = (GridNode)path.Peek();
				Direction dir = GetDirection(Position, new Point(node.X, node.Y));
				if (dir != Direction.None)
				{
					if (Move(dir))
					{
						path.Pop();
					}
					else
					{
						var equiv = Position.Translate(dir);
						if (!World[equiv.X, equiv.Y].IsWalkable)
						{
							//The next tile is blocked, so the path has to be recalculated.
							ClearPath();
							return;
						}
					}
				} else
				{
					// A node on the current tile gives no direction; it is logged and discarded so
					// the next call moves on.
					MidBoss.Log.WriteLine(LogType.Debug, "Error in FollowPath in Mobile "+this.ToString()+": node resulted in no direction from " + Position + " to " + new Point(node.X, node.Y) + "");
					path.Pop();

				}
			}
		}

		/// <summary>
		/// Clears the mobile's path.
		/// </summary>
		public void ClearPath()
		{
			path = null;
			destination = null;
		}


		public void Pause(TimeSpan? duration = null, bool possessing = false)
		{
			// Without a duration nothing is queued.
			if (duration != null)
			{
				ActiveActions.AddToQueue(new Combat.PauseAction(this, duration.Value));
			}
		}

		public void Unpause(bool possessing = false)
		{
		}


		public void Pass()
		{
			// Passing goes through EndTurn with passed set, which decides whether the end-of-turn
			// delay applies; the player's passes are also counted in the statistics.
			EndTurn(true);
			if (IsPlayer)
			{

				if (Engine.Player != null && Engine.Player.Stats != null)
					Engine.Player.Stats.IncrementTurnsPassed();
			}
		}

		public void EndTurn(bool passed = false)
		{
			// TakeTurn sees this flag on its next call and completes the turn.
			turnEnded = true;
			inTurn = false;
			this.Log("Ending turn");

			//Only let visible NPCs pause after they pass or act.
			if (!IsPlayer && Engine.TurnDelay.TotalSeconds > 0 && this.IsVisible)
			{
				if (!passed || (passed && Engine.DelayOnPass))
				{
					if (Engine.PauseNonAggro || AggroType == AggressionType.Hostile || Target != null)
					{
						if (!Engine.PauseLogic)
						{
							Pause(Engine.TurnDelay);
						} else
						{
							//Logic is already paused, so queue the delay behind the current actions.
							Combat.ActiveActions.AddToQueue(new Combat.PauseAction(this, Engine.TurnDelay));
						}
					}
				}
			}
		}

		public virtual void ResetTurn()
		{
			Unpause();

			turnEnded = false;
			inTurn = false;
			// Schedules the next turn one TurnTime later: NextTurn 6 with TurnTime 2 becomes 8.
			nextTurn += TurnTime;
			this.Log("Turn ended");
		}

		public virtual void Control()
		{
			isPlayer = true;
		}

		public virtual void Release()
		{
			isPlayer = false;
		}

		public bool Depossess(out IMobile newMobile, bool involuntary, List<Form> newForms, bool isRespawn)
		{
			IMobile ret = null;
			if (OnDepossess != null)
			{
				// The handler supplies the new mobile through its ref parameter. With no
				// subscriber, the details are logged as an error and an exception is thrown.
				OnDepossess(this, ref ret, involuntary, newForms, isRespawn);
			} else
			{
				string msgException = "Depossess() was called on an entity without an appropriate OnDepossess event handler." + Environment.NewLine;
				msgException += "\tType: " + this.GetType().FullName + Environment.NewLine;
				msgException += "\tName: " + this.Name + Environment.NewLine;
				msgException += "\tID: " + this.ID + Environment.NewLine;
				msgException += "\tFloor: " + (World != null ? World.Floor.ToStringInvariant() : "N/A");
				MidBoss.Log.WriteLine(LogType.Error, msgException);

				throw new NullReferenceException("Cannot depossess " + this.ToStringInvariant() + ", OnDepossess event was null.");
			}
			newMobile = ret;
			return true;
		}

		public bool CanCast(Ability ability)
		{
			// A cost of 1 or less passes without checking the pool. UseAbility runs its own check
			// against costs that the ability owner may have adjusted.
			if (ability.StaCost <= 1 || (int)Stamina >= ability.StaCost)
			{
				if (ability.ManaCost <= 1 || (int)Mana >= ability.ManaCost)
				{
					return true;
				}
			}
			return false;
		}

		public bool Attack(BaseAttack attack)
		{
			// acted and EndTurn apply only inside this mobile's turn. An attack made outside it is
			// queued and marks attackedTarget, but leaves the turn state alone.
			if (inTurn)
			{
				acted = true;
			}
			// The mobile faces along the attack before it is queued.
			this.Direction = GetDirection(attack.Source.Position, attack.Target.Position);
			Combat.ActiveActions.AddToQueue(attack);
			attackedTarget = true;
			if (inTurn)
			{
				EndTurn();
			}
			return true;
		}

		public virtual int GainMana(int amount)
		{
			if (amount < 0)
			{
				amount = 0;
			}
			// Returns the mana actually gained. With 45 of 50 mana, gaining 10 adds 5, shows 5 in
			// the particles and counts 5 in the statistics. Negative amounts are treated as 0.
			if (Mana + amount > Mana.Max)
			{
				amount = Mana.Max - (int)Mana;
				Mana.Current = Mana.Max;
			} else
			{
				Mana.Current += amount;
			}
			if (Engine.ShowDamageParticles)
			{
				Engine.DamageParticles.Add(amount, DamageColor.ManaGain, this.DisplayPosition, Sprite.Portrait.Height);
			}
			if (IsPlayer)
			{
				if (Engine.Player != null && Engine.Player.Stats != null)
					Engine.Player.Stats.IncrementManaGained(amount);
			}
			return amount;
		}

		public virtual int Heal(int amount, IMobile source, bool isProc, IEnumerable<IEntity> allSources = null)
		{
			// Dead mobiles cannot be healed and report 0.
			if (IsDead)
			{
				return 0;
			}
			if (amount < 0)
			{
				amount = 0;
			}

			foreach (StatusEffect b in Buffs)
			{
				// Buffs can change the amount through ref before the cap is applied, so the cap
				// uses the modified amount.
				b.OnHeal(source, isProc, ref amount, allSources);
			}

			if (this.Health + amount > this.Health.Max)
			{
				// Example: 90 of 100 health healed for 25 fills to 100 and returns 10.
				amount = this.Health.Max - (int)this.Health;
				this.Health.Current = this.Health.Max;
			} else
			{
				this.Health.Current += amount;
			}
			if (Engine.ShowDamageParticles)
			{
				Engine.DamageParticles.Add(amount, DamageColor.Healing, this.DisplayPosition, this.Sprite.Portrait.Height);
			}
			if (IsPlayer)
			{
				// Any heal on the player, even of 0, turns off the low-health tutorial reminder.
				Tutorial.GetMessage<MidBoss.GUI.TutorialMessages.LowHealthMessage>().SetReminder(false);
			}
			if (IsPlayer)
			{
				if (Engine.Player != null && Engine.Player.Stats != null)
					Engine.Player.Stats.IncrementAmountHealed(amount);
			}
			return amount;
		}

		public void TryAggroOn(IMobile source)
		{
			// With no target, the source is always taken. Otherwise the mobile switches with a 30%
			// chance when hit by the player and 20% when hit by anything else. The Target setter
			// can still refuse the switch for minions.
			if (source != null && source != (this as IMobile))
			{
				if ((Target == null))
				{
					Target = source;
				} else
				{
					var rnd = (source.IsPlayer ? 0.3 : 0.2);
					if (Random.NextDouble() < rnd)
					{
						Target = source;
					}
				}
			}
		}

		public virtual void TakeDamage(int dam, bool critical, bool isProc, DamageType dmgType, Microsoft.Xna.Framework.Vector2 dmgDirection, IMobile source, IEnumerable<IEntity> allSources = null, bool canCancelDeath = true)
		{
			if (dam > 0)
			{
				// The aggro roll runs before the dead check, so hits on a dead mobile can still
				// change its target.
				TryAggroOn(source); //Being hurt may make this mobile turn on its attacker.
			}
			if (IsDead)
			{
				return;
			}
			// An invulnerable mobile takes 0, and that 0 is still shown in the damage particles
			// and counted in the statistics.
			if (!Invulnerable)
			{
				if (dam < 0)
				{
					dam = 0;
				} else
				{
					if (dam > 0 && source != null && source.IsPlayer && !IsPlayer)
					{
						//Blood weapons grant the player regeneration when they deal damage.
						if (Engine.Player.HasUniqueBonus(UniqueBonusType.BloodAxe) || Engine.Player.HasUniqueBonus(UniqueBonusType.BloodHatchet))
						{
							source.Buffs.Add(new Regeneration());
						}
					}
				}
				// Health drops before OnDamage and the buff hooks run, so they see the damaged
				// value.
				this.Health.Current -= dam;
				if (OnDamage != null)
				{
					OnDamage(this, dam, critical, dmgType, source, allSources);
				}
				foreach (StatusEffect buff in Buffs)
				{
					buff.OnTookDamage(source, dmgType, critical, isProc, dam, allSources);
				}
			} else
			{
				dam = 0;
			}

			if (Engine.ShowDamageParticles)
			{
				Engine.DamageParticles.Add(dam, DamageColor.Health, this.DisplayPosition, this.Sprite.Portrait.Height);
			}

			if (Engine.Player != null && Engine.Player.Stats != null)
			{
				if (IsPlayer)
				{
					Engine.Player.Stats.IncrementDamageTaken(dam);
					switch (dmgType)
					{
						case DamageType.Physical:
							Engine.Player.Stats.IncrementPhysDamageTaken(dam);
							break;
						case DamageType.Magical:
							Engine.Player.Stats.IncrementMagDamageTaken(dam);
							break;
						case DamageType.Poison:
							Engine.Player.Stats.IncrementConditionDamageTaken(dam);
							Engine.Player.Stats.IncrementPoisonDamageTaken(dam);
							break;
						case DamageType.Fire:
							Engine.Player.Stats.IncrementConditionDamageTaken(dam);
							Engine.Player.Stats.IncrementFireDamageTaken(dam);
							break;
					}
				}
				// Damage counts as done by the player when IsPlayerSource credits the player
				// through the source or any of allSources.
				if (Entity.IsPlayerSource(source, allSources, true))
				{
					Engine.Player.Stats.IncrementDamageDone(dam);
					switch (dmgType)
					{
						case DamageType.Physical:
							Engine.Player.Stats.IncrementPhysDamageDone(dam);
							break;
						case DamageType.Magical:
							Engine.Player.Stats.IncrementMagDamageDone(dam);
							break;
						case DamageType.Poison:
							Engine.Player.Stats.IncrementConditionDamageDone(dam);
							Engine.Player.Stats.IncrementPoisonDamageDone(dam);
							break;
						case DamageType.Fire:
							Engine.Player.Stats.IncrementConditionDamageDone(dam);
							Engine.Player.Stats.IncrementFireDamageDone(dam);
							break;
					}
				}
			}

			if (IsDead)
			{
				// Death handling runs only when an OnDeath subscriber exists.
				if (OnDeath != null)
				{
					// Health is pinned at 0 before buffs decide. The first buff that sets survives
					// stops the loop, so later buffs get no dying hook.
					this.Health.Current = 0;
					bool survives = false;
					foreach (StatusEffect buff in Buffs)
					{
						buff.OnDyingEffects(ref survives, source, allSources);
						if (survives)
							break;
					}
					bool godCheated = false;
					// With Immortality on, a player-controlled mobile is left at 1 health and
					// skips the death branch below.
					if (isPlayer && Engine.Immortality)
					{
						this.Health.Current = 1;
						godCheated = true;
					}

					// canCancelDeath is applied after the buff hooks have run, so those hooks
					// still fire even though the death cannot be avoided.
					if (!canCancelDeath)
						survives = false;

					if (survives && isPlayer)
					{
						if (Engine.Player != null && Engine.Player.Stats != null)
							Engine.Player.Stats.IncrementCheatedDeath();
					}


					if (!survives && !godCheated)
					{
						GameLog.Write(IsPlayer ? Engine.Colors.DetrimentalLog : Engine.Colors.BeneficialLog, FormatName(this) + " perished.");
						foreach (StatusEffect buff in Buffs)
						{
							// Buffs may set cancelDeathAnim through ref. It is a field, so it also
							// stops Despawn from playing its animation later.
							buff.OnDeathEffects(source, ref cancelDeathAnim, allSources);
						}
						deathSource = source;
						// Sources are copied into a list for Died, and reset to null when absent
						// so a previous death's list is not reused.
						if (allSources != null)
							allDeathSources = allSources.ToList();
						else
							allDeathSources = null; // Prevents staleness

						// Minions, player-controlled mobiles and summons drop no loot.
						if (!isMinion && !isPlayer && !IsSummon)
						{
							DropLoot();
						}

						Engine.ParticleSystem.RemoveByTag(this);

						// Pending combat actions for this mobile are removed before the death
						// animation starts.
						Combat.ActiveActions.RemoveFrom(this, true);
						// The animation plays only when enabled, not cancelled and on screen. In
						// every other case Died is called at once.
						if (Engine.OtherAnimations && !cancelDeathAnim && IsVisible)
						{
							StartDeathAnimation(dmgDirection);
						} else
						{
							Died();
						}
					}
				}
			}
			// Shake and the idle delay run for every call that reaches this point, including
			// invulnerable and surviving hits.
			Shake(dam, critical);
			IncrementIdleCheck();
		}

		public virtual void StartDeathAnimation(Vector2 dmgDirection)
		{
			// An unfinished animation is cancelled so the death animation starts from its first
			// frame.
			if (Animation != null && !Animation.Ended)
			{
				Animation.Cancel();
			}
			Animation = new DeathAnimation(this, dmgDirection);
			Animation.Start();
		}

		public void Died()
		{
			// Handlers receive the killer and every recorded source, as stored by TakeDamage. With
			// no subscriber, the details are logged as an error and an exception is thrown.
			if (OnDeath != null)
			{
				OnDeath(this, deathSource, allDeathSources);
			} else
			{
				string msgException = "OnDeath() was called on an entity without an appropriate OnDeath event handler." + Environment.NewLine;
				msgException += "\tType: " + this.GetType().FullName + Environment.NewLine;
				msgException += "\tName: " + this.Name + Environment.NewLine;
				msgException += "\tID: " + this.ID + Environment.NewLine;
				msgException += "\tFloor: " + (World != null ? World.Floor.ToStringInvariant() : "N/A");
				MidBoss.Log.WriteLine(LogType.Error, msgException);

				throw new NullReferenceException("Cannot call OnDeath on " + this.ToStringInvariant() + ", OnDeath event was null.");
			}
		}

		[Unsaved]
		private bool despawnAnimated = false;

		public override void Despawn()
		{
			// The first call plays the despawn animation and effects and removes this mobile's
			// auras. Any later call, or any call when animations are off or cancelled, removes the
			// entity through the base class.
			if (Engine.OtherAnimations && !cancelDeathAnim && !despawnAnimated)
			{
				despawnAnimated = true;
				Animation = new DespawnAnimation(this);
				Animation.Start();
				DespawnAnimation.CreateEmitter(this);
				StatusEffect.RemoveAuras(this, null);
			} else
			{
				base.Despawn();
			}
		}

		protected virtual int GetHazard()
		{
			// The reflection lookup is cached on the first call. Types without HazardAttribute
			// rate 1, which also makes their level 1 through BaseLevel.
			if (!cachedHazard)
			{
				hazardAttribute = GetType().GetCustomAttribute(typeof(HazardAttribute)) as HazardAttribute;
				cachedHazard = true;
			}
			if (hazardAttribute != null)
			{
				return hazardAttribute.Value;
			} else
			{
				return 1;
			}
		}

		public Ability AddAbility(Ability ability)
		{
			// Duplicates are detected by List.Contains, so an equal ability is not added twice,
			// and the instance already in the list is returned instead of the argument.
			if (!abilities.Contains(ability))
			{
				abilities.Add(ability);
				return ability;
			} else
			{
				return abilities[abilities.IndexOf(ability)];
			}
		}

		public void RemoveAbility(Ability ability)
		{
			// The ability is unequipped before removal so its passive effects are taken off this
			// mobile.
			ability.Unequip(this);
			abilities.Remove(ability);
		}

		public void ClearAbilities()
		{
			foreach (Ability ability in abilities)
			{
				ability.Unequip(this);
			}
			abilities.Clear();
		}

		public virtual void ApplyPassives()
		{
			// Equips every ability's passives. Non-player mobiles also get an NGPlusBoost buff
			// when that boost is active, and calling this twice adds the buff again.
			foreach (Ability ability in abilities)
			{
				ability.Equip(this);
			}
			if (Engine.NGPlusBoost > 0 && !IsPlayer)
			{
				Buffs.Add(new NGPlusBoost());
			}
		}

		public bool UseAbility(Ability ability, Microsoft.Xna.Framework.Point target, IEnumerable<Microsoft.Xna.Framework.Point> area, IAbilityOwner abilityOwner)
		{
			// Only ground-targeted abilities can be aimed at a point; the player gets a log
			// message on refusal.
			if (!ability.GroundTarget)
			{
				if (isPlayer)
					GameLog.Write("Cannot ground target " + ability.Name + ".");
				return false;
			}

			return UseAbility(ability, null, target, area, abilityOwner);
		}

		public bool UseAbility(Ability ability, IAttackable target, IAbilityOwner abilityOwner)
		{
			// Meaningless to use on yourself
			if (!ability.TargetSelf && target == this && !ability.Toggle)
			{
				if (isPlayer)
					GameLog.Write("Cannot use " + ability.Name + " on yourself.");
				return false;
			}

			return UseAbility(ability, target, new Microsoft.Xna.Framework.Point(target.X, target.Y), null, abilityOwner);
		}

		protected virtual bool UseAbility(Ability ability, IAttackable target, Microsoft.Xna.Framework.Point targetPos, IEnumerable<Microsoft.Xna.Framework.Point> area, IAbilityOwner abilityOwner)
		{
			// Base costs come from the ability owner when one is given, otherwise from the ability
			// itself.
			int requiredStamina = abilityOwner != null ? abilityOwner.GetStaminaCost(ability) : ability.StaCost;
			int requiredMana = abilityOwner != null ? abilityOwner.GetManaCost(ability) : ability.ManaCost;

			// Don't have enough stam/mana
			if (stamina < requiredStamina || Mana < requiredMana)
			{
				if (isPlayer)
				{
					if (stamina < requiredStamina && Mana < requiredMana)
					{
						GameLog.Write("Not enough stamina and mana.");
					} else if (stamina < requiredStamina)
					{
						GameLog.Write("Not enough stamina.");
					} else if (Mana < requiredMana)
					{
						GameLog.Write("Not enough mana.");
					}
				}
				return false;
			}

			// Masteries may change the costs through ref after the affordability check, and the
			// changed costs are the ones deducted below.
			foreach (var mastery in Masteries)
			{
				foreach (var reroll in ItemMastery.GetRolls(this, mastery))
				{
					if (reroll.Roll(this, mastery))
					{
						mastery.Effect.OnUseAbility(this, ability, ref requiredMana, ref requiredStamina, reroll.Mastery != null);
					}
				}
			}

			// Face the target
			if (ability.GroundTarget)
			{
				this.Direction = GetDirection(Position, targetPos);
			} else if (this != target)
			{
				this.Direction = GetDirection(Position, target.Position);
			}

			// Toggle abilities only flip their state here; no cost is deducted and the turn is not
			// ended in this method.
			if (ability.Toggle)
			{
				ability.ToggleState(true);
			} else if ((ability.GroundTarget && ability.Target(targetPos, this, area)) ||
				(!ability.GroundTarget && ability.Target(target, this)))
			{
				// Extra costs depend on the chosen point or target, so they are added only after
				// Target has accepted it.
				if (ability.GroundTarget)
				{
					requiredMana += abilityOwner != null ? abilityOwner.GetExtraManaCost(ability, targetPos) : ability.GetExtraManaCost(targetPos);
					requiredStamina += abilityOwner != null ? abilityOwner.GetExtraStaminaCost(ability, targetPos) : ability.GetExtraStaminaCost(targetPos);
				} else
				{
					requiredMana += abilityOwner != null ? abilityOwner.GetExtraManaCost(ability, target) : ability.GetExtraManaCost(target);
					requiredStamina += abilityOwner != null ? abilityOwner.GetExtraStaminaCost(ability, target) : ability.GetExtraStaminaCost(target);
				}

				// The pools are reduced by the full adjusted cost with no floor at zero, because
				// extra costs were added after the affordability check.
				stamina.Current -= requiredStamina;
				Mana.Current -= requiredMana;

				if (IsPlayer)
				{
					if (Engine.Player != null && Engine.Player.Stats != null)
					{
						Engine.Player.Stats.IncrementStaminaSpent(requiredStamina);
						Engine.Player.Stats.IncrementManaSpent(requiredMana);
						if (requiredStamina > 0)
						{
							Engine.Player.Stats.IncrementAbilityStaUsed(ability.InternalName, requiredStamina);
						}
						if (requiredMana > 0)
						{
							Engine.Player.Stats.IncrementAbilityManaUsed(ability.InternalName, requiredMana);
						}
					}
				}

				foreach (StatusEffect buff in buffs)
				{
					buff.OnUseAbility(ability);
				}

				// Only abilities marked EndTurn set acted and close the turn; others leave the
				// mobile free to act again.
				if (ability.EndTurn)
				{
					acted = true;
					EndTurn();
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets an enumerable collection of items to be dropped when this instance is killed.
		/// </summary>
		public virtual IEnumerable<IItem> GenerateLoot(bool firstKill)
		{
			// A null loot table yields nothing, even on a first kill.
			if (lootTable != null)
			{
				if (firstKill)
				{
					LootTable hazardTable;

					// First-kill bonus tables by hazard: hazard 1 or lower uses common, uncommon
					// and rare tables, hazard 2 uses uncommon, rare and epic, and higher hazards
					// use FirstMobKillTable. The bonus roll passes 1.0 where the regular rolls
					// pass DropChance.
					if (Hazard <= 2)
					{
						hazardTable = new LootTable();
						if (Hazard < 2)
						{
							hazardTable.AddTable(new CommonEquipmentTable());
						}
						hazardTable.AddTable(new UncommonEquipmentTable());
						hazardTable.AddTable(new RareEquipmentTable());
						if (Hazard > 1)
						{
							hazardTable.AddTable(new EpicEquipmentTable());
						}
					} else
					{
						hazardTable = new FirstMobKillTable();
					}
					// One generator is shared by the bonus roll and the regular roll, so the bonus
					// roll shifts the sequence the regular roll sees.
					var drandom = Entity.GetRandom(this, false);
					foreach (IItem item in Loot.Generate(drandom, hazardTable, 1.0, Hazard, 1, 0.75, true, true))
					{
						yield return item;
					}
					foreach (IItem item in Loot.Generate(drandom, lootTable, DropChance, Hazard, 4, 0.75, true, true))
					{
						yield return item;
					}
				} else
				{
					foreach (IItem item in Loot.Generate(Entity.GetRandom(this, false), lootTable, DropChance, Hazard, 5, 0.75, true, true))
					{
						yield return item;
					}
				}
			}
			yield break;
		}
		
		public IEnumerable<IItem> GenerateLoot()
		{
			// Rolls loot as a repeat kill, with no first-kill bonus.
			return GenerateLoot(false);
		}

		/// <summary>
		/// Drops loot from this mobile.
		/// </summary>
		protected void DropLoot()
		{
			// Summons never drop loot, even when DropLoot is called from outside TakeDamage.
			if (World == null || IsSummon)
			{
				return;
			}
			IItem item;
			if (IsGodChampion)
			{
				LootTable mainTable;
				LootTable lesserTable;
				object tableNameObj;
				string name;
				// Any missing or unrecognised table name falls back to the minor champion tables.
				if (!Meta.TryGetValue("godChampionLootTable", out tableNameObj))
				{
					name = "MinorChampionTable";
				} else
				{
					name = tableNameObj as string;
					if (name != "MinorChampionTable" && name != "MajorChampionTable")
					{
						name = "MinorChampionTable";
					}
				}
				if (name == "MinorChampionTable")
				{
					mainTable = new MinorChampionFixedTable();
					lesserTable = new MinorChampionRandomTable();
				} else
				{
					mainTable = new MajorChampionFixedTable();
					lesserTable = new MajorChampionRandomTable();
				}

				// Champion rolls use hazard + 3: the fixed table with 1.0 and the random table
				// with 0.35.
				foreach (IItem i in Loot.Generate(Entity.GetRandom(this, false), mainTable, 1.0, Hazard + 3, 1, 0.75, true, true))
				{
					Loot.Drop(i, World, X, Y);
				}
				foreach (IItem i in Loot.Generate(Entity.GetRandom(this, false), lesserTable, 0.35, Hazard + 3, 2, 0.75, true, true))
				{
					Loot.Drop(i, World, X, Y);
				}
				Environments.Gods.God god;
				// The god's name is read from Meta as dynamic. A failed lookup leaves god null,
				// and then no icon drops.
				try
				{
					god = Environments.Gods.God.FromName((dynamic)this.Meta["godChampion"]);
				} catch
				{
					god = null;
				}
				if (god != null)
				{
					Loot.Drop(god.CreateIcon(name == "MinorChampionTable"), World, X, Y);
				}
				//God champions have a raised chance to drop a lore page.
				item = TornPage.SpawnLore(this, TornPage.DefaultLoreDropChance * 4, 0, 13);
				if (item != null)
				{
					Loot.Drop(item, World, X, Y);
				}
			} else
			{
				// A first kill is decided by this mobile's form name, so the first kill of any
				// form earns the bonus loot.
				var firstKill = !Engine.KilledMobs.Contains(this.FormName);
				foreach (IItem i in GenerateLoot(firstKill))
				{
					Loot.Drop(i, World, X, Y);
				}
				if (CanDropLore)
				{
					// Ordinary mobiles roll lore at an eighth of the default chance; champions
					// roll at four times it.
					item = TornPage.SpawnLore(this, TornPage.DefaultLoreDropChance / 8, 0);
					if (item != null)
					{
						Loot.Drop(item, World, X, Y);
					}
				}
				// Example: hazard 6 passes 1 and 12, and hazard 3 passes 0 and 6, because 3 / 2 is
				// 1 in integer division and the Max stops 1 − 2 going negative.
				Loot.RollCurrency(this, Math.Max(0, (Hazard / 2) - 2), Hazard * 2, 0.15, 0.2);
				foreach (var sEvent in SpecialEvent.Events)
				{
					foreach (IItem i in sEvent.GenerateMobLoot())
					{
						Loot.Drop(i, World, X, Y);
					}
				}
				// Only this branch records the kill, so defeating a god champion does not add its
				// form to KilledMobs.
				Killed();
			}
		}

		public virtual int GetRangeBonus(Ability ability)
		{
			// Blink for a player with the TemporalRing bonus and at least 20 current mana returns
			// a flat 4, skipping every buff adjustment.
			if (ability.InternalName == "Blink" && IsPlayer && Engine.Player.HasUniqueBonus(UniqueBonusType.TemporalRing) && Engine.Player.Mobile != null && Engine.Player.Mobile.Mana != null && Engine.Player.Mobile.Mana.Current >= 20f)
			{
				return 4;
			}
			double m = 0;
			int b = 0;
			// Each buff contributes a multiplier and a flat bonus, and both are summed across all
			// buffs before the formula below.
			foreach (StatusEffect buff in this.buffs)
			{
				double m1;
				int b1;
				buff.GetRangeBonus(ability, out m1, out b1);
				m += m1;
				b += b1;
			}

			return Calc.Floor((ability.BaseRange + b) * m) + b;
		}

		public virtual void ToggleEnded(string name)
		{
			// Toggles for player-controlled mobiles are tracked on the player. For other mobiles,
			// ToggleState(true) is applied only to matching abilities that are on, which turns
			// them off.
			if (IsPlayer && Engine.Player != null)
			{
				Engine.Player.ToggleEnded(name);
			} else
			{
				foreach (Ability ability in abilities)
				{
					if (ability.InternalName == name && ability.ToggledOn)
					{
						ability.ToggleState(true);
					}
				}
			}
		}

		public virtual void ToggleOn(string name)
		{
			// Same matching as ToggleEnded, but only for abilities that are off, so abilities
			// already on are left alone. Player-controlled mobiles are skipped.
			if (!IsPlayer)
			{
				foreach (Ability ability in abilities)
				{
					if (ability.InternalName == name && !ability.ToggledOn)
					{
						ability.ToggleState(true);
					}
				}
			}
		}

		/// <summary>
		/// Calculates the additional critical chance from status effects
		/// </summary>
		/// <param name="target">The Mobile the critical could affect</param>
		/// <param name="baseCrit">The base critical chance that would be rolled</param>
		/// <returns>A double containing now much, if any, status effects are increasing critical chance by.</returns>
		public virtual double GetCritBonus(IAttackable target, double baseCrit)
		{
			double ret = 0;
			// Sums each buff's bonus; with no buffs the bonus is 0.
			foreach (StatusEffect s in buffs)
			{
				ret += s.GetCritBonus(target, baseCrit);
			}
			return ret;
		}

		protected virtual void Killed()
		{
			// Records the form name once, so every later kill of any form of this creature counts
			// as a repeat kill.
			if (!Engine.KilledMobs.Contains(this.FormName))
			{
				Engine.KilledMobs.Add(this.FormName);
			}
		}

		/// <summary>
		/// Gets the Modifiable Attribute associated with the given name (case insensative).
		/// </summary>
		public ModifiableAttribute GetAttributeByName(string name)
		{
			string alias;
			// Aliases are resolved first, then the Name of each entry in Attributes is compared in
			// order. The last resort reads a public instance property with that name, which gives
			// null when the property is missing or is not a ModifiableAttribute.
			if (BaseAttribute.AttributeAliasesReversed.TryGetValue(name, out alias))
			{
				name = alias;
			}
			foreach (var modAttrib in Attributes)
			{
				if (modAttrib.Name == name)
				{
					return modAttrib;
				}
			}
			//otherwise, try to get the modifiable attribute by property name
			var prop = GetType().GetProperty(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
			if (prop != null)
			{
				return prop.GetValue(this, null) as ModifiableAttribute;
			} else
			{
				return null;
			}
		}

		/// <summary>
		/// Determines whether a mobile treats another mobile as friendly.
		/// </summary>
		public static bool IsFriendly(IMobile mobile, IMobile friendlyTo, bool neutralIsFriendly = false)
		{
			// The player's side, meaning the player and minions, is friendly to itself and, when
			// neutralIsFriendly is set, to neutral mobiles.
			if (mobile.IsMinion || mobile.IsPlayer)
			{
				if (friendlyTo.IsPlayer || friendlyTo.IsMinion)
					return true;
				if (neutralIsFriendly && friendlyTo.AggroType == AggressionType.Neutral)
					return true;
				return false;
			}
			// For all other mobiles, targeting in either direction means unfriendly and overrides
			// the rules below. Two hostile mobiles are friendly unless one targets the other.
			if (mobile.Target == friendlyTo || friendlyTo.Target == mobile)
			{
				return false;
			}
			if (mobile.AggroType == AggressionType.Friendly)
			{
				if (friendlyTo.IsPlayer || friendlyTo.IsMinion)
					return true;
				if (friendlyTo.AggroType == AggressionType.Friendly)
					return true;
				if (neutralIsFriendly && friendlyTo.AggroType == AggressionType.Neutral)
					return true;
				return false;
			}
			if (mobile.AggroType == AggressionType.Hostile)
			{
				if (friendlyTo.IsPlayer || friendlyTo.IsMinion)
					return false;
				if (friendlyTo.AggroType == AggressionType.Hostile)
					return true;
				if (neutralIsFriendly && friendlyTo.AggroType == AggressionType.Neutral)
					return true;
				return false;
			}
			// Two neutral mobiles are always friendly. A neutral mobile is unfriendly to everyone
			// else, even when neutralIsFriendly is set.
			if (mobile.AggroType == AggressionType.Neutral && friendlyTo.AggroType == AggressionType.Neutral)
			{
				return true;
			}
			return false;
		}

		#region Serialization

		protected override void SaveToXml(XElement xml)
		{
			// attackedTarget is written only while the target is alive. turnTimeScalar is written
			// only when it differs from 100 and canMeander only when it is false, and LoadFromXml
			// restores the defaults when those elements are missing.
			if (attackedTarget && Target != null && !Target.IsDead)
				xml.Add(attackedTarget.ToXml("attackedTarget"));
			if (turnTimeScalar != 100)
				xml.Add(turnTimeScalar.ToXml("turnTimeScalar"));

			// Every attribute is written, including ones derived from others, so loading restores
			// the saved values rather than recomputing them.
			xml.Add(level.ToXml());
			xml.Add(violence.ToXml());
			xml.Add(cruelty.ToXml());
			xml.Add(relentlessness.ToXml());
			xml.Add(adamancy.ToXml());
			xml.Add(strength.ToXml());
			xml.Add(power.ToXml());
			xml.Add(focus.ToXml());
			xml.Add(force.ToXml());
			xml.Add(toughness.ToXml());
			xml.Add(resistance.ToXml());
			xml.Add(constitution.ToXml());
			xml.Add(endurance.ToXml());
			xml.Add(spirit.ToXml());
			xml.Add(health.ToXml());
			xml.Add(stamina.ToXml());
			xml.Add(mana.ToXml());
			xml.Add(speed.ToXml());
			xml.Add(critical.ToXml());
			xml.Add(accuracy.ToXml());
			xml.Add(evasion.ToXml());
			xml.Add(stealth.ToXml());
			xml.Add(maxMeleeDamage.ToXml());
			xml.Add(minMeleeDamage.ToXml());
			xml.Add(maxMagicDamage.ToXml());
			xml.Add(minMagicDamage.ToXml());

			xml.Add(buffs.ToXml());
			if (juggleRandom != null)
				Entity.SaveXorshift(xml, this, juggleRandom, "juggleRandom");
			if (summonTime != null)
				xml.Add(summonTime.Value.ToXml("summonTime"));

			if (canMeander == false)
			{
				xml.Add(canMeander.ToXml("canMeander"));
			}
			base.SaveToXml(xml);
		}

		protected override void LoadFromXml(XElement xml)
		{
			// The scalar is restored directly into the field, bypassing the setter's clamp and the
			// NextTurn rebase.
			var e = xml.ElementByName("attackedTarget");
			if (e != null)
				attackedTarget = e.ToBool();
			e = xml.ElementByName("turnTimeScalar");
			if (e != null)
				turnTimeScalar = e.ToInt();

			// The attribute objects already exist from the constructor and are filled in place.
			// The element names read here must match what each attribute's ToXml writes.
			level.FromXml(xml.Element("CharacterLevel"));

			violence.FromXml(xml.Element("Violence"));
			cruelty.FromXml(xml.Element("Cruelty"));
			relentlessness.FromXml(xml.Element("Relentlessness"));
			adamancy.FromXml(xml.Element("Adamancy"));

			strength.FromXml(xml.Element("Strength"));
			power.FromXml(xml.Element("Power"));
			focus.FromXml(xml.Element("Focus"));
			force.FromXml(xml.Element("Force"));
			toughness.FromXml(xml.Element("Toughness"));
			resistance.FromXml(xml.Element("Resistance"));
			constitution.FromXml(xml.Element("Constitution"));
			endurance.FromXml(xml.Element("Endurance"));
			spirit.FromXml(xml.Element("Spirit"));

			health.FromXml(xml.Element("Health"));
			stamina.FromXml(xml.Element("Stamina"));
			mana.FromXml(xml.Element("Mana"));
			speed.FromXml(xml.Element("Speed"));

			critical.FromXml(xml.Element("Critical"));
			accuracy.FromXml(xml.Element("Accuracy"));
			evasion.FromXml(xml.Element("Evasion"));
			stealth.FromXml(xml.Element("Stealth"));

			maxMeleeDamage.FromXml(xml.Element("MaxMeleeDamage"));
			minMeleeDamage.FromXml(xml.Element("MinMeleeDamage"));

			maxMagicDamage.FromXml(xml.Element("MaxMagicDamage"));
			minMagicDamage.FromXml(xml.Element("MinMagicDamage"));

			this.buffs.FromXml(xml.Element("Buffs"));
			XElement randElement = xml.ElementByName("juggleRandom");
			if (randElement != null)
				juggleRandom = (new Xorshift()).FromXml(randElement);
			XElement summonElement = xml.ElementByName("summonTime");
			if (summonElement != null)
				summonTime = summonElement.ToInt();
			// A missing element reads as true, matching SaveToXml, which writes canMeander only
			// when it is false.
			canMeander = xml.ElementByName("canMeander").ToBool(true);
			base.LoadFromXml(xml);
		}

		public override void ReloadGraphics()
		{
			base.ReloadGraphics();
			// Buffs hold their own graphics, so each one reloads them along with the entity.
			foreach (StatusEffect effect in buffs)
			{
				effect.ReloadGraphics();
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			// Clearing OnDeath drops every death subscriber, so a disposed mobile no longer keeps
			// their handlers referenced.
			OnDeath = null;
		}

		#endregion
	}
}
