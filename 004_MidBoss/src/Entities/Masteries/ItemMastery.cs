/*
 * Base for item masteries: each one pairs an item type it applies to with a single MasteryEffect
 * and a base proc chance. A static constructor scans the loaded assemblies for concrete subclasses
 * that have a parameterless constructor and maps their names to their types, so CreateMastery can
 * build one from a name. Masteries compare and hash by internal name, which comes from a
 * MasteryAttribute when one is set and from the class name otherwise. GetRolls builds the rolls
 * for a proc: one base roll, plus one for each other reroller mastery whose effect accepts it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Reflection;
using Microsoft.Xna.Framework;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.Entities.Masteries.Effects;
using MidBoss.Items;

namespace MidBoss.Entities.Masteries
{
	public abstract class ItemMastery : IEquatable<ItemMastery>
	{
		private string internalName;

		public abstract Type ItemType { get; }

		public abstract double ProcChance { get; }
		public virtual bool IsReroller
		{
			get { return false; }
		}

		public ItemMastery(MasteryEffect effect)
		{
			this.Effect = effect;

			var type = this.GetType();
			this.internalName = type.Name;

			// An attribute name replaces the class name here and is also the key the static
			// constructor stores, so CreateMastery(InternalName) finds this type.
			var nameAttribute = (MasteryAttribute)type.GetCustomAttribute(typeof(MasteryAttribute));
			if (nameAttribute != null && nameAttribute.Name.IsNullOrEmpty() == false)
			{
				this.internalName = nameAttribute.Name;
			}
		}

		public virtual bool CheckMastery(IItem item)
		{
			// Matches the item type or any subclass of it; overrides may widen this, as the
			// jewelry masteries do.
			return this.ItemType.IsAssignableFrom(item.GetType());
		}

		public virtual string Description
		{
			get { return this.Effect.Name + " (" + this.ProcChance.ToPercentage() + ")"; }
		}
		public MasteryEffect Effect { get; protected set; }

		public static void ShowActivationMessage(IMobile source, IAttackable target, MasteryEffect effect, bool isReroll = false)
		{
			string sourceMessage =
				source.FormatName(false, null, true) + " " +
				effect.Name.ToLowerInvariant() + " mastery activated!" + (isReroll ? " (reroll)" : "");

			Color color = Engine.Colors.GetLogColor(true, source, effect.IsAttack ? target : null);
			GUI.GameLog.Write(color, sourceMessage);
		}

		public static List<Reroller> GetRolls(IMobile source, ItemMastery currentMastery)
		{
			var masteries = source.Masteries;
			return GetRolls(source, currentMastery, masteries);
		}

		public static List<Reroller> GetRolls(IMobile source, ItemMastery currentMastery, IEnumerable<ItemMastery> masteries)
		{
			// The first roll always has chance 1 and no mastery. Each accepted reroller adds its
			// reroll chance; for example, an amulet mastery whose effect accepts the current
			// mastery gives (1, null) and (0.5, amulet), or 1.0 for the amulet with Grandmaster.
			var rolls = new List<Reroller>
			{
				new Reroller(1, null),
			};

			foreach (var mastery in masteries)
			{
				// != compares internal names, so any instance of the current mastery's kind is
				// skipped, not just the same object.
				if (mastery != currentMastery && mastery.IsReroller && mastery.Effect.IsReroll(source, currentMastery))
				{
					rolls.Add(new Reroller(mastery.CalculateProcChance(true), mastery));
				}
			}

			return rolls;
		}

		public double CalculateProcChance(bool isReroll = false)
		{
			// The multiplier is added to 1, so a 0.15 chance becomes 0.3 when the player has
			// Grandmaster.
			double extra = 1.0d + this.GetProcMultiplier(isReroll);
			return this.ProcChance * extra;
		}

		protected virtual double GetProcMultiplier(bool isReroll = false)
		{
			// Checks the global player rather than the mastery's owner, so the bonus applies to
			// any mastery that keeps this default whenever the player has Grandmaster.
			if (Engine.Player.HasUniqueBonus(UniqueBonusType.Grandmaster))
			{
				return 1;
			}

			return 0;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null))
			{
				return false;
			}

			var mastery = obj as ItemMastery;

			if (ReferenceEquals(mastery, null))
			{
				return false;
			}

			// Equality goes only by internal name, so two separate instances of the same mastery
			// are equal.
			return mastery.InternalName == this.InternalName;
		}

		public bool Equals(ItemMastery mastery)
		{
			if (ReferenceEquals(mastery, null))
			{
				return false;
			}

			return mastery.InternalName == this.InternalName;
		}

		public static bool operator ==(ItemMastery a, ItemMastery b)
		{
			// The reference check makes two nulls equal, while a single null is unequal.
			if (ReferenceEquals(a, b))
			{
				return true;
			}

			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
			{
				return false;
			}

			return a.InternalName == b.InternalName;
		}

		public static bool operator !=(ItemMastery a, ItemMastery b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			// The hash uses the same name as equality, so equal masteries hash alike.
			return this.InternalName.GetHashCode();
		}

		public virtual string GetDescription(IItem item)
		{
			return Description;
		}

		public string InternalName
		{
			get { return this.internalName ?? this.GetType().Name; }
		}

		private static Dictionary<string, Type> masteries;
		public static Dictionary<string, Type> Masteries
		{
			get { return masteries; }
		}

		static ItemMastery()
		{
			masteries = new Dictionary<string, Type>();

			foreach (var assembly in AssemblyList.GetRealAssemblyList())
			{
				foreach (var type in assembly.GetTypes())
				{
					if (typeof(ItemMastery).IsAssignableFrom(type) && !type.IsAbstract)
					{
						// Types without a parameterless constructor are skipped, because
						// CreateMastery builds instances with Activator.CreateInstance(type).
						var constructor = type.GetConstructor(new Type[0]);
						if (constructor != null)
						{
							string name = type.Name;

							var nameAttribute = (MasteryAttribute)type.GetCustomAttribute(typeof(MasteryAttribute));
							if (nameAttribute != null && nameAttribute.Name.IsNullOrEmpty() == false)
							{
								name = nameAttribute.Name;
							}

							// Indexer assignment means a later type with the same name replaces
							// the earlier one instead of throwing.
							masteries[name] = type;
						}
					}
				}
			}
		}

		public static ItemMastery CreateMastery(string name)
		{
			Type type;
			// An unknown name is logged and gives null. A constructor that throws is logged as
			// fatal and also gives null, so callers must handle null.
			if (masteries.TryGetValue(name, out type) == false)
			{
				Log.WriteLine(LogType.Error, "Attempted to create unknown mastery '" + name + "'");
				return null;
			}

			ItemMastery mastery = null;
			try
			{
				mastery = Activator.CreateInstance(type) as ItemMastery;
			}
			catch (Exception ex)
			{
				Log.WriteLine(LogType.Fatal, "Error creating instance of mastery with name '" + name + "'");
				Log.WriteException(LogType.Fatal, ex);
			}

			return mastery;
		}
	}
}
