/*
 * Binds the icon to the god looked up by the name "Devyn", tagged Spawnable as "Icon of Aether".
 */
using MidBoss.Environments.Gods;

namespace MidBoss.Items.Icons {
    [Spawnable("Icon of Aether")]
    public class DevynIcon : BaseIcon {
        public override God God => God.FromName("Devyn");

        public DevynIcon(long? id = null) : base(id) {
        }
    }
}
