/*
 * Contract for a serializable equipment bonus that is applied to and removed from mobiles, hooks
 * onto items, supplies a name prefix and suffix, merges with other bonuses, and carries curse,
 * identification and cost state.
 */
using MidBoss.Entities;
using Galsavel.Framework.Xml;
using System;
using System.Collections.Generic;

namespace MidBoss.Items
{
    public interface IEquipmentBonus : IXSerializable
    {
		void ApplyTo(IMobile mobile);
		void RemoveFrom(IMobile mobile);

		void OnAddToItem(IEquippable equip);
        void OnRemoveFromItem(IEquippable equip);

		long SourceID { get; set; }

		String Prefix { get; }
        String Suffix { get; }

        bool Named { get; set; }

        bool CanMergeWith(IEquipmentBonus bonus);
		bool MergeWith(IEquipmentBonus bonus);
        void Merge(List<IEquipmentBonus> list);

        /// <summary>
        /// params lets callers pass any number of items, or an array.
        /// </summary>
        int CompareTo(params IItem[] items);

        void SetCurse(CurseSeverity value, IMobile mobile, bool isEquipped);
        bool Unidentified { get; set; }

        CurseSeverity Curse { get; }

        int Cost { get; }

        bool LatePrefix { get; }
        int NonCursedCost { get; }

		bool GetRawUnidentified();
    }

}
