/*
 * Keeps a Stack blessing that holds one instance of every item mastery the ItemMastery registry
 * can create, in the public Masteries list. The list is filled in the constructor by walking the
 * registry's keys. Start, ReloadGraphics and End manage a god-buff emitter as in the other
 * blessings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Environments;
using MidBoss.Environments.Gods;
using MidBoss.Graphics;
using MidBoss.GUI;

namespace MidBoss.Entities.StatusEffects
{
	public class ItemGrandmaster : StatusEffect
	{
		const string name = "Item Grandmaster";
		const StatusStackType stacking = StatusStackType.Replace;

		public const int Duration = 0;

		GodBuffEmitter emitter;

		/// <summary>
		/// Filled only in the constructor. It holds whichever masteries were created without error.
		/// </summary>
		public List<ItemMastery> Masteries;

		#region Constructors

		public ItemGrandmaster() : base(null, name, "status_stack", stacking, TimeSpan.FromSeconds(0), true, true)
		{
			Masteries = new List<ItemMastery>();
			foreach (var key in ItemMastery.Masteries.Keys)
			{
				// Any key whose CreateMastery throws is skipped silently, so the list can hold
				// fewer entries than there are keys.
				try
				{
					var m = ItemMastery.CreateMastery(key);
					// Contains uses the masteries' equality, so when two keys yield equal
					// masteries only the first is kept.
					if (!Masteries.Contains(m))
					{
						Masteries.Add(m);
					}
				}
				catch
				{
				}
			}
		}

		#endregion

		#region Properties
		#region Static

		public static string BuffName
		{
			get { return name; }
		}

		public static string BuffDesc
		{
			get
			{
				return "Stack has blessed you with item grandmastery, giving you access to all item masteries.";
			}
		}

		#endregion
		#endregion

		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

			if (Target != null)
			{
				if (emitter != null)
				{
					emitter.Done = true;
				}

				emitter = new GodBuffEmitter(Target, God.FromName("Stack"), false);
				emitter.Start();
			}
		}

		public override void Start()
		{
			base.Start();
			ReloadGraphics();
		}

		public override bool End(bool possessing)
		{
			var res = base.End(possessing);

			if (res && emitter != null)
			{
				Engine.ParticleSystem.Remove(emitter);
			}

			return res;
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}
}
