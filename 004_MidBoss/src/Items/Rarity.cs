/*
 * Holds six integer weights, one for each item rarity category from unique to common, along with
 * named presets, XML round-tripping, value equality and cloning. The static helpers map between
 * categories, threshold values and colours, and they read Engine.Rarity rather than any instance.
 * FromXml reads back the element names that ToXml writes. ToString names an instance by comparing
 * it by value against the presets in a fixed order.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework;
using Xna = Microsoft.Xna.Framework;
using Galsavel.Framework.Xml;

namespace MidBoss.Items
{
	/// <summary>
	/// Defines the chances that an item in the game belongs to a certain category
	/// from mediocre to extremely rare.
	/// </summary>
	public class Rarity : IXSerializable<Rarity>, ICloneable
	{
		/// <summary>
		/// The default weights. The five non-unique values add up to DefaultTotal (675 + 900 + 4275
		/// + 15300 + 23850 = 45000), Unique sits on top of that total, and Unique equals a third of
		/// Legendary (675 / 3 = 225).
		/// </summary>
		public const int DefaultTotal = 45000;
		public const int DefaultLegendary = 675;
		public const int DefaultEpic = 900;
		public const int DefaultRare = 4275;
		public const int DefaultUncommon = 15300;
		public const int DefaultCommon = 23850;
		public const int DefaultUnique = 225;

		// Preset values
		private const int SlightlyUncommonTotal = 45000;
		/// <summary>
		/// Each group holds one preset's weight per category. Every group keeps Uncommon at 15300
		/// and moves weight between Common and the rarer categories. The static instances further
		/// down are built from the same numbers.
		/// </summary>
		private const int SlightlyUncommonLegendary = 540;
		private const int SlightlyUncommonEpic = 720;
		private const int SlightlyUncommonRare = 3847;
		private const int SlightlyUncommonUncommon = 15300;
		private const int SlightlyUncommonCommon = 24592;
		private const int SlightlyUncommonUnique = 180;

		private const int SlightlyCommonTotal = 45000;
		private const int SlightlyCommonLegendary = 900;
		private const int SlightlyCommonEpic = 1350;
		private const int SlightlyCommonRare = 4950;
		private const int SlightlyCommonUncommon = 15300;
		private const int SlightlyCommonCommon = 22500;
		private const int SlightlyCommonUnique = 300;

		private const int UncommonTotal = 45000;
		private const int UncommonLegendary = 431;
		private const int UncommonEpic = 576;
		private const int UncommonRare = 3465;
		private const int UncommonUncommon = 15300;
		private const int UncommonCommon = 25227;
		private const int UncommonUnique = 143;

		private const int CommonTotal = 45000;
		private const int CommonLegendary = 1215;
		private const int CommonEpic = 2025;
		private const int CommonRare = 5715;
		private const int CommonUncommon = 15300;
		private const int CommonCommon = 20745;
		private const int CommonUnique = 405;

		private const int VeryUncommonTotal = 45000;
		private const int VeryUncommonLegendary = 346;
		private const int VeryUncommonEpic = 459;
		private const int VeryUncommonRare = 3105;
		private const int VeryUncommonUncommon = 15300;
		private const int VeryUncommonCommon = 25789;
		private const int VeryUncommonUnique = 115;

		private const int VeryCommonTotal = 45000;
		private const int VeryCommonLegendary = 1619;
		private const int VeryCommonEpic = 3690;
		private const int VeryCommonRare = 6660;
		private const int VeryCommonUncommon = 15300;
		private const int VeryCommonCommon = 18382;
		private const int VeryCommonUnique = 539;

		private const int ExtremelyUncommonTotal = 45000;
		private const int ExtremelyUncommonLegendary = 274;
		private const int ExtremelyUncommonEpic = 297;
		private const int ExtremelyUncommonRare = 2790;
		private const int ExtremelyUncommonUncommon = 15300;
		private const int ExtremelyUncommonCommon = 26338;
		private const int ExtremelyUncommonUnique = 91;

		private const int ExtremelyCommonTotal = 45000;
		private const int ExtremelyCommonLegendary = 2115;
		private const int ExtremelyCommonEpic = 4500;
		private const int ExtremelyCommonRare = 7650;
		private const int ExtremelyCommonUncommon = 15300;
		private const int ExtremelyCommonCommon = 15435;
		private const int ExtremelyCommonUnique = 705;

		/// <summary>
		/// QuickPlay and Event carry exactly the slightly-common numbers, so ToString reports an
		/// instance equal to either of them as "Slightly common".
		/// </summary>
		public const int QuickPlayLegendary = 900;
		public const int QuickPlayEpic = 1350;
		public const int QuickPlayRare = 4950;
		public const int QuickPlayUncommon = 15300;
		public const int QuickPlayCommon = 22500;
		public const int QuickPlayUnique = 300;

		public const int EventTotal = 45000;
		public const int EventLegendary = 900;
		public const int EventEpic = 1350;
		public const int EventRare = 4950;
		public const int EventUncommon = 15300;
		public const int EventCommon = 22500;
		public const int EventUnique = 300;

		/// <summary>
		/// These are public, writable weights. Nothing in this class checks that they are
		/// non-negative or that they add up to any total.
		/// </summary>
		public int Legendary;
		public int Epic;
		public int Rare;
		public int Uncommon;
		public int Common;
		public int Unique;

		/// <summary>
		/// Gets the <see cref="ItemRarity" /> in respect to a certain value. The
		/// value must match the value behind the category in the Rarity domain.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static ItemRarity GetCategory(long value)
		{
			// The thresholds are checked from the highest down, and the first one the value
			// reaches decides the result. With the default numbers, 20000 gives Common, 5000 gives
			// Uncommon, 1000 gives Rare, 700 gives Epic and 100 gives Legendary. Unique is never
			// returned.
			if (value >= Engine.Rarity.Uncommon)
				return ItemRarity.Common;
			
			if (value >= Engine.Rarity.Rare)
				return ItemRarity.Uncommon;
			
			if (value >= Engine.Rarity.Epic)
				return ItemRarity.Rare;
			
			if (value >= Engine.Rarity.Legendary)
				return ItemRarity.Epic;
			
			return ItemRarity.Legendary;
		}

		/// <summary>
		/// Gets the value of a certain category in the Rarity domain.
		/// </summary>
		/// <param name="category">The category.</param>
		/// <returns></returns>
		public static long GetValue(ItemRarity category)
		{
			// Returns the engine-wide weight for the category, not a value from any instance. A
			// category with no case falls through to the Common weight below.
			switch (category)
			{
				case ItemRarity.Common:
					return Engine.Rarity.Common;
				case ItemRarity.Uncommon:
					return Engine.Rarity.Uncommon;
				case ItemRarity.Rare:
					return Engine.Rarity.Rare;
				case ItemRarity.Epic:
					return Engine.Rarity.Epic;
				case ItemRarity.Legendary:
					return Engine.Rarity.Legendary;
				case ItemRarity.Unique:
					return Engine.Rarity.Unique;
			}

			return Engine.Rarity.Common;
		}

		/// <summary>
		/// Moves an <see cref="ItemRarity"/> one step to the left, e.g.
		/// common to uncommon. The value is clamped.
		/// </summary>
		/// <param name="category">The category.</param>
		/// <returns></returns>
		public static ItemRarity ShiftLeft(ItemRarity category)
		{
			// The result is clamped to 0–4, so no enum member whose integer value is above 4 is
			// ever returned, and the lowest value stays where it is.
			int a = Calc.Clamp((int)category - 1, 0, 4);
			return (ItemRarity)a;
		}

		/// <summary>
		/// Moves an <see cref="ItemRarity"/> one step to the right, e.g.
		/// uncommon to common. The value is clamped.
		/// </summary>
		/// <param name="category">The category.</param>
		/// <returns></returns>
		public static ItemRarity ShiftRight(ItemRarity category)
		{
			// Same as ShiftLeft, but the integer value goes up by one before it is clamped to 0–4.
			int a = Calc.Clamp((int)category + 1, 0, 4);
			return (ItemRarity)a;
		}

		/// <summary>
		/// Gets the <see cref="Xna.Color"/> associated with certain category.
		/// </summary>
		/// <param name="category">The category.</param>
		/// <returns></returns>
		public static Xna.Color GetColor(ItemRarity category)
		{
			switch (category)
			{
				// The default branch comes first, yet it still only catches categories without
				// their own case. Common lands here too.
				default: return Engine.Colors.Common;
				case ItemRarity.Uncommon: return Engine.Colors.Uncommon;
				case ItemRarity.Rare: return Engine.Colors.Rare;
				case ItemRarity.Epic: return Engine.Colors.Epic;
				case ItemRarity.Legendary: return Engine.Colors.Legendary;
				case ItemRarity.Unique: return Engine.Colors.Unique;
			}
		}

		/// <summary>
		/// Each preset property returns the same shared instance every time. Because the fields are
		/// public, a change made through a preset is seen by every caller and also changes what
		/// ToString matches. Use Clone for a private copy.
		/// </summary>
		private static Rarity _default = new Rarity(225, 675, 900, 4275, 15300, 23850);

		public static Rarity Default { get { return _default; } }

		private static Rarity quickPlay = new Rarity(300, 900, 1350, 4950, 15300, 22500);

		public static Rarity QuickPlay { get { return quickPlay; } }

		private static Rarity _event = new Rarity(300, 900, 1350, 4950, 15300, 22500);

		public static Rarity Event { get { return _event; } }

		private static Rarity _slightlyUncommon = new Rarity(180, 540, 720, 3847, 15300, 24592);

		public static Rarity RaresSlightlyUncommon { get { return _slightlyUncommon; } }

		private static Rarity _uncommon = new Rarity(143, 431, 576, 3465, 15300, 25227);

		public static Rarity RaresUncommon { get { return _uncommon; } }

		private static Rarity _veryUncommon = new Rarity(115, 346, 459, 3105, 15300, 25789);

		public static Rarity RaresVeryUncommon { get { return _veryUncommon; } }

		private static Rarity _extremelyUncommon = new Rarity(91, 274, 297, 2790, 15300, 26338);

		public static Rarity RaresExtremelyUncommon { get { return _extremelyUncommon; } }

		private static Rarity _slightlyCommon = new Rarity(300, 900, 1350, 4950, 15300, 22500);

		public static Rarity RaresSlightlyCommon { get { return _slightlyCommon; } }

		private static Rarity _common = new Rarity(405, 1215, 2025, 5715, 15300, 20745);

		public static Rarity RaresCommon { get { return _common; } }

		private static Rarity _veryCommon = new Rarity(539, 1619, 3690, 6660, 15300, 18382);

		public static Rarity RaresVeryCommon { get { return _veryCommon; } }

		private static Rarity _extremelyCommon = new Rarity(705, 2115, 4500, 7650, 15300, 15435);

		public static Rarity RaresExtremelyCommon { get { return _extremelyCommon; } }

		/// <summary>
		/// Instantiates a new instance of a rarity using specific ratios.
		/// </summary>
		/// <param name="unique">The unique.</param>
		/// <param name="legendary">The legendary.</param>
		/// <param name="epic">The epic.</param>
		/// <param name="rare">The rare.</param>
		/// <param name="uncommon">The uncommon.</param>
		/// <param name="common">The common.</param>
		public Rarity(
			int unique = Rarity.DefaultUnique, 
			int legendary = Rarity.DefaultLegendary, 
			int epic = Rarity.DefaultEpic, 
			int rare = Rarity.DefaultRare, 
			int uncommon = Rarity.DefaultUncommon, 
			int common = Rarity.DefaultCommon)
		{
			// The constructor takes unique first and common last, which differs from the order the
			// fields are declared in. Clone and the presets pass their arguments in this same
			// order.
			Legendary = legendary;
			Epic = epic;
			Rare = rare;
			Uncommon = uncommon;
			Common = common;
			Unique = unique;
		}

		/// <summary>
		/// Gets the calculated chance that an item will be rare or above.
		/// </summary>
		/// <value>The rares chance.</value>
		public double RaresChance
		{
			// The cast to double before dividing avoids integer division, which would give 0. With
			// the defaults this is (675 + 900 + 4275 + 225) / 45225 = 6075 / 45225, about 0.134.
			// If all six weights are zero the result is NaN.
			get { return (double)(Legendary + Epic + Rare + this.Unique) / (Legendary + Epic + Rare + Uncommon + Common + this.Unique); }
		}

		/// <summary>
		/// Converts the invoked instance to XML.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public XElement ToXml(string name = null)
		{
			// The element names written here are the ones FromXml looks up. Renaming one breaks
			// loading of data that was saved earlier.
			var xml = new XElement("Rarity");
			xml.AddNameTo(name);

			xml.Add(Legendary.ToXml("legendary"));
			xml.Add(Epic.ToXml("epic"));
			xml.Add(Rare.ToXml("rare"));
			xml.Add(Uncommon.ToXml("uncommon"));
			xml.Add(Common.ToXml("common"));
			xml.Add(Unique.ToXml("unique"));

			return xml;
		}

		/// <summary>
		/// Loads the data for an invoked instance from XML.
		/// </summary>
		/// <param name="xml">The XML.</param>
		/// <returns></returns>
		public Rarity FromXml(XElement xml)
		{
			// The receiving instance is ignored. The method builds a fresh default instance, and
			// each read passes that instance's current field value to ToInt.
			var rarity = new Rarity();

			rarity.Legendary = xml.ElementByName("legendary").ToInt(rarity.Legendary);
			rarity.Epic = xml.ElementByName("epic").ToInt(rarity.Epic);
			rarity.Rare = xml.ElementByName("rare").ToInt(rarity.Rare);
			rarity.Uncommon = xml.ElementByName("uncommon").ToInt(rarity.Uncommon);
			rarity.Common = xml.ElementByName("common").ToInt(rarity.Common);
			// Legendary has already been overwritten at this point, so the unique fallback is a
			// third of the loaded legendary value. For example, a legendary of 900 gives a unique
			// of 300, with the integer division rounding down.
			rarity.Unique = xml.ElementByName("unique").ToInt(rarity.Legendary / 3);
			
			return rarity;
		}

		/// <summary>
		/// Loads the data for an invoked instance from XML.
		/// </summary>
		/// <param name="xml">The XML.</param>
		/// <returns></returns>
		public object FillFromXml(XElement xml)
		{
			// Returns the new object from FromXml and leaves this instance unchanged.
			return FromXml(xml);
		}

		#region Cloning & Equality

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			
			var rarity = obj as Rarity;
			if (rarity == null)
				return false;

			// Equality compares the six weights by value, so two separate instances with equal
			// weights are equal.
			return (rarity.Common == this.Common &&
				rarity.Epic == this.Epic &&
				rarity.Legendary == this.Legendary &&
				rarity.Rare == this.Rare &&
				rarity.Uncommon == this.Uncommon &&
				rarity.Unique == this.Unique);
		}

		public bool Equals(Rarity rarity)
		{
			if (rarity == null)
				return false;

			return (rarity.Common == this.Common &&
				rarity.Epic == this.Epic &&
				rarity.Legendary == this.Legendary &&
				rarity.Rare == this.Rare &&
				rarity.Uncommon == this.Uncommon &&
				rarity.Unique == this.Unique);
		}

		public static bool operator ==(Rarity a, Rarity b)
		{
			// This check returns true when both sides are the same reference, including when both
			// are null.
			if (ReferenceEquals(a, b))
				return true;
			
			// The casts to object make these reference comparisons, so they do not call this
			// operator again.
			if (((object)a == null) || ((object)b == null))
				return false;

			return (a.Common == b.Common &&
				a.Epic == b.Epic &&
				a.Legendary == b.Legendary &&
				a.Rare == b.Rare &&
				a.Uncommon == b.Uncommon &&
				a.Unique == b.Unique);
		}

		public static bool operator !=(Rarity a, Rarity b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			// Equal instances get equal hashes. Because XOR ignores order, weights that are merely
			// swapped between categories collide.
			return (Common ^ Uncommon ^ Rare ^ Epic ^ Legendary ^ Unique);
		}

		public Rarity Clone()
		{
			// Returns a new instance with equal weights, so changing the copy leaves shared
			// presets untouched.
			return new Rarity(Unique, Legendary, Epic, Rare, Uncommon, Common);
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		#endregion

		public override string ToString()
		{
			// The first match wins. Because QuickPlay and Event have the same values as
			// RaresSlightlyCommon, they print as "Slightly common". Any combination that matches
			// no preset falls through to "Custom".
			if (this == Rarity.RaresExtremelyCommon)
				return "Extremely common";
			if (this == Rarity.RaresVeryCommon)
				return "Very common";
			if (this == Rarity.RaresCommon)
				return "Common";
			if (this == Rarity.RaresSlightlyCommon)
				return "Slightly common";
			if (this == new Rarity())
				return "Default";
			if (this == Rarity.RaresExtremelyUncommon)
				return "Extremely uncommon";
			if (this == Rarity.RaresVeryUncommon)
				return "Very uncommon";
			if (this == Rarity.RaresUncommon)
				return "Uncommon";
			if (this == Rarity.RaresSlightlyUncommon)
				return "Slightly uncommon";

			return "Custom";
		}
	}
}
