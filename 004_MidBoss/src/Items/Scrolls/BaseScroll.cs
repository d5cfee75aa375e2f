/*
 * Abstract base for scroll items that supplies the shared map and inventory graphics, drop sound
 * and stats category. Its constructor marks every scroll as a stack. It does not override use,
 * weight or cost.
 */
using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xml;

using TextureFontLib;

using MidBoss.Entities;
using MidBoss.Items.Potions;
using MidBoss.Items.Tomes;

namespace MidBoss.Items.Scrolls {
	public abstract class BaseScroll : Consumable {
		public override string GraphicsResource {
			get {
				return "item_map_scroll";
			}
		}

		public override string InventoryGraphicsResource {
			get {
				return "item_inv_scroll";
			}
		}

		public override string DropSoundResource {
			get {
				return "sound_drop_scroll";
			}
		}

		public override string StatsCategory {
			get {
				return "Scroll";
			}
		}

		public BaseScroll(long? id = null)
			: base(id) {
			IsStack = true;
		}
	}
}
