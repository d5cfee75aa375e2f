/*
 * Consumable icon tied to one god: using it calls that god's Curse, Minor or Major effect, updates
 * player statistics when the user is the player, plays a sound and starts a ShrineEmitter before
 * handing off to the base OnUse. The isMinor flag drives rarity (Rare or Epic), cost (30 or 50),
 * name prefix, sprite names and tooltip, and is saved to and loaded from XML as the "minor"
 * attribute. Subclasses supply only the God; a thrown icon creates an IconAttack and breaks with a
 * shatter sound.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xml;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Environments.Gods;
using MidBoss.Graphics;
using MidBoss.Items.Equipment;
using System;
using System.Xml.Linq;

namespace MidBoss.Items.Icons {
    public abstract class BaseIcon : Consumable {
        public abstract God God { get; }
        private bool isMinor;

        public override ItemWeight Weight => ItemWeight.Light;
        public override bool SpecialThrowEffect => true;
        public override bool BreaksOnThrow => true;
        public override ItemRarity BaseRarity {
            get {
                return isMinor ? ItemRarity.Rare : ItemRarity.Epic;
            }
        }
        public override string StatsCategory => null;

        /// <summary>
        /// isMinor starts false here, so BaseRarity reads Epic until the IsMinor setter runs and
        /// rewrites the name prefix and rarity.
        /// </summary>
        public BaseIcon(long? id = null) : base(id) {
            CustomName = "Minor " + Name;
        }

		public override BaseAttack CreateThrownAttack(IMobile source, IAttackable target, Func<IItem> item)
			=> new IconAttack(source, target, item);

		protected override void Break() {
            // This item uses the generic shatter sound on break
            base.Break();

            Sound sound = Resources.GetSound("sound_shatter_other");

            sound?.Play();
        }

		public override void OnUse(IMobile mobile, ItemUsedHandler onUsed) {
            OnUse(mobile, onUsed, false);
        }

        /// <summary>
        /// A null mobile or God returns before base.OnUse, so onUsed is not passed on; every other
        /// path starts the shrine effect and then calls base.OnUse. Statistics change only when the
        /// mobile is the player and Engine.Player and its Stats exist.
        /// </summary>
        public void OnUse(IMobile mobile, ItemUsedHandler onUsed, bool curse) {
            if (mobile == null || God == null) {
                return;
            }

            if (curse) {
                God.Curse(mobile);
                if (mobile.IsPlayer && Engine.Player != null && Engine.Player.Stats != null) {
                    Engine.Player.Stats.IncrementCursesCount();
                }
                Sound curseSound = Resources.GetSound("sound_evil_whisper");
                curseSound?.Play();
            } else {
                if (isMinor) {
                    God.Minor(mobile);
                    if (mobile.IsPlayer && Engine.Player != null && Engine.Player.Stats != null) {
                        Engine.Player.Stats.IncrementMinorBlessingCount();
                    }
                } else {
                    God.Major(mobile);
                    if (mobile.IsPlayer && Engine.Player != null && Engine.Player.Stats != null) {
                        Engine.Player.Stats.IncrementMajorBlessingCount();
                        Engine.Player.Stats.SetMajorBlessingByGod(God.Name);
                    }
                }
                Sound blessingSound = Resources.GetSound("sound_blessing");
                blessingSound?.Play();
            }
            ShrineEmitter shrineEmitter = new ShrineEmitter(mobile, God);
            shrineEmitter.Start();
            base.OnUse(mobile, onUsed);
        }

        /// <summary>
        /// With God "Devyn" and IsMinor false this yields "item_map_icon_devyn_major".
        /// </summary>
        public override string GraphicsResource => $"item_map_icon_{God.Name.ToLowerInvariant()}_{(IsMinor ? "minor" : "major")}";
        public override string InventoryGraphicsResource => $"item_inv_icon_{God.Name.ToLowerInvariant()}_{(IsMinor ? "minor" : "major")}";
        public override string ToolTipInfo => $"Using this will cause {God.Name} to bestow a {(isMinor ? "minor" : "major")} blessing upon you.";

        protected override void SaveToXml(XElement xml) {
            base.SaveToXml(xml);

            xml.Add(new XAttribute("minor", isMinor));
        }

        /// <summary>
        /// IsMinor is set before base loading, and a missing "minor" attribute defaults to true;
        /// whatever base.LoadFromXml assigns lands after the setter's name and rarity changes.
        /// </summary>
        protected override void LoadFromXml(XElement xml) {
            IsMinor = XElementIntegralAttributeToValue.AttributeToBool(xml, "minor", true);
            base.LoadFromXml(xml);
        }

        public override int CalculateCost(bool obfuscated) {
            return isMinor ? 30 : 50;
        }

        public override int CalculateNonCursedCost(bool obfuscated) {
            return CalculateCost(obfuscated);
        }

        /// <summary>
        /// Setting this nulls Sprite and reloads InventorySprite, since both resource names embed
        /// "minor" or "major"; the name becomes "Minor X" or "Major X", and RarityCategory becomes
        /// Rare or Epic.
        /// </summary>
        public bool IsMinor {
            get {
                return isMinor;
            }
            set {
                isMinor = value;
                // Clear sprites to force reloads
                Sprite = null;
                if (!InventoryGraphicsResource.IsNullOrEmpty()) {
                    InventorySprite = Resources.GetSprite(InventoryGraphicsResource);
                }
                CustomName = (isMinor ? "Minor " : "Major ") + Name;
                RarityCategory = BaseRarity;
            }
        }
    }
}
