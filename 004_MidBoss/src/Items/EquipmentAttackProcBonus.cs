/*
 * An equipment bonus that gives an attack a chance to inflict a status effect on hit, chosen by a
 * key into the static Procs table. RandomBonus or FromXml sets that key, and SetDisplayName builds
 * the label and prefix from the matching entry. The stat hooks do nothing, and merging only
 * absorbs other bonuses with the same key, carrying over their identified state. Whether the bonus
 * reads as unidentified depends on its own flag and on the global Engine settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using Galsavel.Framework.Xml;

namespace MidBoss.Items
{
	public class EquipmentAttackProcBonus : IEquipmentBonus, IXSerializable<EquipmentAttackProcBonus>
	{
		/// <summary>
		/// Keys are the proc names stored in `proc` and written to XML. Each strength tier has four
		/// entries, and Create builds the effect from the attacking entity.
		/// </summary>
		public static Dictionary<string, ProcInfo> Procs = new Dictionary<string, ProcInfo>()
		{
			{ "Lesser Poison", new ProcInfo("Poison", ProcStrength.Lesser, .1, "poisoned", "Poisoned", "{0} on hit to poison, 4 turns", new Color(0, 255, 0),
				source => { return new Poison(TimeSpan.FromSeconds(4), source); }) },
			{ "Lesser Flaming", new ProcInfo("Flaming", ProcStrength.Lesser, .175, "burned", "Burned", "{0} on hit to burn, 7 turns", new Color(255, 127, 0),
				source => { return new Burn(TimeSpan.FromSeconds(4), source); }) },
			{ "Lesser Oozing", new ProcInfo("Oozing", ProcStrength.Lesser, .1, "nauseated", "Nauseous", "{0} on hit to nauseate (-2 spd), 3 turns", new Color(95, 127, 64),
				source => { return new Nausea(TimeSpan.FromSeconds(4), source); }) },
			{ "Lesser Miasma", new ProcInfo("Blinding", ProcStrength.Lesser, .1, "blinded", "Miasma", "{0} on hit to blind, 5 turns", new Color(79, 40, 86),
				source => { return new Blind(TimeSpan.FromSeconds(5)); }) },
			{ "Poison", new ProcInfo("Poison", ProcStrength.Normal, .15, "poisoned", "Poisoned", "{0} on hit to poison, 4 turns", new Color(0, 255, 0),
				source => { return new Poison(TimeSpan.FromSeconds(4), source); }) },
			{ "Flaming", new ProcInfo("Flaming", ProcStrength.Normal, .25, "burned", "Burned", "{0} on hit to burn, 7 turns", new Color(255, 127, 0),
				source => { return new Burn(TimeSpan.FromSeconds(4), source); }) },
			{ "Oozing", new ProcInfo("Oozing", ProcStrength.Normal, .15, "nauseated", "Nauseous", "{0} on hit to nauseate (-2 spd), 3 turns", new Color(95, 127, 64),
				source => { return new Nausea(TimeSpan.FromSeconds(4), source); }) },
			{ "Miasma", new ProcInfo("Blinding", ProcStrength.Normal, .15, "blinded", "Miasma", "{0} on hit to blind, 5 turns", new Color(79, 40, 86),
				source => { return new Blind(TimeSpan.FromSeconds(5)); }) },
			{ "Greater Poison", new ProcInfo("Poison", ProcStrength.Greater, .2, "poisoned", "Poisoned", "{0} on hit to poison, 4 turns", new Color(0, 255, 0),
				source => { return new Poison(TimeSpan.FromSeconds(4), source); }) },
			{ "Greater Flaming", new ProcInfo("Flaming", ProcStrength.Greater, .325, "burned", "Burned", "{0} on hit to burn, 7 turns", new Color(255, 127, 0),
				source => { return new Burn(TimeSpan.FromSeconds(4), source); }) },
			{ "Greater Oozing", new ProcInfo("Oozing", ProcStrength.Greater, .2, "nauseated", "Nauseous", "{0} on hit to nauseate (-2 spd), 3 turns", new Color(95, 127, 64),
				source => { return new Nausea(TimeSpan.FromSeconds(4), source); }) },
			{ "Greater Miasma", new ProcInfo("Blinding", ProcStrength.Greater, .2, "blinded", "Miasma", "{0} on hit to blind, 5 turns", new Color(79, 40, 86),
				source => { return new Blind(TimeSpan.FromSeconds(5)); }) },
		};

		public enum ProcStrength
		{
			Lesser, Normal, Greater
		}

		/// <summary>
		/// Immutable table entry. Chance is a probability tested against NextDouble, and
		/// Description takes the formatted chance as {0}.
		/// </summary>
		public struct ProcInfo
		{
			public readonly string Prefix, Description, Verb, OnscreenText;
			public readonly double Chance;
			public readonly Func<IEntity, StatusEffect> Create;
			public readonly ProcStrength Strength;
			public readonly Color Color;
			public ProcInfo(string prefix, ProcStrength strength, double chance, string verb, string onscreenText, string description, Color color,
				Func<IEntity, StatusEffect> create)
			{
				this.Prefix = prefix;
				this.Verb = verb;
				this.OnscreenText = onscreenText;
				this.Description = description;
				this.Create = create;
				this.Chance = chance;
				this.Strength = strength;
				this.Color = color;
			}

			/// <summary>
			/// Fails without a random source. Otherwise, with Chance .15, the roll succeeds when
			/// NextDouble returns below 0.15.
			/// </summary>
			public bool Roll(IMobile source)
			{
				if (source.Random == null)
				{
					return false;
				}
				return source.Random.NextDouble() < Chance;
			}
		}

		/// <summary>
		/// Filters the table to the requested tier, shuffles it and picks an index. If no entry had
		/// that strength, poss[0] would throw because Next(0) returns 0.
		/// </summary>
		public static EquipmentAttackProcBonus RandomBonus(Random random, ProcStrength strength)
		{
			var poss = Procs.Where(p => p.Value.Strength == strength).ToList();
			poss.Shuffle<KeyValuePair<string, ProcInfo>>(random);
			poss.Shuffle<KeyValuePair<string, ProcInfo>>(random);
			return new EquipmentAttackProcBonus(poss[random.Next(poss.Count)].Key);
		}
		/// <summary>
		/// Must be a key of Procs once SetDisplayName runs, or the lookup throws
		/// KeyNotFoundException.
		/// </summary>
		private string proc;
		private string displayName;
		private string prefix;

		private Boolean unidentified;
		/// <summary>
		/// Defaults to true. When false, Prefix returns null so the proc name is left out of the
		/// item name.
		/// </summary>
		private bool named = true;

		/// <summary>
		/// Leaves proc null, so FromXml must be called before ToString or Prefix are meaningful.
		/// </summary>
		public EquipmentAttackProcBonus()
		{ }
		public EquipmentAttackProcBonus(string procName)
		{
			proc = procName;
			SetDisplayName();
		}

		/// <summary>
		/// Fills the entry's Description with its chance formatted by ToPercentage and prefixes the
		/// entry's Prefix. For "Poison", that gives "Poison: " followed by the description with the
		/// formatted .15.
		/// </summary>
		protected void SetDisplayName()
		{
			displayName = string.Format("{0}: {1}", Procs[proc].Prefix, string.Format(Procs[proc].Description, Procs[proc].Chance.ToPercentage(1, false)));
			prefix = Procs[proc].Prefix;
		}


		public void ApplyTo(IMobile mobile)
		{ }

		public void RemoveFrom(IMobile mobile)
		{ }

		public void OnAddToItem(IEquippable equip)
		{ }
		public void OnRemoveFromItem(IEquippable equip)
		{ }

		/// <summary>
		/// Only bonuses of this type with the same proc key qualify. The Equals check stops the
		/// bonus from merging with itself.
		/// </summary>
		public bool CanMergeWith(IEquipmentBonus bonus)
		{
			var abil = bonus as EquipmentAttackProcBonus;
			if (abil == null)
			{
				return false;
			}
			return proc == abil.proc && !this.Equals(bonus);
		}

		/// <summary>
		/// Doesn't remove anything; the caller drops the other bonus when this returns true. The
		/// raw flags are compared so that player appraisal doesn't affect the carry-over.
		/// </summary>
		public bool MergeWith(IEquipmentBonus bonus)
		{
			var alright = this.CanMergeWith(bonus);
			if (alright && this.GetRawUnidentified() && !bonus.GetRawUnidentified())
			{
				Unidentified = false;
			}
			return alright;
		}
		/// <summary>
		/// Walks the list backwards so RemoveAt doesn't shift entries that haven't been visited
		/// yet.
		/// </summary>
		public void Merge(List<IEquipmentBonus> list)
		{
			for (int i = list.Count - 1; i >= 0; --i)
			{
				if (this.MergeWith(list[i]))
				{
					list.RemoveAt(i);
				}
			}
		}
		public int CompareTo(params IItem[] items)
		{
			return 0;
		}
		public override string ToString()
		{
			return displayName;
		}


		public string ProcName
		{
			get { return proc; }
		}
		public long SourceID { get; set; }
		public string Prefix
		{
			get
			{
				if (!named)
				{
					return null;
				}
				return prefix;
			}
		}

		public string Suffix
		{
			get { return null; }
		}

		public void SetCurse(CurseSeverity value, IMobile mobile, Boolean isEquipped)
		{ }

		/// <summary>
		/// A player with Appraisal sees everything identified. Otherwise the flag counts only while
		/// Engine.UnidentifiedItems is on.
		/// </summary>
		public bool Unidentified
		{
			get
			{
				if (Engine.Player != null && Engine.Player.Appraisal)
				{
					return false;
				}
				return Engine.UnidentifiedItems && unidentified;
			}
			set { unidentified = value; }
		}

		public CurseSeverity Curse
		{
			get { return CurseSeverity.None; }
		}
		/// <summary>
		/// Fixed at 8. NonCursedCost equals it because Curse is always None.
		/// </summary>
		public int Cost
		{
			get { return 8; }
		}

		public int NonCursedCost
		{
			get { return Cost; }
		}

		/// <summary>
		/// Ignores player appraisal, unlike the Unidentified getter.
		/// </summary>
		public bool GetRawUnidentified()
		{
			return Engine.UnidentifiedItems && unidentified;
		}

		public bool Named { get { return named; } set { named = value; } }

		public bool LatePrefix => false;

		#region Serialization
		/// <summary>
		/// named and unidentified are written only when they differ from the defaults FromXml
		/// assumes (true and false).
		/// </summary>
		public XElement ToXml(string name = null) 
		{
			var element = new XElement("EquipmentBonus");
			element.AddNameTo(name);
			element.AddAssemblyQualifiedName(GetType());
			
			element.Add(new XAttribute("proc", proc));

			if (!named)
			{
				element.Add(new XAttribute("named", named));
			}

			if (unidentified)
			{
				element.Add(new XAttribute("unidentified", unidentified));
			}
			return element;
		}

		/// <summary>
		/// An unknown proc key falls back to the first entry in dictionary enumeration order, so
		/// SetDisplayName doesn't throw.
		/// </summary>
		public EquipmentAttackProcBonus FromXml(XElement xml)
		{
			this.proc = xml.AttributeToString("proc");
			if (!Procs.ContainsKey(proc))
			{
				proc = Procs.First().Key;
			}
			this.named = xml.AttributeToBool("named", true);
			this.unidentified = xml.AttributeToBool("unidentified", false);
			SetDisplayName();
			return this;
		}

		/// <summary>
		/// Untyped entry point that delegates to FromXml and returns this same instance.
		/// </summary>
		public object FillFromXml(XElement xml)
		{
			return this.FromXml(xml);
		}


		#endregion
	}
}
