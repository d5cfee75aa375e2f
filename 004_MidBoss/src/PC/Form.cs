using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;

namespace MidBoss.PC
{
	/// <summary>
	/// A kind of creature the player has possessed: its body's traits, the abilities the player learned in it with
	/// form points, and the abilities equipped in it. A mastered form can be equipped on other bodies.
	/// </summary>
	public class Form
	{
		/// <summary>
		/// The number of ability slots of a form.
		/// </summary>
		public const int EquipSlots = Engine.AbilitySlots;

		/// <summary>
		/// Form points needed per ability, per point of hazard of the creature.
		/// </summary>
		public const int PointsPerHazard = 5;

		private readonly IMobile template;
		private readonly List<Ability> abilities;
		private readonly Dictionary<string, Ability> abilitiesByName;
		private readonly HashSet<string> known;
		private readonly Ability[] equipped;
		private int experience;

		/// <summary>
		/// Creates the form of a creature, knowing only the abilities it always knows.
		/// </summary>
		public Form(IMobile mobile)
		{
			template = mobile ?? throw new ArgumentNullException(nameof(mobile));
			abilities = new List<Ability>();
			abilitiesByName = new Dictionary<string, Ability>();
			known = new HashSet<string>();
			equipped = new Ability[EquipSlots];

			foreach (Ability source in mobile.Abilities)
			{
				AddAbility(Ability.CreateAbility(source.InternalName, null) ?? source);
			}
		}

		#region Descriptor

		public string FormName => template.FormName;
		public string Name => FormName;
		public string DisplayName => template.DisplayName;
		public string GraphicsResource => template.GraphicsResource;
		public int Hazard => Math.Max(1, template.Hazard);
		public EntitySize BaseSize => template.BaseSize;
		public CreatureType Type => template.Type;
		public Color TypeColor => template.TypeColor;

		public double StrengthMultiplier => template.StrengthMultiplier;
		public double PowerMultiplier => template.PowerMultiplier;
		public double FocusMultiplier => template.FocusMultiplier;
		public double ForceMultiplier => template.ForceMultiplier;
		public double ToughnessMultiplier => template.ToughnessMultiplier;
		public double ResistanceMultiplier => template.ResistanceMultiplier;
		public double ConstitutionMultiplier => template.ConstitutionMultiplier;
		public double EnduranceMultiplier => template.EnduranceMultiplier;
		public double SpiritMultiplier => template.SpiritMultiplier;

		/// <summary>
		/// A locked form gains no form points.
		/// </summary>
		public bool Locked => template.Locked;
		public string LockMessage => template.LockMessage;
		public bool Obscured => template.Obscured;
		public bool FreeFirstAbility => template.FreeFirstAbility;

		public SourceTexture Portrait
		{
			get
			{
				var sprite = Resources.GetSprite(GraphicsResource);
				return sprite != null ? sprite.Portrait : null;
			}
		}

		#endregion

		#region Abilities

		/// <summary>
		/// All abilities of the form, by internal name.
		/// </summary>
		public Dictionary<string, Ability> Abilities => abilitiesByName;

		public IEnumerable<Ability> KnownAbilities => abilities.Where(a => known.Contains(a.InternalName));

		/// <summary>
		/// Known abilities that are bound to this body: they work whenever the player is in it.
		/// </summary>
		public IEnumerable<Ability> InnateAbilities => KnownAbilities.Where(a => a.Innate);

		/// <summary>
		/// Known abilities that can be put in a slot and are not in one.
		/// </summary>
		public IEnumerable<Ability> UnequippedAbilities => KnownAbilities.Where(a => !a.Innate && !equipped.Contains(a));

		public Ability[] EquippedAbilities => equipped;

		public bool Knows(string internalName)
		{
			return internalName != null && known.Contains(internalName);
		}

		/// <summary>
		/// The next ability that form points teach, in the creature's own order; null when none is left.
		/// </summary>
		public Ability GetNextAbility()
		{
			return abilities.FirstOrDefault(a => !known.Contains(a.InternalName) && !a.Unlearnable);
		}

		public bool HasUnlearnedAbilities()
		{
			return abilities.Any(a => !known.Contains(a.InternalName));
		}

		/// <summary>
		/// Marks an ability as known, adding it to the form when the creature does not have it. Returns the form's
		/// instance of it, or null when it was known already.
		/// </summary>
		internal Ability Learn(Ability ability)
		{
			Ability own;
			if (!abilitiesByName.TryGetValue(ability.InternalName, out own))
			{
				own = ability;
				AddAbility(own);
			}
			return known.Add(own.InternalName) ? own : null;
		}

		/// <summary>
		/// Puts a known, non-innate ability in a slot (null empties it). An ability sits in one slot at most.
		/// </summary>
		internal bool Equip(int slot, string internalName)
		{
			if (slot < 0 || slot >= equipped.Length)
				return false;

			if (internalName == null)
			{
				equipped[slot] = null;
				return true;
			}

			Ability ability;
			if (!abilitiesByName.TryGetValue(internalName, out ability) || !known.Contains(internalName) || ability.Innate)
				return false;

			for (int i = 0; i < equipped.Length; i++)
			{
				if (equipped[i] == ability)
					equipped[i] = null;
			}
			equipped[slot] = ability;
			return true;
		}

		private void AddAbility(Ability ability)
		{
			if (ability == null || abilitiesByName.ContainsKey(ability.InternalName))
				return;

			abilities.Add(ability);
			abilitiesByName[ability.InternalName] = ability;
			if (ability.AlwaysKnown)
				known.Add(ability.InternalName);
		}

		#endregion

		#region Progress

		public int Experience
		{
			get => experience;
			internal set => experience = Math.Max(0, value);
		}

		/// <summary>
		/// Form points needed to learn the next ability.
		/// </summary>
		public int ExpToLevel => Hazard * PointsPerHazard;

		/// <summary>
		/// One more than the number of abilities learned with form points.
		/// </summary>
		public int Level => 1 + abilities.Count(a => known.Contains(a.InternalName) && !a.AlwaysKnown);

		/// <summary>
		/// A form is mastered once form points have nothing left to teach it.
		/// </summary>
		public bool Mastered => !Locked && GetNextAbility() == null;

		#endregion

		#region Xml

		public XElement ToXml(string name = null)
		{
			var xml = new XElement("Form");
			XmlHelper.AddNameTo(xml, name);
			xml.Add(new XAttribute("formName", FormName));
			xml.Add(new XAttribute("experience", experience));
			foreach (var ability in KnownAbilities)
			{
				xml.Add(new XElement("Known", ability.InternalName));
			}
			for (int i = 0; i < equipped.Length; i++)
			{
				if (equipped[i] != null)
					xml.Add(new XElement("Equipped", new XAttribute("slot", i), equipped[i].InternalName));
			}
			return xml;
		}

		/// <summary>
		/// Recreates a saved form from its creature.
		/// </summary>
		public static Form FromXml(XElement xml)
		{
			string formName = (string)xml.Attribute("formName");
			var form = new Form((IMobile)Spawner.InstanceEntity(formName));
			form.experience = (int?)xml.Attribute("experience") ?? 0;
			foreach (var element in xml.Elements("Known"))
			{
				var ability = form.abilitiesByName.TryGetValue(element.Value, out var own) ? own : Ability.CreateAbility(element.Value, null);
				if (ability != null)
					form.Learn(ability);
			}
			foreach (var element in xml.Elements("Equipped"))
			{
				form.Equip((int?)element.Attribute("slot") ?? -1, element.Value);
			}
			return form;
		}

		#endregion

		public override string ToString()
		{
			return FormName;
		}
	}
}
