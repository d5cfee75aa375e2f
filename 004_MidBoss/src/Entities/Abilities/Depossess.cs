/*
 * Handles a return from a possessed form to the imp. The player-facing Target only hands off to
 * Engine.Player.StartDepossess. The overload taking involuntary and newForms does the work: it
 * calls Depossess on the target mobile and logs the outcome. On respawn, it also redirects nearby
 * attackers to the new form.
 */
using System.Collections.Generic;
using System.Linq;

using Galsavel;
using Microsoft.Xna.Framework;

using MidBoss.Combat;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;
using MidBoss.PC;
using MidBoss.GUI;
using MidBoss.Attributes;


namespace MidBoss.Entities.Abilities
{
    [WildMagic(false)]
    [Ability]
    public class Depossess : Ability
    {
        public Depossess(IMobile owner)
            : base(owner, "Depossess", "abilityicon_depossess",
            true, false, true, 0, 0, 0, true, true, true, false, true)
        { }

        public bool Target(IAttackable target, IMobile source, bool involuntary, List<Form> newForms, bool isRespawn = false)
        {
            IMobile target2 = target as IMobile;

            if (target2 == null)
            {
                GameLog.Write("Cannot depossess that.");
                return false;
            }

            if (target2 is Imp && !isRespawn)
            {
                GameLog.Write("If you did that you'd die, so let's not and say we did.");
                return false;
            }

            IMobile newForm;

            // On respawn only, this gathers nearby mobiles aiming at source before the form
            // changes, so they can be pointed at newForm afterwards. Otherwise the set is empty
            // and the loop below does nothing.
            HashSet<IMobile> summons = isRespawn ? new HashSet<IMobile>(source.World.GetMobilesAround(source, false, true, true).Where(mob => mob.Target == source)) : new HashSet<IMobile>();

            if (target2.Depossess(out newForm, involuntary, newForms, isRespawn))
            {
                if (!involuntary)
                {
                    GameLog.Write("Reverted to imp form.");
                }
                else
                {
                    if (!isRespawn)
                    {
                        GameLog.Write(Engine.Colors.DetrimentalLog, "You are violently expelled from your form.");
                    }
                }
            }

            // Runs whether or not Depossess returned true, using whatever newForm its out
            // parameter produced; the method then reports true regardless.
            foreach (IMobile sum in summons)
            {
                sum.Target = newForm;
            }

            return true;
        }

        /// <summary>
        /// Defers to the player object and returns false, so this call itself reports that no
        /// action was taken.
        /// </summary>
        public override bool Target(IAttackable target, IMobile source)
        {
            Engine.Player.StartDepossess();

            return false;
        }

        protected override string GetDesc()
        {
            return "Discards your current form and return to your imp form, regaining 30% HP, stamina and mana.";
        }
    }
}
