/*
 * Defines a destructible anvil whose health, toughness and resistance come from attribute objects
 * chained together in the constructor. Damage goes through the base class first, and the player's
 * smithing statistic is bumped afterwards when the player caused the hit. Its destruction effect
 * is a spray built from four anvil particle textures.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities
{
    /// <summary>
    /// Anvil blocks that can be destroyed for valuable loot.
    /// </summary>
    [Spawnable("Anvil")]
    public class Anvil : DestructibleObject
    {
        public override string GraphicsResource => "anvil";
        public override bool MustBeReachable => true;
        public override string BreakSoundAsset => "sound_break_candlestick";

        #region State

        private Attributes.Constitution constitution;
        private Attributes.Relentlessness relentlessness;
        private Attributes.Adamancy adamancy;

        #endregion

        #region Life cycle

        /// <summary>
        /// Construction order matters: relentlessness must exist before constitution, which must
        /// exist before health, because each is passed into the next. Adamancy likewise has to be
        /// built before toughness and resistance, which both derive from it with a factor of 1.
        /// </summary>
        public Anvil(long? id = null) : base(id)
        {
            relentlessness = new Attributes.Relentlessness(10);
            constitution = new Attributes.Constitution(relentlessness, 1d);
            health = new Attributes.Health(null, constitution);
            adamancy = new Attributes.Adamancy(20);
            toughness = new Attributes.Toughness(adamancy, 1d);
            resistance = new Attributes.Resistance(adamancy, 1d);
        }

        #endregion

        #region Mobile implementation

        public override void TakeDamage(int dam, bool critical, bool isProc, 
            Combat.DamageType dmgType, Vector2 dmgDirection, IMobile source, 
            IEnumerable<IEntity> allSources = null, bool canCancelDeath = true)
        {
            base.TakeDamage(dam, critical, isProc, dmgType, dmgDirection, source, allSources, canCancelDeath);

            // The statistic goes up by one for every qualifying hit, whatever the damage amount.
            // The null checks skip counting when there is no player or no stats object.
            if (Engine.Player != null && Engine.Player.Stats != null && IsPlayerSource(source, allSources, false))
            {
                Engine.Player.Stats.IncrementPretendSmithCount(1);
            }
        }

        #endregion

        #region Factories

        protected override Graphics.IEmitter CreateDestructionEmitter()
        {
            return new Graphics.SequentialSprayEmitter(
                    Resources.GetTexture("particle_anvil0"),
                    Resources.GetTexture("particle_anvil1"),
                    Resources.GetTexture("particle_anvil2"),
                    Resources.GetTexture("particle_anvil3")
                );
        }

        #endregion
    }
}
