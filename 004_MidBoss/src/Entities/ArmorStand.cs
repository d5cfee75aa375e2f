/*
 * Defines a destructible armor stand that may secretly be trapped. Trap status is rolled each time
 * Seed is assigned and is saved to XML. TakeDamage remembers the mobile that last hit the stand.
 * Despawn then spawns enchanted animated armor aimed at that mobile. A trapped stand drops nothing
 * and shows no destruction particles, while an untrapped one gives exactly one item from its
 * guaranteed loot table.
 */
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities
{
    /// <summary>
    /// Armor stands that can be destroyed for valuable loot.
    /// Some contain traps that spawn animated armor upon despawn.
    /// </summary>
    [Spawnable("Armor stand")]
    public class ArmorStand : DestructibleObject
    {
        public override string GraphicsResource => "armorstand";
        public override double CurrencyDropChance => 0; // you don't get any coins from dropping armor

        public override int MaxDrops => Trapped ? 0 : 1;
        public override int GuaranteedDrops => Trapped ? 0 : 1;
        public override double MinHazardScale => 0.75;
        public override bool MustBeReachable => true;

        public override string BreakSoundAsset => "sound_break_candlestick";

        #region State

        private bool trapped;
        /// <summary>
        /// Holds the mobile that last damaged the stand; Despawn uses it as the animated armor's
        /// target and to decide the log colour and the player statistic.
        /// </summary>
        private IMobile trapSource;

        #endregion

        #region Life cycle

        public ArmorStand(long? id = null) : base(id)
        {
            GuaranteedLootTable = new Items.LootTables.ArmorStandTable();
        }

        #endregion

        #region Factories

        protected override Graphics.IEmitter CreateDestructionEmitter()
        {
            // Only untrapped stands get a particle spray. Textures 0 to 3 are listed twice each,
            // and textures 4 to 6 once each.
            if (!trapped)
            {
                return new Graphics.SequentialSprayEmitter(
                        Resources.GetTexture("particle_armorstand0"),
                        Resources.GetTexture("particle_armorstand0"),
                        Resources.GetTexture("particle_armorstand1"),
                        Resources.GetTexture("particle_armorstand1"),
                        Resources.GetTexture("particle_armorstand2"),
                        Resources.GetTexture("particle_armorstand2"),
                        Resources.GetTexture("particle_armorstand3"),
                        Resources.GetTexture("particle_armorstand3"),
                        Resources.GetTexture("particle_armorstand4"),
                        Resources.GetTexture("particle_armorstand5"),
                        Resources.GetTexture("particle_armorstand6")
                    );
            }

            return null;
        }

        #endregion

        #region Mobile implementation

        public override void TakeDamage(int dam, bool critical, bool isProc, 
            Combat.DamageType dmgType, Vector2 dmgDirection, IMobile source, 
            IEnumerable<IEntity> allSources = null, bool canCancelDeath = true)
        {
            // A direct source wins; otherwise the first IMobile in allSources is used. If neither
            // exists, the previous trapSource is kept. It is recorded before the base call, so it
            // is already in place if that call destroys the stand.
            if (source != null)
            {
                trapSource = source;
            }
            else if (allSources != null)
            {
                trapSource = allSources.Where(e => e is IMobile).Select(e => (IMobile)e).FirstOrDefault();
            }

            base.TakeDamage(dam, critical, isProc, dmgType, dmgDirection, source, allSources, canCancelDeath);
        }

        #endregion

        #region Entity implementation

        /// <summary>
        /// Spawns animated armor if this armor stand is trapped.
        /// </summary>
        public override void Despawn()
        {
            if (trapped)
            {
                // The cast assumes the spawner returns an AnimatedArmor for this name. The stand's
                // seed is copied to the armor before Enchant is called.
                var armor = (AnimatedArmor)Spawner.SpawnEntity("Animated armor", World, X, Y);
                armor.Seed = Seed;
                armor.Enchant(); // trapped animated armor is enchanted
                armor.Target = trapSource; // trapped animated armor automatically targets whoever killed the armor stand

                // tell the player that they got caught in a trap
                if (Engine.Player != null && Engine.Player.Mobile != null && armor.HasLineOfSight(Engine.Player.Mobile.X, Engine.Player.Mobile.Y, false, false))
                {
                    // The message only appears when the new armor can see the player. It is
                    // coloured as detrimental when the player sprang the trap and as beneficial
                    // when something else did.
                    GUI.GameLog.Write(trapSource == Engine.Player.Mobile ? Engine.Colors.DetrimentalLog : Engine.Colors.BeneficialLog, "The armor stand was trapped! " + armor.DisplayName + " appears!");
                }

                // increment player stat
                if (Engine.Player != null && trapSource == Engine.Player.Mobile && Engine.Player.Stats != null)
                {
                    Engine.Player.Stats.IncrementTrapsSprung(1);
                }
            }

            // The armor is spawned first and the stand is removed afterwards, so the stand's
            // World, X and Y are still used for the spawn.
            base.Despawn();
        }

        #endregion

        #region Serialization

        protected override void SaveToXml(System.Xml.Linq.XElement xml)
        {
            xml.Add(new System.Xml.Linq.XAttribute("trapped", trapped));
            base.SaveToXml(xml);
        }

        protected override void LoadFromXml(System.Xml.Linq.XElement xml)
        {
            base.LoadFromXml(xml);
            // Trapped is read after the base load, so if base loading assigns Seed, the re-rolled
            // value is overwritten by the saved one. A missing attribute means not trapped.
            trapped = xml.AttributeToBool("trapped", false);
        }

        #endregion

        #region Properties

        public override bool Trapped
        {
            get
            {
                return trapped;
            }

            set
            {
                trapped = value;
            }
        }
       
        public override int Seed
        {
	        get 
	        { 
		        return base.Seed;
	        }
	        set 
	        { 
		        // The base seed is stored before GetRandom runs, and every assignment re-rolls
		        // trapped, overwriting any earlier Trapped setting.
		        base.Seed = value;

                if (Engine.Settings.Traps)
                {
                    var rand = GetRandom(this, false);
                    // The chance grows linearly with floor up to 0.3. Floor 0 gives 0, floor 1
                    // gives 0.1, and floor 3 or deeper gives 0.3 because the ratio is clamped to
                    // 1.
                    var chance = Calc.Lerp(0, 0.3, Calc.Clamp(World.Floor / 3.0, 0, 1));
                    trapped = rand.NextDouble() < chance;
                }
                else
                {
                    trapped = false;
                }
            }
        }
        #endregion
    }
}
