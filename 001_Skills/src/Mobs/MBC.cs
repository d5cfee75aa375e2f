/*
 * Defines the monster roster. Each Mobile subclass passes a fixed stat block to the Mobile base
 * constructor. It then sets its rating from the HazardRating constant of the same name, loads an
 * image by key, attaches an AI controller, registers skills through AddSkill and sets a
 * MasteryBonus. HazardRating keeps every rating as a public const int and uses reflection to
 * expose those constants by name and as a list sorted by rating. MasteryBonus is a small value
 * type whose six stat fields can also be read by position. Imp is the exception and sets only its
 * image and a health of 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MidBossClassic.Mobs
{
    using MidBossClassic.Skills;
    using MidBossClassic.Ai;

    public class Bones : Mobile
    {
        /// <summary>
        /// Arguments go by name to the Mobile base constructor, and id is null when the caller
        /// omits it. Every mob class below uses this same constructor shape with different numbers.
        /// </summary>
        public Bones(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 38, def: 46, speed: 15, rate: 34, str: 26, wil: 48)
        {
            // The rating comes from the HazardRating constant named like the class, so
            // HazardRating.Get with the class name returns the same value, here 12.
            Hazard = HazardRating.Bones;
            Img = Content.GetImage("bones");

            // The controller takes this mob as its owner. It is built in the constructor body,
            // after the base constructor has run, so the mob it receives is already initialised by
            // Mobile.
            AI = new Mage(mob: this, sightRange: 7, aggression: 0.5);
            // Every skill in this file is added with true as the second argument.
            AddSkill(new Reanimate(), true);
            AddSkill(new Charge(), true);
            AddSkill(new Regeneration(), true);
            AddSkill(new Chop(), true);

            // Values are given in the same order the MasteryBonus indexer uses, so this bonus
            // reads as [0]=0 and [1]=1.
            MasterBonus = new MasteryBonus(health: 0, str: 1, agi: 0, con: 0, mag: 0, wil: 0);
        }
    }

    /// <summary>
    /// Balrog has the highest rating (28), the longest skill list (ten skills) and the only mastery
    /// bonus that raises every stat: 9 health and 3 in each of the other five.
    /// </summary>
    public class Balrog : Mobile
    {
        public Balrog(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 95, def: 74, speed: 66, rate: 83, str: 68, wil: 92)
        {
            Hazard = HazardRating.Balrog;
            Img = Content.GetImage("balrog");

            // Aggression here is 2, well above the 0.33 to 0.75 that every other mob in this file
            // uses. Sight range 8 is also the widest.
            AI = new Mage(mob: this, sightRange: 8, aggression: 2);
            AddSkill(new Charge(), true);
            AddSkill(new Chop(), true);
            AddSkill(new Regeneration(), true);
            AddSkill(new Envenom(), true);
            AddSkill(new Fear(), true);
            AddSkill(new LifeLeech(), true);
            AddSkill(new Fireball(), true);
            AddSkill(new MagicMissile(), true);
            AddSkill(new Ethereal(), true);
            AddSkill(new Reanimate(), true);

            MasterBonus = new MasteryBonus(health: 9, str: 3, agi: 3, con: 3, mag: 3, wil: 3);
        }
    }

    public class Megataur : Mobile
    {
        public Megataur(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 59, def: 60, speed: 27, rate: 75, str: 52, wil: 72)
        {
            Hazard = HazardRating.Megataur;
            Img = Content.GetImage("megataur");

            // Megataur and Minotaur share the same Mage controller as the spellcasting mobs,
            // though neither gets Fireball, MagicMissile or LifeLeech.
            AI = new Mage(mob: this, sightRange: 7, aggression: 0.66);
            AddSkill(new Charge(), true);
            AddSkill(new Chop(), true);
            AddSkill(new Regeneration(), true);
            AddSkill(new Fear(), true);

            MasterBonus = new MasteryBonus(health: 3, str: 0, agi: 0, con: 1, mag: 0, wil: 0);
        }
    }

    public class Minotaur : Mobile
    {
        public Minotaur(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 30, def: 18, speed: 8, rate: 23, str: 13, wil: 24)
        {
            Hazard = HazardRating.Minotaur;
            Img = Content.GetImage("minotaur");

            AI = new Mage(mob: this, sightRange: 7, aggression: 0.5);
            AddSkill(new Charge(), true);
            AddSkill(new Regeneration(), true);

            MasterBonus = new MasteryBonus(health: 0, str: 1, agi: 0, con: 1, mag: 0, wil: 0);
        }
    }

    public class Liche : Mobile
    {
        public Liche(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 39, def: 22, speed: 46, rate: 36, str: 40, wil: 19)
        {
            // Liche's rating is 18, second only to Megataur (20) and Balrog (28).
            Hazard = HazardRating.Liche;
            Img = Content.GetImage("liche");

            AI = new Mage(mob: this, sightRange: 7, aggression: 0.75);
            AddSkill(new LifeLeech(), true);
            AddSkill(new Fireball(), true);
            AddSkill(new MagicMissile(), true);
            AddSkill(new Ethereal(), true);
            AddSkill(new Reanimate(), true);
            AddSkill(new Regeneration(), true);
            AddSkill(new Fear(), true);

            MasterBonus = new MasteryBonus(health: 0, str: 0, agi: 0, con: 0, mag: 2, wil: 0);
        }
    }

    public class Sorceror : Mobile
    {
        public Sorceror(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 16, def: 9, speed: 14, rate: 7, str: 13, wil: 6)
        {
            Hazard = HazardRating.Sorceror;
            Img = Content.GetImage("sorceror");

            AI = new Mage(mob: this, sightRange: 7, aggression: 0.6);
            AddSkill(new LifeLeech(), true);
            AddSkill(new Fireball(), true);
            AddSkill(new MagicMissile(), true);

            MasterBonus = new MasteryBonus(health: 0, str: 0, agi: 0, con: 0, mag: 2, wil: 0);
        }
    }

    /// <summary>
    /// HungryGhost, Ghost, RotWorm, Mortipede, Skeleton, EtherBat and HellRat use Aggressive
    /// instead of Mage. They pass the mob positionally rather than as mob:.
    /// </summary>
    public class HungryGhost : Mobile
    {
        public HungryGhost(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 45, def: 50, speed: 18, rate: 52, str: 24, wil: 54)
        {
            Hazard = HazardRating.HungryGhost;
            Img = Content.GetImage("hungryghost");

            AI = new Aggressive(this, sightRange: 7, aggression: 0.55);
            AddSkill(new Reanimate(), true);
            AddSkill(new Ethereal(), true);
            AddSkill(new Regeneration(), true);
            AddSkill(new Fear(), true);

            MasterBonus = new MasteryBonus(health: 0, str: 1, agi: 0, con: 1, mag: 0, wil: 0);
        }
    }

    public class Ghost : Mobile
    {
        public Ghost(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 20, def: 13, speed: 4, rate: 12, str: 4, wil: 15)
        {
            Hazard = HazardRating.Ghost;
            Img = Content.GetImage("ghost");

            AI = new Aggressive(this, sightRange: 7, aggression: 0.45);
            AddSkill(new Reanimate(), true);
            AddSkill(new Ethereal(), true);

            MasterBonus = new MasteryBonus(health: 0, str: 1, agi: 0, con: 0, mag: 0, wil: 0);
        }
    }

    public class RotWorm : Mobile
    {
        public RotWorm(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 36, def: 49, speed: 22, rate: 44, str: 29, wil: 44)
        {
            Hazard = HazardRating.RotWorm;
            Img = Content.GetImage("rotworm");

            AI = new Aggressive(this, sightRange: 7, aggression: 0.6);
            AddSkill(new Envenom(), true);
            AddSkill(new Fear(), true);
            AddSkill(new Reanimate(), true);
            AddSkill(new Charge(), true);

            // RotWorm and Megataur have the same mastery bonus: 3 health and 1 Con.
            MasterBonus = new MasteryBonus(health: 3, str: 0, agi: 0, con: 1, mag: 0, wil: 0);
        }
    }

    public class Mortipede : Mobile
    {
        public Mortipede(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 12, def: 8, speed: 6, rate: 6, str: 9, wil: 8)
        {
            Hazard = HazardRating.Mortipede;
            Img = Content.GetImage("mortipede");

            AI = new Aggressive(this, sightRange: 7, aggression: 0.33);
            AddSkill(new Envenom(), true);
            AddSkill(new Fear(), true);

            MasterBonus = new MasteryBonus(health: 0, str: 0, agi: 0, con: 0, mag: 0, wil: 1);
        }
    }

    public class Skeleton : Mobile
    {
        public Skeleton(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 10, def: 6, speed: 2, rate: 4, str: 2, wil: 6)
        {
            Hazard = HazardRating.Skeleton;
            Img = Content.GetImage("skeleton");

            // Sight range 6 falls between HellRat's 5 and the 7 or 8 used by the rest.
            AI = new Aggressive(this, sightRange: 6, aggression: 0.5);
            AddSkill(new Reanimate(), true);

            MasterBonus = new MasteryBonus(health: 3, str: 0, agi: 0, con: 0, mag: 0, wil: 0);
        }
    }

    public class EtherBat : Mobile
    {
        public EtherBat(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 30, def: 40, speed: 25, rate: 32, str: 25, wil: 33)
        {
            Hazard = HazardRating.EtherBat;
            Img = Content.GetImage("etherbat");

            AI = new Aggressive(this, sightRange: 7, aggression: 0.5);
            AddSkill(new LifeLeech(), true);
            AddSkill(new MagicMissile(), true);
            AddSkill(new Ethereal(), true);

            MasterBonus = new MasteryBonus(health: 0, str: 0, agi: 1, con: 0, mag: 0, wil: 1);
        }
    }

    public class VampireBat : Mobile
    {
        public VampireBat(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 6, def: 7, speed: 3, rate: 1, str: 6, wil: 3)
        {
            Hazard = HazardRating.VampireBat;
            // The image key "bat" differs from the class name. PlagueRat likewise loads "rat".
            Img = Content.GetImage("bat");

            // Passive is built from the mob alone, with no sight range or aggression. It is used
            // only by VampireBat and PlagueRat, the two lowest ratings.
            AI = new Passive(this);
            AddSkill(new LifeLeech(), true);

            MasterBonus = new MasteryBonus(health: 0, str: 0, agi: 1, con: 0, mag: 0, wil: 1);
        }
    }

    public class HellRat : Mobile
    {
        public HellRat(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 28, def: 31, speed: 20, rate: 29, str: 20, wil: 26)
        {
            Hazard = HazardRating.HellRat;
            Img = Content.GetImage("hellrat");

            AI = new Aggressive(this, sightRange: 5, aggression: 0.33);
            AddSkill(new Envenom(), true);
            AddSkill(new Fireball(), true);

            MasterBonus = new MasteryBonus(health: 0, str: 0, agi: 1, con: 0, mag: 1, wil: 0);
        }
    }

    /// <summary>
    /// As a struct, a MasteryBonus is copied on assignment, so changing a field of a copy leaves
    /// the original's six values as they were.
    /// </summary>
    public struct MasteryBonus
    {
        public int Health;
        public int Str;
        public int Agi;
        public int Con;
        public int Mag;
        public int Wil;

        public MasteryBonus(int health, int str, int agi, int con, int mag, int wil)
        {
            Health = health;
            Str = str;
            Agi = agi;
            Con = con;
            Mag = mag;
            Wil = wil;
        }

        /// <summary>
        /// The read-only indexer maps 0 to 5 to Health, Str, Agi, Con, Mag and Wil, in constructor
        /// order, so callers can loop over the stats. For example, Balrog's bonus[0] is 9 and
        /// bonus[5] is 3.
        /// </summary>
        public int this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return Health;
                    case 1: return Str;
                    case 2: return Agi;
                    case 3: return Con;
                    case 4: return Mag;
                    case 5: return Wil;
                    default:
                        // Any index outside 0 to 5, negatives included, throws instead of
                        // returning a default.
                        throw new IndexOutOfRangeException();
                }
            }
        }
    }

    public class PlagueRat : Mobile
    {
        public PlagueRat(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 5, def: 6, speed: 1, rate: 1, str: 1, wil: 2)
        {
            Hazard = HazardRating.PlagueRat;
            Img = Content.GetImage("rat");

            AI = new Passive(this);
            AddSkill(new Envenom(), true);

            MasterBonus = new MasteryBonus(health: 0, str: 1, agi: 1, con: 1, mag: 0, wil: 0);
        }
    }

    /// <summary>
    /// Ratings are distinct ints from 1 to 28. Both lookups below treat every public const int in
    /// this class as a rating, so a constant added here appears in Get and SortedHazardRatings
    /// without further code.
    /// </summary>
    public static class HazardRating
    {
        public const int PlagueRat   = 1;
        public const int VampireBat  = 2;
        public const int Skeleton    = 3;
        public const int Mortipede   = 4;
        public const int Ghost       = 5;
        public const int Sorceror    = 6;
        public const int Minotaur    = 7;
        public const int HellRat     = 8;
        public const int EtherBat    = 10;
        public const int Bones       = 12;
        public const int RotWorm     = 14;
        public const int HungryGhost = 16;
        public const int Liche       = 18;
        public const int Megataur    = 20;
        public const int Balrog      = 28;

        /// <summary>
        /// Filled once by the static constructor and keyed by constant name. Being private and not
        /// const, this field itself is excluded from the reflection filter.
        /// </summary>
        private static Dictionary<string, int> hazardRatings = new Dictionary<string, int>();
        static HazardRating()
        {
            // Only public static fields are fetched. IsLiteral && !IsInitOnly then keeps
            // compile-time constants and drops static readonly fields. Each value is unboxed with
            // an int cast, so the filter relies on every public constant here being an int.
            FieldInfo[] flds = typeof(HazardRating).GetFields(BindingFlags.Static | BindingFlags.Public);
        
            foreach (var entry in from f in flds
                                  where f.IsLiteral && !f.IsInitOnly
                                  orderby (int)f.GetValue(null)
                                  select new KeyValuePair<string, int>(f.Name, (int)f.GetValue(null)))
            {
                // Assigning through the indexer rather than Add means a repeated key would
                // overwrite instead of throwing.
                hazardRatings[entry.Key] = entry.Value;
            }
        }

        /// <summary>
        /// Lookup uses the exact, case-sensitive constant name. Get("Liche") returns 18, and an
        /// unknown name makes the Dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public static int Get(string name)
        {
            return hazardRatings[name];
        }

        /// <summary>
        /// A lazily built cache. The first call runs the reflection, and every later call returns
        /// that same list instance.
        /// </summary>
        private static List<KeyValuePair<string, int>> sortedHazardRatings;
        public static IEnumerable<KeyValuePair<string, int>> SortedHazardRatings()
        {
            if (sortedHazardRatings != null)
                return sortedHazardRatings;

            sortedHazardRatings = new List<KeyValuePair<string, int>>();
            FieldInfo[] flds = typeof(HazardRating).GetFields(BindingFlags.Static | BindingFlags.Public);

            // Entries are sorted ascending by rating, so the list starts with ("PlagueRat", 1) and
            // ends with ("Balrog", 28).
            sortedHazardRatings.AddRange(from f in flds
                                  where f.IsLiteral && !f.IsInitOnly
                                  orderby (int)f.GetValue(null)
                                  select new KeyValuePair<string, int>(f.Name, (int)f.GetValue(null)));

            return sortedHazardRatings;
        }
    }

    /// <summary>
    /// Imp sets no Hazard, AI, skills or MasterBonus, so those keep whatever Mobile leaves them. It
    /// also has no constant in HazardRating.
    /// </summary>
    public class Imp : Mobile
    {
        public Imp(int x, int y, int? id = null) : base(
            x: x, y: y, id: id, damage: 20, def: 4, speed: 2, rate: 1, str: 2, wil: 3)
        {
            Img = Content.GetImage("imp");
            // Assigned after the base constructor has run, so this replaces any Health value the
            // base derived from the stats above.
            Health = 1;
        }
    }
}
