/*
 * Extends IDescriptor with item data: inventory graphic, drop sound, item type, equipment slot,
 * tooltip text and stats category.
 */
using MidBoss.Graphics;
using MidBoss.Graphics.Sprites;
using Microsoft.Xna.Framework.Graphics;
using System;
using MidBoss.Items;

namespace MidBoss.Entities
{
    public interface IItemDescriptor : IDescriptor
    {
        String InventoryGraphicsResource { get; }
        
        String DropSoundResource { get; }
        
        ItemType ItemType { get; }
        EquipmentSlot EquipmentSlot { get; }
        

        String ToolTipInfo { get; }

        String StatsCategory { get; }
    }
}
