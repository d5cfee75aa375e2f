/*
 * Binds the icon to the god looked up by the name "Trask", tagged Spawnable as "Icon of Growth".
 */
using MidBoss.Environments.Gods;

namespace MidBoss.Items.Icons {
    [Spawnable("Icon of Growth")]
    public class TraskIcon : BaseIcon {
        public override God God => God.FromName("Trask");

        public TraskIcon(long? id = null) : base(id) {
        }
    }
}
