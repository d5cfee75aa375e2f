/*
 * Status effect with no source, a zero duration and no stacking. It holds only a name, an icon
 * resource and a fixed description, and its own code applies nothing to the target.
 */
using System;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;
using MidBoss.Items;
using MidBoss.Items.Equipment;
using MidBoss.PC;
using Microsoft.Xna.Framework;
using Player=MidBoss.PC.Player;

namespace MidBoss.Entities.StatusEffects
{
	public class Mimisbrunnr : StatusEffect
	{
		private const string name   = "Mimisbrunnr";
		private const StatusStackType stacking = StatusStackType.None;

		/// <summary>
		/// The static accessors let the name and description be read without creating an instance.
		/// </summary>
		public static string BuffName { get { return name; } }
		
		public static string BuffDesc
		{
			get
			{
				return
					"Gain a deeper understanding of the world. " +
					"Reveal unidentified items, item value, " +
					"and potion types. You can also see the " +
					"hit points of enemies you have not yet possessed."
					;
			}
		}

		/// <summary>
		/// The duration is TimeSpan.FromSeconds(0), which equals TimeSpan.Zero.
		/// </summary>
		public Mimisbrunnr()
			: base(null, name, "status_mimisbrunnr", stacking, TimeSpan.FromSeconds(0), true, true)
		{ }

		protected override string GetDesc() { return BuffDesc; }
	}
}
