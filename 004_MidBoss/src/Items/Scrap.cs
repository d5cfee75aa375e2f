/*
 * Defines a stackable consumable with no use effect that cannot itself be scrapped, breaks when
 * thrown and has a fixed cost of 5. Most members are constant overrides. Break adds a shatter
 * sound after the base behaviour, and a static helper plays the equipment drop sound for outside
 * callers.
 */
using Galsavel;
using Galsavel.Framework.Xna.Audio;

namespace MidBoss.Items {
	[Spawnable("Scrap")]
	public class Scrap : Consumable {
		public override string GraphicsResource {
			get {
				return "item_map_scrap";
			}
		}

		public override string InventoryGraphicsResource {
			get {
				return "item_inv_scrap";
			}
		}

		public override string DropSoundResource {
			get {
				return "sound_drop_equipment";
			}
		}

		public override string StatsCategory {
			get {
				return "Scrap";
			}
		}

		public override string ToolTipInfo {
			get {
				return "Created by salvaging items.";
			}
		}

		public override bool CanScrap {
			get {
				return false;
			}
		}

		public override ItemWeight Weight {
			get {
				return ItemWeight.Medium;
			}
		}

        public override bool BreaksOnThrow {
            get {
                return true;
            }
        }

		public Scrap(long? id = null)
			: base(id) {
			IsStack = true;
		}

        protected override void Break() {
            base.Break();
            // The sound is looked up by name and played only when the lookup returns something, so
            // a missing resource does not throw here.
            Sound sound = Resources.GetSound("sound_shatter_other");
            if (sound != null) sound.Play();
        }

		public static void PlayScrapSound() {
			Sound sound = Resources.GetSound("sound_drop_equipment");
			if (sound != null) {
				sound.Play();
			}
		}

		/// <summary>
		/// Both cost methods ignore their flag and return 5, so the cursed and non-cursed costs are
		/// always equal.
		/// </summary>
		public override int CalculateCost(bool obfuscated) {
			return 5;
		}
		public override int CalculateNonCursedCost(bool obfuscated) {
			return 5;
		}

		/// <summary>
		/// Empty, so using scrap does nothing and onUsed is never invoked.
		/// </summary>
		public override void OnUse(Entities.IMobile mobile, ItemUsedHandler onUsed) {
		}

		protected override void _SetToolTip(Galsavel.Framework.Xna.GUI.ToolTip toolTip, bool hideCharges, bool isComparedItem, IItem[] compareTo, ref string title, ref string text) {
			base._SetToolTip(toolTip, hideCharges, isComparedItem, compareTo, ref title, ref text);

			// The base call still fills in the title, but the text it built is replaced by the
			// fixed ToolTipInfo string.
			text = ToolTipInfo;
		}
	}
}
