/*
 * Defines a special lich-stage foe that reuses LichLord behaviour but supplies its own stat
 * numbers, loot and AI. The constructor runs the base setup first and then adds one ability and
 * three masteries. GenerateInventory fills the inventory with four tomes and ten potions, all
 * drawn from one shared random source. CreateAI installs a DefaultAI root node. Every stat
 * property returns a fixed constant, so tuning means editing these literals.
 */
using MidBoss.Entities.Abilities;
using MidBoss.Entities.AI;
using MidBoss.Entities.Masteries;
using static MidBoss.Environments.LichLevel;
using MidBoss.Items;
using MidBoss.Items.Potions;

namespace MidBoss.Entities
{
	[Spawnable("The fool")]
	[Hazard(22, Special = true)]
	[DeathSource(CustomFormat = "didn't realize the fool wasn't a laughing matter!")]
	public class TheFool : LichLord
	{
		#region Properties
		#region Virtual
		#region Instance

		public override string GraphicsResource
		{
			get { return "the_fool"; }
		}

		public override int BaseViolence
		{
			get { return 95; }
		}

		public override int BaseCruelty
		{
			get { return 105; }
		}

		public override int BaseRelentlessness
		{
			get { return 75; }
		}

		public override int BaseAdamancy
		{
			get { return 85; }
		}

		public override double StrengthMultiplier
		{
			get { return 0.9; }
		}

		public override double PowerMultiplier
		{
			get { return 0.9; }
		}

		/// <summary>
		/// Focus is cut hardest of all the multipliers here, to half, while Force at 1.05 is the
		/// only one above 1.
		/// </summary>
		public override double FocusMultiplier
		{
			get { return 0.5; }
		}

		public override double ForceMultiplier
		{
			get { return 1.05; }
		}

		public override double ToughnessMultiplier
		{
			get { return 0.8; }
		}

		public override double ResistanceMultiplier
		{
			get { return 0.8; }
		}

		public override double ConstitutionMultiplier
		{
			get { return 0.8; }
		}

		public override double EnduranceMultiplier
		{
			get { return 0.9; }
		}

		public override double SpiritMultiplier
		{
			get { return 0.9; }
		}

		public override double CastChance
		{
			get { return 0.5; }
		}

		public override double DefensiveCastChance
		{
			get { return 0.3; }
		}

		public override Stage Stage
		{
			get { return Stage.Fool; }
		}

		#endregion
		#endregion
		#endregion

		#region Constructors

		/// <summary>
		/// The base constructor runs before these additions, so Juggle and the three masteries are
		/// added on top of whatever LichLord sets up.
		/// </summary>
		public TheFool(long? id = null)
			: base(id)
		{
			AddAbility(new Juggle(this));
			masteries.Add(new LeatherArmorMastery());
			masteries.Add(new LightBootsMastery());
			masteries.Add(new WandMastery());
		}

		#endregion

		public override void GenerateInventory()
		{
			// One random instance feeds every tome and potion call below, so they all draw from
			// the same source in the order written.
			var rand = this.GetRandom(false);

			Inventory.Add(ItemFactory.CreateTome(rand, typeof(Scurry), 15));
			Inventory.Add(ItemFactory.CreateTome(rand, typeof(Envenom), 10));
			Inventory.Add(ItemFactory.CreateTome(rand, typeof(Fear), 10));
			Inventory.Add(ItemFactory.CreateTome(rand, typeof(Vomit), 10));

			// Ten potions follow in all: four health, then three mana, then three stamina, each
			// generated at the world's base hazard.
			for (int i = 0; i < 4; i++)
			{
				Inventory.Add(Loot.GenerateItem(rand, typeof(HealthPotion), World.BaseHazard, true, true));
			}

			for (int i = 0; i < 3; i++)
			{
				Inventory.Add(Loot.GenerateItem(rand, typeof(ManaPotion), World.BaseHazard, true, true));
			}

			for (int i = 0; i < 3; i++)
			{
				Inventory.Add(Loot.GenerateItem(rand, typeof(StaminaPotion), World.BaseHazard, true, true));
			}
		}

		protected override void CreateAI()
		{
			AI.BaseNode = new DefaultAI(0);
		}
	}
}
