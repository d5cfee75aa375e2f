/*
 * Player callbacks for learning a Form, learning an Ability within a Form, and leveling up.
 */
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Masteries;

namespace MidBoss.PC
{
	public delegate void LearnedFormHandler(Player player, Form form);
	public delegate void LearnedAbilityHandler(Player player, Form form, Ability ability);
	public delegate void LevelUpHandler(Player player);
}
