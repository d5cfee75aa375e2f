/*
 * Enumerates player input actions, and whether a fast-travel request came from mouse or keyboard.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework;
using MidBoss.Audio;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Collections;


namespace MidBoss
{
    /// <summary>
    /// Movement values 0 to 7 are ordered differently from Direction, so casting one enum to the
    /// other mismatches names.
    /// </summary>
    public enum InputTypes
    {
        Up = 0,
        Down,
        Left,
        Right,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight,
        Pass,
        Confirm,
        ConfirmTarget,
        CancelTarget,
        ItemLabelsHold,
        ItemLabelsToggle,
        PreviewMoveHold,
        PreviewMoveToggle,
        ToggleMap,
        StatusWindow,
        FormsWindow,
        EquipWindow,
        Rest,
        Possess,
        Depossess,
        /// <summary>
        /// Ability1 is 23 and the twelve abilities are consecutive, so ability n has value 22 + n.
        /// </summary>
        Ability1,
        Ability2,
        Ability3,
        Ability4,
        Ability5,
        Ability6,
        Ability7,
        Ability8,
        Ability9,
        Ability10,
        Ability11,
        Ability12,
        PickupDrop,
        UseEquip,
        DrainSoul,
        Favorite,
        Salvage,
        QuickItemHold,
        QuickItemSequence,
        FastTravel,
        /// <summary>
        /// Screenshot is the last value, 43, so the enum has 44 members.
        /// </summary>
        Screenshot,
    }

    public enum FastTravelSource
    {
        Mouse,
        Keyboard,
    }
}
