/*
 * Contract for objects that are both static objects and attackables and can be destroyed, adding
 * loot tables, drop chance and limit, linking to other destructibles, trap and hazard-scale
 * values, a damage event and a break sound.
 */
using MidBoss.Items;
using Galsavel.Framework.Xml;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics.Sprites;
using System.Collections.Generic;
using System;

namespace MidBoss.Entities
{
    public interface IDestructibleObject : IStaticObject, IAttackable
    {
        /// <summary>
        /// playBreakSound is optional and defaults to true.
        /// </summary>
        void Destroy(bool playBreakSound = true);
        Boolean Destroyed { get; }
        
		Double DropChance { get; }
		Int32 MaxDrops { get; }

        Boolean Fixed { get; }

        LootTable LootTable { get; set; }
        LootTable GuaranteedLootTable { get; set; }

        void Link(IEnumerable<IDestructibleObject> objects);
        Boolean Trapped { get; }

        double MinHazardScale { get; }
        double MaxHazardScale { get; }

        event Action<IDestructibleObject, IMobile, IEnumerable<IEntity>> OnDamaged;

        String BreakSoundAsset { get; }
    }
}
