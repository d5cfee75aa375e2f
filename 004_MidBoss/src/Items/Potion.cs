/*
 * Potion appearance and identification state. The static Potion class maps a potion type to its
 * inventory label and its color, each first passed through an optional engine-wide type mapping.
 * PotionRandomizer holds a one-to-one mapping between sixteen potion types that Shuffle permutes,
 * and PotionKnowledge records which types are discovered. Both stateful classes cache their XML in
 * a dirty-flagged element that their changes invalidate, and both load by building a fresh
 * instance of the type named in the stored element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;

namespace MidBoss.Items
{
    /// <summary>
    /// Contains information about using potions in MidBoss
    /// </summary>
    public static class Potion
    {
        #region Inventory graphics names

        /// <summary>
        /// Gets the inventory graphics name for a potion type
        /// </summary>
        /// <param name="type">The potion type</param>
        /// <returns></returns>
        public static string GetInventoryGraphicsResource(PotionType type)
        {
            // When Engine.PotionLabels is set, the type is passed through it first, so the picture
            // shown belongs to the linked type; with no label map, the type's own label is used.
            type = Engine.PotionLabels != null ? Engine.PotionLabels[type] : type;
            // Each case returns its own label resource, and the numeric suffixes do not follow the
            // order of the cases. Types without a case, such as Harm and Custom, fall through to
            // the plain potion graphic.
            switch (type)
            {
                case PotionType.Health:
                    return "item_inv_potion_lbl0";
                case PotionType.Stamina:
                    return "item_inv_potion_lbl1";
                case PotionType.Mana:
                    return "item_inv_potion_lbl2";
                case PotionType.Poison:
                    return "item_inv_potion_lbl11";

                case PotionType.Cure:
                    return "item_inv_potion_lbl3";

                case PotionType.Damage:
                    return "item_inv_potion_lbl8";
                case PotionType.Stealth:
                    return "item_inv_potion_lbl4";

                case PotionType.Fatigue:
                    return "item_inv_potion_lbl9";
                case PotionType.Draining:
                    return "item_inv_potion_lbl10";
                case PotionType.Critical:
                    return "item_inv_potion_lbl5";
                case PotionType.Accurate:
                    return "item_inv_potion_lbl6";
                case PotionType.Marking:
                    return "item_inv_potion_lbl12";
                case PotionType.Speed:
                    return "item_inv_potion_lbl7";
                case PotionType.Slow:
                    return "item_inv_potion_lbl15";
                case PotionType.Blinding:
                    return "item_inv_potion_lbl14";
                case PotionType.Clumsy:
                    return "item_inv_potion_lbl13";
                default:
                    return "item_inv_potion";
            }
        }

        #endregion

        #region Color
        public static Color GetColor(PotionType type)
        {
            // Engine.PotionColors is a lookup separate from the label one, so a type's color link
            // can differ from its label link. A type with no registered color falls back to the
            // palette default instead of failing.
            type = Engine.PotionColors != null ? Engine.PotionColors[type] : type;
            if (Engine.Colors.PotionColors.HasColor(type))
                return Engine.Colors.PotionColors[type];
            else
                return Engine.Palette.DefaultColor;
        }
        #endregion
    }

    /// <summary>
    /// Identification knowledge about potions
    /// </summary>
    public class PotionKnowledge : IXSerializable<PotionKnowledge>
    {
        #region Constructors

        /// <summary>
        /// Creates new potion knowledge
        /// </summary>
        public PotionKnowledge()
        {
            discovered = new List<PotionType>();
            // Starting dirty makes the first ToXml build the element.
            isDirty = true;
        }

        #endregion

        #region Queries

        /// <summary>
        /// Gets or sets whether a potion is discovered
        /// </summary>
        /// <param name="type">The type</param>
        /// <returns></returns>
        public bool this[PotionType type]
        {
            // Linear search over the list; a type counts as discovered only while it is in the
            // list.
            get { return discovered.Contains(type); }
            set
            {
                // Adding is guarded, so a type never appears twice; setting false removes it, and
                // removing an absent type does nothing. The dirty flag is set even when nothing
                // changed, so the next ToXml rebuilds.
                if (value && !discovered.Contains(type))
                    discovered.Add(type);
                else if (!value)
                    discovered.Remove(type);

                isDirty = true;
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Sets all potion types except Harm to Discovered
        /// </summary>
        public void IdentifyAll()
        {
            // Walks every value of the enum, Custom included, so every type except Harm ends up in
            // the list.
            foreach (PotionType type in Enum.GetValues(typeof(PotionType)))
                if (type != PotionType.Harm)
                    this[type] = true;
        }

        #endregion

        #region File I/O

        /// <summary>
        /// Saves to xml
        /// </summary>
        /// <param name="name">The name</param>
        /// <returns></returns>
        public XElement ToXml(string name = null)
        {
            // The element is rebuilt only after a change; otherwise the same XElement instance is
            // returned again. The name argument is applied only during a rebuild, so a clean
            // object returns the element carrying the name from the earlier call.
            if (isDirty)
            {
                cachedXml = new XElement("PotionKnowledge");
                cachedXml.AddNameTo(name);
                cachedXml.AddAssemblyQualifiedName(this.GetType());
                cachedXml.Add(discovered.ToXml("discovered"));
                isDirty = false;
            }
            return cachedXml;
        }
        /// <summary>
        /// Loads from xml
        /// </summary>
        /// <param name="xml">The xml</param>
        /// <returns></returns>
        public PotionKnowledge FromXml(XElement xml)
        {
            // Builds a fresh instance from the type name stored in the element rather than filling
            // this one. Its constructor leaves it dirty, so its first ToXml serializes the loaded
            // list.
            PotionKnowledge r = (PotionKnowledge)TypeHelper.CreateInstance(xml.GetAssemblyQualifiedName());
            r.discovered = (List<PotionType>)new List<PotionType>().FromXml<PotionType>(xml.ElementByName("discovered"));
            return r;
        }
        /// <summary>
        /// Fills from xml rather than build a new object
        /// </summary>
        /// <param name="xml">The xml</param>
        /// <returns></returns>
        public object FillFromXml(XElement xml)
        {
            // Returns the new object from FromXml; this instance's list and cache are left as they
            // were.
            return FromXml(xml);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Gets the list of discovered potions
        /// </summary>
        private List<PotionType> discovered;

        #endregion

        #region XML caching

        /// <summary>
        /// Set by construction and by every use of the indexer setter; cleared once ToXml has
        /// rebuilt cachedXml.
        /// </summary>
        private bool isDirty;
        private XElement cachedXml;

        #endregion
    }

    /// <summary>
    /// Encapsulates potion randomizations
    /// </summary>
    public class PotionRandomizer : IXSerializable<PotionRandomizer>
    {
        #region Constructors

        /// <summary>
        /// Initializes a default randomizer
        /// </summary>
        public PotionRandomizer()
        {
            // Starts with every listed type linked to itself.
            Reset();
        }

        #endregion

        #region Queries

        /// <summary>
        /// Gets the link of a potion type
        /// </summary>
        /// <param name="type">The type</param>
        /// <returns></returns>
        public PotionType this[PotionType type] { get { return links[type]; } }

        #endregion

        #region Method

        /// <summary>
        /// Resets the links to their defaults
        /// </summary>
        public void Reset()
        {
            // Identity map over sixteen types. Harm and Custom are absent, so looking either one
            // up through the indexer throws KeyNotFoundException.
            links = new Dictionary<PotionType, PotionType>()
            {
                {PotionType.Health, PotionType.Health},
                {PotionType.Stamina, PotionType.Stamina},
                {PotionType.Mana, PotionType.Mana},
                {PotionType.Cure, PotionType.Cure},
                {PotionType.Stealth, PotionType.Stealth},
                {PotionType.Critical, PotionType.Critical},
                {PotionType.Accurate, PotionType.Accurate},
                {PotionType.Speed, PotionType.Speed},
                {PotionType.Damage, PotionType.Damage},
                {PotionType.Fatigue, PotionType.Fatigue},
                {PotionType.Draining, PotionType.Draining},
                {PotionType.Poison, PotionType.Poison},
                {PotionType.Marking, PotionType.Marking},
                {PotionType.Clumsy, PotionType.Clumsy},
                {PotionType.Blinding, PotionType.Blinding},
                {PotionType.Slow, PotionType.Slow},
            };
            isDirty = true;
        }
        /// <summary>
        /// Shuffles links
        /// </summary>
        /// <param name="random">The random number generator</param>
        public void Shuffle(Random random)
        {
            // Calling Reset first makes the values the sixteen distinct types again. Shuffling
            // them and assigning one per key then yields a permutation, with each type linked to
            // exactly one type and each used once. For example, if the shuffled list starts with
            // Mana and then Health, the first key links to Mana and the second to Health.
            Reset();
            List<PotionType> left = links.Keys.ToList();
            List<PotionType> right = links.Values.ToList();
            right.Shuffle(random);
            // Writing into links inside the loop is allowed because left is a separate list, and
            // only the values of existing keys change.
            for (int i = 0; i < left.Count; i++)
                links[left[i]] = right[i];

            isDirty = true;
        }

        #endregion
        #region File I/O
        /// <summary>
        /// Saves to xml
        /// </summary>
        /// <param name="name">The name</param>
        /// <returns></returns>
        public XElement ToXml(string name = null)
        {
            // Same caching as PotionKnowledge: the element is rebuilt only when dirty, and the
            // name is applied only on a rebuild.
            if (isDirty)
            {
                cachedXml = new XElement("PotionRandomizer");
                cachedXml.AddNameTo(name);
                cachedXml.AddAssemblyQualifiedName(this.GetType());
                cachedXml.Add(links.ToXml("links"));
                isDirty = false;
            }

            return cachedXml;
        }
        /// <summary>
        /// Loads from xml
        /// </summary>
        /// <param name="xml">The xml</param>
        /// <returns></returns>
        public PotionRandomizer FromXml(XElement xml)
        {
            // The new randomizer's constructor fills the identity map, which is then replaced
            // wholesale by the loaded links.
            PotionRandomizer r = (PotionRandomizer)TypeHelper.CreateInstance(xml.GetAssemblyQualifiedName());
            r.links = new Dictionary<PotionType, PotionType>().FromXml<PotionType, PotionType>(xml.ElementByName("links"));
            return r;
        }
        /// <summary>
        /// Fills from xml rather than build a new object
        /// </summary>
        /// <param name="xml">The xml</param>
        /// <returns></returns>
        public object FillFromXml(XElement xml)
        {
            // Marks this object dirty but returns the separate instance from FromXml; this
            // object's links are not replaced.
            isDirty = true;
            return FromXml(xml);
        }
        #endregion

        #region Fields

        #region Links

        /// <summary>
        /// Maps each potion type to its linked type, read through the indexer.
        /// </summary>
        private Dictionary<PotionType, PotionType> links;

        #endregion
        #endregion

        #region XML caching

        private bool isDirty;
        private XElement cachedXml;

        #endregion
    }
}
