/*
 * Replay callback carrying settings, equipment, inventory, upgrades, forms, the newGamePlus flag
 * and its boost.
 */
using System;
using MidBoss.Items;
using MidBoss.PC;
using System.Collections.Generic;

namespace MidBoss.GUI
{
    public delegate void ReplayHandler(GameSettings settings, Equipment equipment, Inventory inventory, List<IItem> upgrades, List<Form> forms, Boolean newGamePlus, Int32 ngPlusBoost);
}
