/*
 * Binds the icon to the god looked up by the name "Ravinder", tagged Spawnable as "Icon of
 * Occultism".
 */
using MidBoss.Environments.Gods;

namespace MidBoss.Items.Icons {
    [Spawnable("Icon of Occultism")]
    public class RavinderIcon : BaseIcon {
        public override God God => God.FromName("Ravinder");

        public RavinderIcon(long? id = null) : base(id) {
        }
    }
}
