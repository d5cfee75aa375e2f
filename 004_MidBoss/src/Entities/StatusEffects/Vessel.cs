/*
 * Status effect whose description says the creature can be possessed when killed. It passes no
 * stacking and a zero duration to the base StatusEffect, and exposes the same constant name
 * through the static BuffName property.
 */
using System;
using Galsavel;
using Galsavel.Framework.Xml;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;

namespace MidBoss.Entities.StatusEffects
{
    /// <summary>
    /// Imposter
    /// </summary>
    public class Vessel : StatusEffect
    {
        private const String name = "Vessel";

        private const StatusStackType stacking = StatusStackType.None;

        public Vessel() : base(null, name, "status_imposter", stacking, TimeSpan.FromSeconds(0.0), false, true) { }
        

        protected override String GetDesc()
        {
            return "This creature can be possessed when killed.";
        }

        public static String BuffName
        {
            get { return Vessel.name; }
        }
    }
}
