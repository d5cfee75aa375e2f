/*
 * Decides, on an AI turn, whether a mob uses one of its abilities, a tome or a potion, and then
 * carries that use out. The constructor chains an aggro check, a line-of-sight check, a random
 * cast roll, PickAbility and UseAbility. PickAbility chooses between defensive options
 * (self-targeted abilities, toggles, potions, self-targeted tomes) and offensive ones, then stores
 * the choice in shared fields. UseAbility must run after it, because it reads those fields and
 * then spends tome charges. Potions are used at once inside PickAbility rather than through
 * UseAbility.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Galsavel.Framework;
using Galsavel.Framework.AI;
using Galsavel.Framework.IO;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.GUI;
using MidBoss.Items;
using MidBoss.Items.Potions;
using MidBoss.Items.Tomes;
using MidBoss.Entities.Special;

namespace MidBoss.Entities.AI
{
    /// <summary>
    /// Behaviour node whose children share the fields below, so the order they are added in is the
    /// order of work.
    /// </summary>
    public class AttemptAbility : SelectorSequence
    {
	#region Variables

	/// <summary>
	/// Tome that supplies the chosen ability; null when the ability belongs to the mob itself or a
	/// potion was chosen.
	/// </summary>
	private IAbilityOwner abilityOwner;
	private Ability ability;
	/// <summary>
	/// True when PickAbility settled on a defensive option, which makes UseAbility target the mob
	/// itself.
	/// </summary>
	private bool defensiveCast;

	#endregion

        #region Constructors

        /// <summary>
        /// PickAbility must come before UseAbility, since UseAbility has nothing to cast until the
        /// fields are filled.
        /// </summary>
        public AttemptAbility()
        {
            // Check if the Mobile has an aggro target
            Add(new NodeCondition(AggroCheck));

            // Check if the Mobile has line of sight to it's target
            Add(new ConditionLineOfSight(false, true));

            // Determine if the Mobile should cast
            Add(new NodeCondition(CheckCastChance));

            // Choose an Ability to use
            BaseNode action = new ActionSimple(PickAbility);
            Add(action);

            // Use the chosen Ability
            action = new ActionSimple(UseAbility);
            Add(action);
        }

        #endregion

	#region Conditions
	
	/// <summary>
	/// Check if the Mobile has an aggro target
	/// </summary>
	private bool AggroCheck()
	{
	    return Mobile != null && Mobile.Target != null;
	}

	/// <summary>
	/// Determine if the Mobile should try to use an Ability
	/// </summary>
	private bool CheckCastChance()
	{
	    if (Mobile == null)
		return false;

	    // Passes when the roll is at or under CastChance; with CastChance 0.25, a roll of 0.2
	    // casts and 0.3 does not.
	    return Mobile.Random.NextDouble() <= Mobile.CastChance;
	}

	#endregion

	#region Actions

	/// <summary>
	/// Choose an Ability to use
	/// </summary>
	public NodeState PickAbility()
	{
	    // These locals sit outside the try so the catch block can log how far the pick got,
	    // including each potion step flag.
	    List<object> options = null;
	    IMonsterInventory inventoryMob = null;
	    List<IItem> itm = null;
	    object obj = null;
	    bool usedPotion = false;
	    bool removedPotion = false;
	    bool wrotePotionMessage = false;
	    bool despawnedPotion = false;

	    try
	    {
		// Only run if the Mobile has a target
		if (Mobile != null && Mobile.Target != null)
		{
		    options = new List<object>();
		    IMobile target = Mobile.Target;
		
		    // Check if the Mobile has been attacked
		    bool defensive = false;
		    if (Mobile.AttackedTarget)
		    {
			// A mob that was attacked while not aggro always goes defensive; an aggro one does so
			// only when the DefensiveCastChance roll passes.
			defensive = (!Mobile.Aggro || Mobile.Random.NextDouble() <= Mobile.DefensiveCastChance);
		    }

		    // Get any defensive Abilities
		    if (defensive)
		    {
			foreach (Ability ability in Mobile.Abilities)
			{
			    // Defensive candidates are castable self-targeted abilities, or toggle passives
			    // that are currently off.
			    if (ability.Targeted && ability.NpcCanUse && ability.TargetSelf && Mobile.CanCast(ability))
				options.Add(ability);
			    else if (ability.Passive && ability.Toggle && !ability.ToggledOn && ability.NpcCanUse && Mobile.CanCast(ability))
				options.Add(ability);
			}
		    }

		    // Get all Potions and Tomes with Abilities
		    inventoryMob = Mobile as IMonsterInventory;
		    bool items = (inventoryMob != null && inventoryMob.CanUseItems);
		    if (items)
		    {
			// Kept only so the catch block can list the non-null inventory items.
			itm = inventoryMob.Inventory.Where(item => item != null).ToList();
		    
			if (defensive)
			{
			    foreach (IItem item in inventoryMob.Inventory)
			    {
				Consumable cons = item as Consumable;
				if (cons != null && cons.MobCanUse)
				{
				    if (item is BasePotion)
				    {
					BasePotion potion = (BasePotion)item;
					if (ShouldUsePotion(potion))
					    options.Add(potion);
				    }
				    else if (item is Tome)
				    {
					Tome tome = (Tome)item;
					Ability tomeAbility = tome.Ability;
					if (tomeAbility.Targeted && tomeAbility.NpcCanUse && tomeAbility.TargetSelf)
					    options.Add(tome);
				    }
				}
			    }
			}
		    }
		
		    // Get offensive abilities if there are no defensive ones available
		    if (!defensive || options.Count == 0)
		    {
			// Also reached when defensive was chosen but nothing qualified, so the mob falls back
			// to attacking and no tomes are skipped below.
			defensive = false;
		    
			foreach (Ability ability in Mobile.Abilities)
			{
			    if (CanUseAttackAbility(ability, target, true))
				options.Add(ability);
			}
		    }
		
		    // Add Tomes if there are no defenive Abilities available
		    if (items && !defensive)
		    {
			foreach (IItem item in inventoryMob.Inventory)
			{
			    Consumable cons = item as Consumable;
			    if (cons != null && cons.MobCanUse && item is Tome)
			    {
				Tome tome = (Tome)item;
				Ability tomeAbility = tome.Ability;
				if (CanUseAttackAbility(tomeAbility, target, false))
				    options.Add(tome);
			    }
			}
		    }
		
		    // Mark the option as a defensive cast, if we chose one
		    defensiveCast = defensive;

		    // Chose one option at random
		    if (options.Count > 0)
		    {
			// A negative ItemUseChance turns off the category roll, and every gathered option then
			// has an equal chance.
			if (items && inventoryMob.ItemUseChance >= 0)
			{
			    // When this roll passes, abilities are skipped and potions or tomes are chosen
			    // instead. With ItemUseChance 0.3, a roll of 0.5 picks abilities if any exist.
			    bool castAbility = (Mobile.Random.NextDouble() < inventoryMob.ItemUseChance);

			    var abilities = options.Where(a => a is Ability);
			    var potions = options.Where(a => a is BasePotion);
			    var tomes = options.Where(a => a is Tome);

			    IEnumerable<object> tmp;
			    if (!castAbility && abilities.Count() > 0)
				tmp = abilities;
			    else if (Mobile.Random.NextDouble() < inventoryMob.PotionUseChance && potions.Count() > 0)
				tmp = potions;
			    else
				tmp = tomes;

			    var lst = tmp.ToList();
			    // The chosen category can be empty, for example tomes when only abilities and
			    // potions were gathered, and then this turn gives up.
			    if (lst.Count == 0)
				return NodeState.Failure;
			
			    obj = lst[Mobile.Random.Next(lst.Count)];
			}
			else
			{
			    obj = options[Mobile.Random.Next(options.Count)];
			}

			// An ability that ShouldNpcUse rejects falls through to the Failure at the end.
			if (obj is Ability)
			{
			    ability = (Ability)obj;
			    abilityOwner = null;

			    if (ability.ShouldNpcUse(target))
				return NodeState.Success;
			}
			else if (obj is Tome)
			{
			    Tome tome = (Tome)obj;
			    abilityOwner = tome;
			    ability = tome.Ability;

			    if (ability != null)
			    {
				// The tome's ability is given the mob as owner before ShouldNpcUse judges it, so
				// its checks run against this mob.
				ability.Owner = Mobile;
			    
				if (ability.ShouldNpcUse(target))
				    return NodeState.Success;
			    }
			}
			else if (obj is BasePotion)
			{
			    ability = null;
			    abilityOwner = null;
			    BasePotion potion = (BasePotion)obj;
			
			    // The potion is spent here and ability is left null, so the UseAbility node that
			    // follows returns Failure for this pick.
			    if (potion.OnUse(Mobile))
			    {
				usedPotion = true;

				// Remove the Potion from the Mobile's inventory
				if (inventoryMob != null && inventoryMob.Inventory != null)
				    inventoryMob.Inventory.Remove(potion);
				removedPotion = true;
				
				// Indicate that the Mobile used the Potion
				GameLog.Write(Engine.Colors.DetrimentalLog, Entity.FormatName(Mobile) + " used a " + potion.DisplayName.ToLowerInvariant() + ".");
				wrotePotionMessage = true;
				
				// Take a turn if the potion was consumable
				if (potion.TakeTurnOnUse)
				    Mobile.EndTurn(false);
				
				// Despawn the potion
				potion.Despawn();
				despawnedPotion = true;

				return NodeState.Success;
			    }
			}
		    }
		}
	    }
	    catch (Exception ex)
	    {
		// Each log line has its own try, so one failing write cannot stop the lines after it or
		// the final exception log.
		try
		{
		    Log.WriteLine(LogType.Error, "Merchant heisenbug happened.");
		}
		catch
		{
		}
		try
		{
		    Log.WriteLine("Mobile = " + (Mobile != null ? Mobile.ToStringInvariant() : "null"));
		}
		catch
		{
		}
		try
		{
		    Log.WriteLine("Mobile.IsDead = " + (Mobile != null ? Mobile.IsDead.ToStringInvariant() : "n/a"));
		}
		catch
		{                    
		}
		try
		{
		    Log.WriteLine("Mobile.IsDying = " + (Mobile != null ? Mobile.IsDying.ToStringInvariant() : "n/a"));
		}
		catch
		{
		}
		try
		{
		    Log.WriteLine("Mobile.Target = " + (Mobile != null && Mobile.Target != null ? Mobile.Target.ToStringInvariant() : "null"));
		}
		catch
		{                    
		}
		try
		{
		    Log.WriteLine("Mobile.Target.IsDead = " + (Mobile != null && Mobile.Target != null ? Mobile.Target.IsDead.ToStringInvariant() : "n/a"));
		}
		catch
		{
		}
		try
		{
		    Log.WriteLine("Mobile.Target.IsDying = " + (Mobile != null && Mobile.Target != null ? Mobile.Target.IsDying.ToStringInvariant() : "n/a"));
		}
		catch
		{
		}
		try
		{
		    Log.WriteLine("inventoryMob = " + (inventoryMob != null ? inventoryMob.ToStringInvariant() : "null"));
		}
		catch
		{                    
		}
		try
		{
		    Log.WriteLine("inventoryMob.Inventory = " + (inventoryMob != null && inventoryMob.Inventory != null ? inventoryMob.Inventory.ToStringInvariant() : "null"));
		}
		catch
		{                    
		}
		try
		{
		    Log.WriteLine("inventoryMob.Inventory.Length = " + (inventoryMob != null && inventoryMob.Inventory != null ? inventoryMob.Inventory.Length.ToStringInvariant() : "n/a"));
		}
		catch
		{                    
		}
		try
		{
		    if (inventoryMob != null && inventoryMob.Inventory != null)
		    {
			for (int i = 0; i < inventoryMob.Inventory.Length; i++)
			{
			    Log.WriteLine("  inventoryMob.Inventory[" + i + "] = " + (inventoryMob.Inventory[i] != null ? inventoryMob.Inventory[i].ToStringInvariant() : "null"));
			}
		    }
		}
		catch
		{
		}
		try
		{
		    Log.WriteLine("items = " + (itm != null ? itm.ToStringInvariant() : "null"));
		}
		catch
		{
		}
		try
		{
		    if (itm != null)
		    {
			for (int i = 0; i < itm.Count; i++)
			{
			    Log.WriteLine("  items[" + i + "] = " + (itm[i] != null ? itm[i].ToStringInvariant() : "null"));
			}
		    }
		}
		catch
		{
		}
		try
		{
		    Log.WriteLine("obj = " + (obj != null ? obj.ToStringInvariant() : "null"));
		}
		catch
		{
		}
		try
		{
		    Log.WriteLine("usedPotion = " + usedPotion);
		}
		catch
		{                    
		}
		try
		{
		    Log.WriteLine("removedPotion = " + removedPotion);
		}
		catch
		{
		}
		try
		{
		    Log.WriteLine("wrotePotionMessage = " + wrotePotionMessage);
		}
		catch
		{
		}
		try
		{
		    Log.WriteLine("despawnedPotion = " + despawnedPotion);
		}
		catch
		{
		}
		try
		{
		    Log.WriteException(LogType.Error, ex, true);
		}
		catch
		{
		}
		// Outside debug builds the exception is swallowed and the pick reports Failure.
		if (Engine.Debug)
		    throw;
	    }

	    // Reached when there is no target, no option, or the chosen ability or tome declined to be
	    // used.
	    return NodeState.Failure;
	}

	/// <summary>
	/// Check if the candidate ability can be used on the target
	/// </summary>
	/// <param name="ability">ability to check</param>
	/// <param name="target">target of the ability</param>
	/// <returns>true if the ability can be used on the target</returns>
	private bool CanUseAttackAbility(Ability ability, IMobile target, bool hasCastCost)
	{
	    // Requires a targeted, NPC-usable ability in range. hasCastCost is false for tomes, so the
	    // mob's own CanCast check is skipped for them.
	    if (!ability.Targeted)
		return false;
		
	    if (ability.Targeted && ability.NpcCanUse)
	    {
		if (!hasCastCost || Mobile.CanCast(ability))
		{
		    // An area ability with Range 0 reaches through its Area instead. With Range 0 and Area
		    // 2, a target that InRange accepts at distance 2 is allowed.
		    if (Entity.InRange(Mobile.Position, target.Position, ability.Range))
			return true;
		    else if (ability.IsAreaOfEffect && ability.Range == 0 && Entity.InRange(Mobile.Position, target.Position, ability.Area))
			return true;
		}
	    }

	    return false;
	}

	/// <summary>
	/// Use the ability determined by PickAbility
	/// </summary>
	private NodeState UseAbility()
	{
	    // Only run if we've already picked an Ability
	    if (ability == null)
		return NodeState.Failure;
	    
	    // A defensive cast always targets the mob. An offensive one needs the mob to still be
	    // aggro with a target; otherwise result stays null.
	    if (Mobile != null)
	    {
		NodeState? result = null;

		// Do defensive ability
		if (defensiveCast)
		{
		    result = (Mobile.UseAbility(ability, Mobile, abilityOwner) ? NodeState.Success : NodeState.Failure);
		}
		// Do offensive ability
		else if (Mobile.Aggro && Mobile.Target != null)
		{
		    result = (Mobile.UseAbility(ability, Mobile.Target, abilityOwner) ? NodeState.Success : NodeState.Failure);
		}

		// Handle Tome charges
		if (result != null && result.Value == NodeState.Success)
		{
		    // Only tome uses spend a charge. A tome left with no charges is removed from the
		    // inventory, announced in the game log and despawned.
		    if (abilityOwner != null && abilityOwner is Tome)
		    {
			Tome tome = (Tome)abilityOwner;
			tome.FinishUse(null, false);
			if (tome.Charges <= 0)
			{
			    var inventoryMob = Mobile as IMonsterInventory;
			    try
			    {
				if (inventoryMob != null && inventoryMob.Inventory != null)
				    inventoryMob.Inventory.Remove(tome);
			    }
			    catch (Exception e)
			    {
				Log.WriteLine(LogType.Error, "That weird null reference happened again: tome=" + (tome != null ? tome.ToStringInvariant() : "null") + ", inventoryMob=" + (inventoryMob != null ? inventoryMob.ToStringInvariant() : "null") + ", inventoryMob.Inventory=" + (inventoryMob != null && inventoryMob.Inventory != null ? inventoryMob.Inventory.ToStringInvariant() : "null"));
				Log.WriteException(LogType.Error, e, true);
			    }
			    GameLog.Write(Engine.Colors.DetrimentalLog, Entity.FormatName(Mobile) + " used a " + tome.CustomName.ToLowerInvariant() + ".");
			    tome.Despawn();
			}
		    }
		    // Only a success returns here; a failed cast reaches the Failure below.
		    return result.Value;
		}
	    }

	    // If we get here, the Ability was not used
	    return NodeState.Failure;
	}

	/// <summary>
	/// Harm potions are never drunk. A mana, health or stamina potion is skipped while that stat is
	/// at or above max(1, 70% of its maximum), so with Health.Max 50 a mob at 40 skips and one at
	/// 30 drinks. A potion with several flags is rejected if any one of those stats is high.
	/// </summary>
	private bool ShouldUsePotion(BasePotion potion)
	{
	    if (potion.PotionType.HasFlag(PotionType.Harm))
		return false;
	    if (potion.PotionType.HasFlag(PotionType.Mana) && Mobile.Mana.Current >= Math.Max(1, Mobile.Mana.Max * 0.7f))
		return false;
	    if (potion.PotionType.HasFlag(PotionType.Health) && Mobile.Health.Current >= Math.Max(1, Mobile.Health.Max * 0.7f))
		return false;
	    if (potion.PotionType.HasFlag(PotionType.Stamina) && Mobile.Stamina.Current >= Math.Max(1, Mobile.Stamina.Max * 0.7f))
		return false;

	    return true;
	}

	#endregion

	#region Properties

	/// <summary>
	/// Null when the owner is not an IMobile; the condition methods test for this.
	/// </summary>
	private IMobile Mobile
	{
	    get { return Owner as IMobile; }
	}

	#endregion
    }
}
