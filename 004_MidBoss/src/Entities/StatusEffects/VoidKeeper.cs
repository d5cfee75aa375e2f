/*
 * Status effect that carries only a name, the "status_voidkeeper" icon resource and a description;
 * unlike ChimeraHax, it overrides no event hooks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Galsavel.Framework;
using Galsavel.Framework.Xna;
using MidBoss.Entities.Abilities;
using System;
using MidBoss.Items;
using MidBoss.GUI;
using MidBoss.Steam;
using Microsoft.Xna.Framework.Content;
using MidBoss.Graphics;
using MidBoss.Graphics.Sprites;
using System.Linq;


namespace MidBoss.Entities.StatusEffects
{
    public class VoidKeeper : StatusEffect
    {
        private const string name = "Void Keeper";
        private const StatusStackType stacking = StatusStackType.None;

        /// <summary>
        /// Apart from the icon resource and the stacking type, the base arguments match
        /// ChimeraHax's.
        /// </summary>
        public VoidKeeper()
            : base(null, name, "status_voidkeeper", stacking, TimeSpan.FromSeconds(0), true, true, 0, 0, true, false, null, false, false, null, 0, 0, null)
        { }

        #region Constants

        public static string BuffName
        {
            get { return name; }
        }

        /// <summary>
        /// Static, so the text can be read without an instance; GetDesc returns the same string.
        /// </summary>
        public static string BuffDesc
        {
            get { return "Protected from the void's withering effects."; }
        }
        #endregion

        protected override string GetDesc()
        {
            return BuffDesc;
        }
    }
}
