/*
 * Groups four string constants, one sound key per kind of item drop.
 */
namespace MidBoss.Items
{
	public class DropSounds
	{
		public const string Potion = "sound_drop_potion";
		public const string Equipment = "sound_drop_equipment";
		public const string Accessory = "sound_drop_accessory";
		public const string Scroll = "sound_drop_scroll";
	}
}
