/*
 * Concrete menu entries built from fixed arguments: Header and Blank are layout rows, three volume
 * sliders run 0 to 100 in steps of 5, and four boolean toggles cover attack and movement
 * behaviour, all stored in the Engine section.
 */
namespace MidBossClassic.Options
{
    public class Header: MenuOption
    {
        /// <summary>
        /// The given name is appended to the config name so that each header's config name stays
        /// distinct; the section is empty and the default is null.
        /// </summary>
        public Header(string name): base(name, string.Format("_header_{0}", name), "", null, OptionType.Header, "")
        {}
    }


    public class Blank: MenuOption
    {
        /// <summary>
        /// Shows an empty label; the name only serves to make the config name distinct.
        /// </summary>
        public Blank(string name): base("", string.Format("_blank_{0}", name), "", null, OptionType.Blank, "")
        {}
    }


    public class MasterVolume: MenuOptionInt
    {
        /// <summary>
        /// Steps of 5 let the slider move from 0 to 100 in twenty presses.
        /// </summary>
        public MasterVolume(): base(0, 100, "Master volume", "mastervolume", "Engine", "Adjust the master sound volume", 5)
        {}
    }


    public class SoundVolume: MenuOptionInt
    {
        public SoundVolume(): base(0, 100, "Sound volume", "soundvolume", "Engine", "Adjust sound effect volume", 5)
        {}
    }


    public class MusicVolume: MenuOptionInt
    {
        public MusicVolume(): base(0, 100, "Music volume", "musicvolume", "Engine", "Adjust music volume", 5)
        {}
    }


    public class AttackOnBump: MenuOptionBool
    {
        public AttackOnBump(): base("Attack when bumping into monsters", "attackonbump", "Engine", "Moving into an enemy attacks")
        {}
    }


    public class AttackConfirms: MenuOptionBool
    {
        public AttackConfirms(): base("Attack key also confirms attacks", "attackconfirms", "Engine", "The attack button also confirms your target")
        {}
    }


    public class RememberTarget: MenuOptionBool
    {
        public RememberTarget(): base("Remember target", "remembertarget", "Engine", "Cursor remembers your last target")
        {}
    }


    public class MultiKeyDiagonals: MenuOptionBool
    {
        public MultiKeyDiagonals(): base("Multi-key diagonals", "multikeydiagonals", "Engine", "Move diagonally by pressing a combination of direction keys")
        {}
    }
}
