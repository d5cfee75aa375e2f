/*
 * Shared base for CGA-style retro potions. It fixes the bottle description and draws a random high
 * or low intensity flag at construction. The flag is saved and restored with the item's XML, and
 * subclasses such as CGA41Potion fold it into their retro mode string, so one class yields two
 * modes.
 */
using System;
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using System.Xml.Linq;
using MidBoss.GUI;
using TextureFontLib;

namespace MidBoss.Items.Potions.Retro
{
    public abstract class CGAPotion : RetroPotion
    {
        #region Properties

        /// <summary>
        /// Gets the description of the potion
        /// </summary>
        public override string PotionDesc
        {
            get
            {
                return "Says 'CGA' on the bottom.";
            }
        }

        public bool HighIntensity
        {
            get
            {
                return highIntensity;
            }
            set
            {
                highIntensity = value;
            }
        }
        protected bool highIntensity;
        #endregion

        #region Constructors

        public CGAPotion(long? id = null) : base(id)
        {
            // NextDouble returns values in [0, 1), so only draws above 0.5 give high intensity,
            // roughly half the time.
            highIntensity = Random.NextDouble() > 0.5;
        }

        #endregion

        #region XML caching

        protected override void SaveToXml(XElement xml)
        {
            // Written before the base class adds its own elements; LoadFromXml reads it back by
            // name.
            xml.Add(highIntensity.ToXml("highIntensity"));
            base.SaveToXml(xml);
        }

        protected override void LoadFromXml(XElement xml)
        {
            // Any failure, such as a missing element, is swallowed, and the flag keeps the value
            // drawn in the constructor.
            try { highIntensity = xml.ElementByName("highIntensity").ToBool(); }
            catch { }
            base.LoadFromXml(xml);
        }
        #endregion
    }
    #region Retro CGA 4-1 potion
    [Spawnable("CGA 4-1 Potion")]
    public class CGA41Potion : CGAPotion
    {
        #region Constructors

        public CGA41Potion(long? id = null) : base(id) { }

        #endregion

        #region Properties

        public override string InventoryGraphicsResource
        {
            get { return "item_inv_retro_cga41"; }
        }
        public override string GraphicsResource
        {
            get
            {
                return "item_map_retro_cga41";
            }
        }
        public override string RetroMode
        {
            // Yields "CGA Mode 4-1 Hi" or "CGA Mode 4-1 Lo", depending on the flag.
            get { return "CGA Mode " + "4-1" + (highIntensity ? " Hi" : " Lo"); }
        }
        #endregion
    }
    #endregion
}
