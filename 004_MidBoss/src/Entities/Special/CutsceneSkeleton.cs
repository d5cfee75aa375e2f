/*
 * A neutral Skeleton form whose AI can be switched on and off through HasAi. Killing it sets the
 * SkeletonKilled flag. Once that flag and ZombieKilled are both present, each hit it takes
 * requests the vengeance Steam achievement. The HasAi switch is saved to and restored from XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.AI;
using Galsavel.Framework.Xml;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;
using MidBoss.PC;
using MidBoss.Steam;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using MidBoss.Attributes;

namespace MidBoss.Entities.Special
{
    [Hazard(4, Special = true)]
	[Spawnable("CutsceneSkeleton", DisplayName = "Skeleton")]
	[IsForm(typeof(Skeleton))]
	[DeathSource(Verb = "bullied", Adjective = "total", Entity = "jerk")]
	public class CutsceneSkeleton : Skeleton
	{
		public override AggressionType BaseAggression
		{
			get
			{
				return AggressionType.Neutral;
			}
		}

		/// <summary>
		/// Starts false, so CreateAI sets a null base node until HasAi is turned on.
		/// </summary>
		private bool hasAi = false;

		public CutsceneSkeleton(long? id = null)
			: base(id)
		{
			
		}
		
		public override void TakeDamage(int dam, bool critical, bool isProc, Combat.DamageType dmgType, Vector2 dmgDirection, IMobile source, IEnumerable<IEntity> allSources = null, bool canCancelDeath = true)
		{
			base.TakeDamage(dam, critical, isProc, dmgType, dmgDirection, source, allSources, canCancelDeath);

			// Checked after the base damage is applied, so the fatal hit itself sets the flag.
			if (IsDead)
				Engine.Player.Flags.Add(GameFlags.SkeletonKilled);

			// This runs on every hit, so the unlock is requested again on later hits once both
			// flags are present.
			if (Engine.Player.Flags.Contains(GameFlags.SkeletonKilled) &&
				Engine.Player.Flags.Contains(GameFlags.ZombieKilled))
				Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_VENGEANCE]);
		}

		protected override void CreateAI()
		{
			AI.BaseNode = HasAi ? new Entities.AI.DefaultAI() : null;
		}

		protected override void SaveToXml(XElement xml)
		{
			xml.Add(hasAi.ToXml("hasAi"));

			base.SaveToXml(xml);
		}

		protected override void LoadFromXml(XElement xml)
		{
			// A missing element reads as false. The value goes through the property, so CreateAI
			// runs before the base load.
			HasAi = xml.ElementByName("hasAi").ToBool(false);

			base.LoadFromXml(xml);
		}

		public bool HasAi
		{
			get
			{
				return hasAi;
			}
			// Setting the value rebuilds the AI at once, so the switch takes effect without a
			// reload.
			set
			{
				hasAi = value;
				CreateAI();
			}
		}
	}
}
