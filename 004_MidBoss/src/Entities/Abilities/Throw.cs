/*
 * Throws the item held in the Item property at a target area. A throw animation runs first and is
 * chained to an area attack built from one thrown attack per point. The attacks read the flying
 * item lazily through the animation's GetItem, and the animation's finish cancels the attack if no
 * item was produced. When the area attack ends without being cancelled, ReturnItem destroys the
 * item, puts it back in the thrower's equipment slot or inventory, or drops it at the thrower's
 * feet. Item is cleared afterwards, so a caller must set Item again before each throw.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Items;
using MidBoss.Combat;
using MidBoss.GUI;
using MidBoss.Entities.StatusEffects;
using MidBoss.Attributes;
using MidBoss.Graphics;
using MidBoss.Environments;
using MidBoss.Entities.Special;
#endregion

namespace MidBoss.Entities.Abilities
{
	[Ability, WildMagic(false)]
	public class Throw : Ability
	{
        
		#region Constructors

		public Throw(IMobile owner)
			: base(owner, "Throw", "abilityicon_throw", false, false, true, 3, 3, 0, false, false, true, true, true, true, 0, true, false, false, false, false, true)
		{
		}

		#endregion
        
		#region Methods

		public override bool TargetAoE(Point target, IMobile source, IEnumerable<Point> area)
		{
			// Without an assigned item there is nothing to throw, so targeting fails and nothing
			// is queued.
			if (Item == null)
				return false;

			if (source != null && source.World != null)
			{
				Tile dest = source.World[target.X, target.Y];
				// A blocking static object that cannot be attacked makes the tile an illegal
				// landing spot; blocking objects that can be attacked stay valid targets.
				foreach (var entity in dest.Entities)
				{
					var obj = entity as IStaticObject;

					// Can't throw there!
					if (obj != null && obj.BlocksMovement && !(obj is IAttackable))
						return false;
				}
			}

			var points = area.ToList();

			// Animation and attack
			var action = new AnimationAction(source, new ThrowAnimation(source, target, Item));
			// The attacks keep this delegate instead of the item itself, so they use whatever item
			// the animation actually launched.
			Func<IItem> getItem = ((ThrowAnimation)action.Animation).GetItem;
			var aoe = new ThrowAoE(source, AoEAttack.GetAttacks(source, false, points, (s, t) =>
				{
					// Items with SpecialThrowEffect build their own attack type; any other item
					// uses a plain ThrowAttack.
					BaseAttack thrown = Item.SpecialThrowEffect ? Item.CreateThrownAttack(s, t, getItem) : new ThrowAttack(s, t, getItem);
					thrown._IsNext = true;
					return thrown;
				}).OrderBy(attack => (attack.Target.Position.ToVector2() - target.ToVector2()).Length()).ToList());

			// The equip state and slot are recorded before the throw so a returning item can be
			// put back into the same slot later.
			bool isEquipped = source != null && source.IsPlayer && Engine.Player != null && Engine.Player.Equipment != null && Engine.Player.Equipment.Contains(Item);
			int equipSlot = isEquipped ? Engine.Player.Equipment.IndexOf(Item) : 0;
			
			// Chaining the area attack as the animation's Next makes it run once the animation
			// ends, not as a separate queue entry.
			action.Next = aoe;
			action.OnFinish += a =>
				{
					// If dropping failed, the throw animation was cancelled: cancel the attack too.
					if (getItem() == null)
						aoe.Cancel();
				};
			aoe.OnStart += a => Started(aoe, source);
			// Item is cleared whether or not the attack was cancelled, but the item is returned
			// only after an attack that was not cancelled.
			aoe.OnFinish += a =>
				{
					if (!a.Cancelled)
						ReturnItem(getItem(), source, isEquipped, equipSlot);

					Item = null;
				};
			ActiveActions.AddToQueue(action);

			return true;
		}

		/// <summary>
		/// Items that neither break nor return are left alone here.
		/// </summary>
		void ReturnItem(IItem itm, IMobile source, bool isEquipped, int equipSlot)
		{
            itm.HideLabel = false;

            if (itm.BreaksOnThrow)
                itm.Despawn();
            else if (itm.Returning)
			{
                // return to owner
                if (source.IsPlayer)
                {
                    if (Engine.Player != null)
                    {
                        var win = Engine.GUI.Widgets
                            .Where(w => w is EquipWindow)
                            .Select(w => (EquipWindow)w)
                            .FirstOrDefault();

                        bool picked = false;

                        if (isEquipped)
                        {
                            if (Engine.Player.Equipment != null && Engine.Player.Equipment.CanEquip(itm, Engine.Player.Inventory.FreeSlots))
                            {
                                // EquipToSlot returns whatever it pushed out of the slot. Each
                                // pushed-out item goes to the inventory, or is dropped at the
                                // player's position if the inventory is full.
                                var dropped = Engine.Player.Equipment.EquipToSlot(itm, equipSlot);

                                foreach (var item in dropped)
                                {
                                    if (!Engine.Player.Inventory.Add(item))
                                    {
                                        // If the item doesn't fit, drop it on the ground where the player is
                                        item.SetPosition(Engine.Player.Mobile.Position, false, false);
                                        Spawner.AddEntityToLevel(item, Engine.Player.Mobile.World);
                                        MidBoss.Items.Item.DropItem(item);
                                    }
                                }

                                // Once the item is equipped or stored it is taken out of the level
                                // so it does not also lie on the ground.
                                if (itm.World != null)
                                    itm.World.RemoveEntity(itm);

                                picked = true;
                            }
                        }
                        else if (Engine.Player.Inventory != null && Engine.Player.Inventory.Add(itm))
                        {
                            if (itm.World != null)
                                itm.World.RemoveEntity(itm);

                            picked = true;
                        }

                        win.UpdateItems();

                        // If the item could not be equipped or stored, it is put into a world if
                        // it has none, moved under the player and dropped.
                        if (!picked)
                        {
                            if (itm.World == null)
                                (source.World ?? Engine.Player.Mobile.World).RegisterEntity(itm, true);

                            itm.SetPosition(Engine.Player.Mobile.Position, false, false);
                            MidBoss.Items.Item.DropItem(itm);
                        }
                    }
                }
                else
                {
                    bool picked = false;
                    var ninv = source as IMonsterInventory;

                    // Only monsters that implement IMonsterInventory can take the item back; any
                    // other source has it dropped at its position.
                    if (ninv != null && ninv.Inventory != null && ninv.Inventory.Add(itm))
                    {
                        if (itm.World != null)
                            itm.World.RemoveEntity(itm);

                        picked = true;
                    }

                    if (!picked)
                    {
                        if (itm.World == null)
                            (source.World ?? Engine.Player.Mobile.World).RegisterEntity(itm, true);

                        itm.SetPosition(source.Position, false, false);
                        MidBoss.Items.Item.DropItem(itm);
                    }
                }
			}
		}

		/// <summary>
		/// The area attack is cancelled if the thrower died or vanished while the animation played.
		/// </summary>
		void Started(AoEAttack attack, IMobile source)
		{
			if (source == null || source.IsDead)
			{
				attack.Cancel();
				return;
			}

			attack.Resolve();
		}

		protected override string GetDesc()
		{
			return string.Format("Throw an item from your inventory with a 20% penalty to accuracy, dealing damage if it hits. Range increases by one tile from {0} at 20 Strength, and again at 35 Strength.", base.Range);
		}

		#endregion
        
		#region Properties

		public override int GetMinDamage()
		{
			return 0;
		}

		public override int GetMaxDamage()
		{
			return 0;
		}

		public override string GetDamageType()
		{
			return BaseAttack.DamageTypeToString(DamageType.Physical, true);
		}

		public override string CardText
		{
			get { return "Flinging things around"; }
		}
        
		public override int Area
		{
			get
			{
				// The area grows by one only when the player has the Alchemist's Manual bonus and
				// the thrown item is a special-effect potion or holy water. This check reads
				// Engine.Player, whoever the owner is.
				var amp = Engine.Player.HasUniqueBonus(UniqueBonusType.AlchemistsManual) && Item != null && Item.SpecialThrowEffect &&
					(Item is MidBoss.Items.Potions.BasePotion || Item is HolyWater);
				return base.Area + (amp ? 1 : 0);
			}
		}
        
		public override int Range
		{
			get
			{
                if (Engine.Player != null && Engine.Player.Mobile != null)
                {
                    // Example: with a base range of 3, Strength 25 gives 4 and Strength 35 or more
                    // gives 5. Without a player mobile the base range is used.
                    if (Engine.Player.Mobile.Strength >= 35) // 35 Str give +2 range
                        return base.Range + 2;
                    else if (Engine.Player.Mobile.Strength >= 20) // 20 Str give +1 range
                        return base.Range + 1;
                }

                return base.Range;
			}
		}

		/// <summary>
		/// Set before targeting and cleared when the area attack finishes.
		/// </summary>
		public IItem Item { get; set; }

		#endregion
	}
}
