/*
 * Marks a creature so that, if it dies while a player is among this effect's sources, a friendly
 * zombie minion is spawned in its place. OnDeathEffects picks out that player, builds the zombie,
 * scales its attributes against the player's level, adds it to the level and suppresses the normal
 * death animation.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Graphics;
using MidBoss.GUI;

namespace MidBoss.Entities.StatusEffects {
    public class Infected : StatusEffect {
        private const string name = "Infected";
        private const StatusStackType stacking = StatusStackType.Replace;

        public Infected() : this(null) {
        }

        public Infected(IMobile source) : base(source, "Infected", "status_infected", StatusStackType.Replace, TimeSpan.FromSeconds(1), false, true) {
        }

        protected override string GetDesc() {
            return BuffDesc;
        }

        public override void OnDeathEffects(IMobile source, ref bool cancelDeathAnim, IEnumerable<IEntity> allSources = null) {
            IMobile infector = null;
            IMobile current;
            // Only the first source that is a player counts as the infector; any later sources are
            // ignored.
            foreach (var entitySource in Sources) {
                current = entitySource as IMobile;
                if (current.IsPlayer) {
                    infector = current;
                    break;
                }
            }
            // No zombie rises when no player applied the effect, when the target is gone, when the
            // dying creature is itself a minion, or when it cannot be possessed.
            if (infector == null || Target == null || Target.IsMinion || !Target.CanPossess) {
                return;
            }

            // Strips Vessel from the dead target before the zombie takes its place.
            Target.Buffs.Remove(new Vessel());
            var zombie = (IMobile)Spawner.SpawnEntity(typeof(Zombie), Target.X, Target.Y);
            zombie.Seed = Target.World.EntitySeedGenerator.Next();
            zombie.AggroType = AggressionType.Friendly;
            zombie.Color = Engine.Palette.GetPaletteColor(Color.Red.Mix(Color.Orange, 0.1f), Color.Lime.Mix(Color.Orange, 0.33f), Color.Blue.Mix(Color.Orange, 0.33f));
            // The bonus grows with how far the player outlevels the zombie and is never negative.
            // Example: player level 10 and zombie level 4 give a difference of 6 and 9 points,
            // split 40/10/20/30 below into +4 Violence, +1 Cruelty, +2 Relentlessness and +3
            // Adamancy.
            var levelDiff = Math.Max(infector.Level - zombie.Level, 0);
            var baseAttributes = Calc.Round(levelDiff * 1.5);
            // Each base attribute is first cut to about two thirds, and only then does the level
            // bonus get added.
            zombie.Violence.BaseValue = Calc.Round(zombie.Violence.BaseValue * 0.66f);
            zombie.Cruelty.BaseValue = Calc.Round(zombie.Cruelty.BaseValue * 0.66f);
            zombie.Relentlessness.BaseValue = Calc.Round(zombie.Relentlessness.BaseValue * 0.66f);
            zombie.Adamancy.BaseValue = Calc.Round(zombie.Adamancy.BaseValue * 0.66f);
            zombie.Violence.BaseValue += Calc.Round(baseAttributes * 0.4);
            zombie.Cruelty.BaseValue += Calc.Round(baseAttributes * 0.1);
            zombie.Relentlessness.BaseValue += Calc.Round(baseAttributes * 0.2);
            zombie.Adamancy.BaseValue += Calc.Round(baseAttributes * 0.3);
            zombie.IsMinion = true;

            if (Engine.Player != null && Engine.Player.Stats != null) {
                Engine.Player.Stats.IncrementMinionCount();
            }
            Spawner.AddEntityToLevel(zombie, Target.World);
            zombie.Shake(5, TimeSpan.FromSeconds(0.5));
            zombie.AttachEmitter(DespawnAnimation.CreateEmitter(zombie));
            GameLog.Write(Engine.Colors.BeneficialLog, Entity.FormatName(Target) + " is raised as a zombie to fight for you.");
            // Tells the caller to skip the usual death animation, since the zombie replaces the
            // corpse.
            cancelDeathAnim = true;
        }

        public static string BuffName {
            get {
                return name;
            }
        }
        public static string BuffDesc {
            get {
                return "Will rise as a zombie if killed.";
            }
        }
    }
}
