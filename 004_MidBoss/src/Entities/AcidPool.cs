/*
 * Poisons whatever living, non-flying mobile stands on this tile while it lasts, until it expires
 * after a base duration of 9. The damage is fixed once when SetSource runs and is then dealt on
 * each tick. It is saved and loaded with the entity, so a restored pool keeps its value and does
 * not compute it again.
 */
using System.Xml.Linq;

using MidBoss.Combat;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;
using MidBoss.Graphics.Sprites;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using MidBoss.GUI;
using MidBoss.Entities.Abilities;
using MidBoss.Items;

namespace MidBoss.Entities
{
    [Spawnable("Acid")]
    public class AcidPool : TileEntity
    {
        protected int poisonDamage;

        public override string GraphicsResource { get { return "floor_acid"; } }
        
        public override bool IsFloor { get { return true; } }

        public override bool Expires { get { return true; } }

        public override float BaseDuration { get { return 9; } }
        
        public AcidPool(long? id = null)
            : base(id)
        { }

        public override void SetSource(IMobile source)
        {
            base.SetSource(source);
            // Computed only here, from the source's poison damage times the acid reflux
            // multiplier; if SetSource never runs, the pool deals 0.
            poisonDamage = Poison.GetDamage(source, null, (float)AcidReflux.PoisonMultiplier);
        }

        public override void Tick(IMobile current)
        {
            base.Tick(current);
            // Only a mobile that is alive and standing on this exact tile is hurt; for any other
            // mobile only the base tick runs.
            if (current != null && current.Position == Position && !current.IsDead)
            {
                // The swamp boots bonus is checked on Engine.Player, so it protects only the
                // player's own mobile.
                if (current.IsPlayer && Engine.Player.HasUniqueBonus(UniqueBonusType.SwampBoots))
                    return;
                if (current.Flies)
                    return;
                // Reduction is applied first, so the logged number and the damage taken are the
                // same reduced amount.
                var damage = BaseAttack.ApplyDamageReduction(null, current, poisonDamage, DamageType.Poison, false, false, true);
                GameLog.Write(Engine.Colors.GetLogColor(false, Source, current), Entity.FormatName(this) + " inflicts " + damage + " damage to " + Entity.FormatName(current, true));
                current.TakeDamage(damage, false, false, DamageType.Poison, Galsavel.Framework.Xna.RandomVector.Vector2(), Source);
                if (Poison.PoisonSound != null)
                    Poison.PoisonSound.Play();
            }
        }
        #region Serialization
        protected override void SaveToXml(XElement xml)
        {
            xml.Add(poisonDamage.ToXml("poisonDamage"));
            base.SaveToXml(xml);
        }

        protected override void LoadFromXml(XElement xml)
        {
            poisonDamage = xml.ElementByName("poisonDamage").ToInt();
            base.LoadFromXml(xml);
        }
        #endregion
    }
}
