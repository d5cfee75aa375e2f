/*
 * A zombie variant with neutral aggression whose AI can be switched on or off. It records its own
 * death in the player's game flags and unlocks the vengeance achievement once both the skeleton
 * and zombie kill flags are set. The hasAi flag is written to XML and read back, so the on or off
 * state survives saving and loading.
 */
using System.Xml.Linq;
using Galsavel.Framework;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.Entities.AI;
using MidBoss.Entities.Attributes;
using MidBoss.PC;
using MidBoss.Steam;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xml;

namespace MidBoss.Entities.Special
{
	[IsForm(typeof(Zombie))]
	[DeathSource(Verb = "beaten", Adjective = "total jerk's", Entity = "best friend")]
	[Spawnable("CutsceneZombie", DisplayName = "Zombie")]
	[Hazard(3, Special = true)]
	public class CutsceneZombie : Zombie
	{
		/// <summary>
		/// Backing field for HasAi. SaveToXml reads it directly, so saving does not rebuild the AI.
		/// </summary>
		private bool hasAi;

		public bool HasAi
		{
			get { return hasAi; }
			// The setter calls CreateAI straight away, so switching the flag replaces the AI root
			// without creating the entity again.
			set
			{
				hasAi = value;
				CreateAI();
			}
		}

		public override AggressionType BaseAggression { get { return AggressionType.Neutral; } }

		public CutsceneZombie(long? id = null) : base(id) { }

		public override void TakeDamage(
			int dam,
			bool critical,
			bool isProc,
			DamageType dmgType,
			Vector2 dmgDirection,
			IMobile source,
			System.Collections.Generic.IEnumerable<IEntity> allSources = null,
			bool canCancelDeath = true)
		{
			// Base damage handling runs first, so IsDead already reflects this hit when the flag
			// check below runs.
			base.TakeDamage(dam, critical, isProc, dmgType, dmgDirection, source, allSources, canCancelDeath);

			if (IsDead)
			{
				Engine.Player.Flags.Add(GameFlags.ZombieKilled);
			}

			// This check runs on every damage call, so once both flags are set each later hit
			// calls Unlock again.
			if (Engine.Player.Flags.Contains(GameFlags.SkeletonKilled) &&
				Engine.Player.Flags.Contains(GameFlags.ZombieKilled))
			{
				Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_VENGEANCE]);
			}
		}

		protected override void CreateAI()
		{
			// With HasAi false the base node is set to null.
			AI.BaseNode = HasAi ? new DefaultAI() : null;
		}

		protected override void SaveToXml(XElement xml)
		{
			// The flag is added before the base data is written.
			xml.Add(hasAi.ToXml("hasAi"));
			base.SaveToXml(xml);
		}

		protected override void LoadFromXml(XElement xml)
		{
			// A missing element reads as false. Assigning through the property also rebuilds the
			// AI before the base data loads.
			HasAi = xml.ElementByName("hasAi").ToBool(false);
			base.LoadFromXml(xml);
		}
	}
}
