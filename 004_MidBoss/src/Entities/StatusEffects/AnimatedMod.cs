/*
 * Final-type attribute modifier labelled with Animated's effect name, worth the given strength, or
 * 1 from the parameterless constructor.
 */
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class AnimatedMod : AttributeMod
	{
        public AnimatedMod() : 
			base(ModifierType.Final, Animated.EffectName, 1, false, 1)
		{
		}

        public AnimatedMod(int strength) :
            base(ModifierType.Final, Animated.EffectName, strength, false, 1)
        {
        }
	}
}
