/*
 * Key-binding options have a null default and OptionType.Key, and Key fills in the KeyBinds
 * section, using one name for both display and config.
 */
namespace MidBossClassic.Options
{
    public class MenuOptionKey: MenuOption
    {
        public MenuOptionKey(string name, string cfgName, string cfgSection, string desc) :
            base(name, cfgName, cfgSection, null, OptionType.Key, desc)
        {}
    }


    public class Key: MenuOptionKey
    {
        public Key(string name): base(name, name, "KeyBinds", "")
        {
        }
    }
}
