/*
 * Binds the icon to the god looked up by the name "Stack", tagged Spawnable as "Icon of
 * Fabrication"; the collections import is unused.
 */
using System.Collections.Generic;
using MidBoss.Environments.Gods;

namespace MidBoss.Items.Icons {
    [Spawnable("Icon of Fabrication")]
    public class StackIcon : BaseIcon {
        public override God God => God.FromName("Stack");

        public StackIcon(long? id = null) : base(id) {
        }
    }
}
