 /*
  * Summons a floor-scaled group of creatures onto free tiles of a target area. TargetAoE drops
  * blocked tiles, then queues a magic buff animation with a whisper sound, followed by a callback
  * action that runs Started. Started spends a hazard budget on random picks from the spawnable
  * list. A player caster's summons become timed friendly minions; an NPC caster's summons are
  * pointed at its current target. The summons are then added to the level and a spawn animation is
  * chained.
  */
 using Galsavel.Framework;
 using Galsavel.Framework.Xna;
 using Galsavel.Framework.Xna.Audio;
 using Microsoft.Xna.Framework;
 using Microsoft.Xna.Framework.Graphics;
 using System;
 using System.Collections.Generic;
 using System.Linq;
 using MidBoss.Combat;
 using MidBoss.Attributes;
 using MidBoss.Graphics;
using MidBoss.GUI;

namespace MidBoss.Entities.Abilities {
	[WildMagic(false)]
    [Ability(ItemPrefix = "Monarch's")] 
	public class Conscription : Ability {

		#region Fields

		#endregion

		#region Properties
        public static int SummonTime {
            get { return 30; }
        }

        public override string CardText {
            get { return "Conscripting the peasantry"; }
        }
		#endregion

		#region Constructors

        public Conscription(IMobile owner)
            : base(owner, "Conscription", "abilityicon_conscription", false, false, true, 4, 0, 45, false, false, true, false, true, true, 3, true, false, false) {
        }

		#endregion

		#region Methods
        public override bool TargetAoE(Point target, IMobile source, IEnumerable<Point> area) {
            var points = area.ToList();
            // Iterates backwards so RemoveAt does not shift tiles that are still to be checked.
            for (int i = points.Count - 1; i >= 0; i--) {
                if (source.World.HasBlockers(points[i].X, points[i].Y, 1, 1, false, true, true)) {
                    points.RemoveAt(i);
                }
            }

            // With no free tile only a message is logged; the animation and callback are still
            // queued, and Started then spawns nothing.
            if (points.Count == 0) {
                GameLog.Write("No room to summon anything.");
            }

            var animation1 = new MagicBuffAnimation(source);            
            var action1 = new AnimationAction(source, animation1);
            action1.OnStart += (action) => {
                Sound snd = Resources.GetSound("sound_evil_whisper");
                if (snd != null) {
                    snd.Play(1, 0, 0.33f);
                }
            };
            var action2 = new CallbackAction(source, (m, a, data) => {
                Started(a, source, points);
            });
            action1.Next = action2;
            ActiveActions.AddToQueue(action1);

            return true;
        }

        private void Started(GameAction action, IMobile source, List<Point> points) {
            if (source == null || source.IsDead) { action.Cancel(); return;  }

            var spawned = new List<IMobile>();
            // Hazard budget: floor 0 gives max(3, 2) = 3, and floor 4 gives 10.
            int hazard = Math.Max(3, (source.World.Floor + 1) * 2);

            var valid = QueryValidMobList(hazard);
            // When no creature is eligible, the action ends quietly, without the marching sound or
            // the spawn animation.
            if (valid.Count == 0) {
                return; 
            }

            var rand = source.Random;
            int hazardRemaining = hazard;
            // Each pick removes its tile, so no tile gets two summons. A creature's Hazard is
            // subtracted after it spawns, so the last pick can overshoot: a budget of 3 with picks
            // of hazard 2 and 2 spawns both and ends at -1.
            while (points.Count > 0 && hazardRemaining > 0) {
                int index = rand.Next(points.Count);
                Point position = points[index];
                points.RemoveAt(index);
                int choiceIndex = rand.Weighted(valid.Count, 2, true);
                var choice = valid[choiceIndex];
                var ent = Spawner.SpawnEntity(choice, position.X, position.Y) as IMobile;
                spawned.Add(ent);
                hazardRemaining -= choice.Hazard;
            }

            foreach (var spawn in spawned) {
                spawn.Seed = source.World.EntitySeedGenerator.Next();
                spawn.SummonTime = SummonTime;
                spawn.Direction = Entity.RandomDirection(Entity.GetRandom(spawn, false));
                // Player summons become friendly minions with a tinted palette colour and count
                // toward the summon statistic.
                if (source.IsPlayer) {
                    spawn.IsMinion = true;
                    spawn.AggroType = AggressionType.Friendly;
                    spawn.Color = Engine.Palette.GetPaletteColor(new Color(255, 0, 0).Mix(Color.Orange, 0.15f), new Color(0, 255, 0).Mix(Color.Orange, 0.45f), new Color(0, 0, 255).Mix(Color.Orange, 0.45f), 1f);
                    if (Engine.Player != null && Engine.Player.Stats != null) {
                            Engine.Player.Stats.IncrementSummonCount(1);
                    }
                }else{
                    spawn.Target = source.Target;
                }

                Spawner.AddEntityToLevel(spawn, source.World);
            }

            Sound marchingSound = Resources.GetSound("sound_marching");
            if (marchingSound != null) {
                   marchingSound.Play();
            }
            // The spawn animation for all summons is chained as this action's Next.
            action.Next = new AnimationAction(action.Source, new ConscriptSpawnAnimation(action.Source, spawned));
            
        }

        /// <summary>
        /// Eligible creatures have a Hazard above zero and no greater than the budget, and are not
        /// marked Special.
        /// </summary>
        protected List<SpawnableEntity> QueryValidMobList(int hazard) {
            IEnumerable<SpawnableEntity> q = from ent in Spawner.SpawnableEntities.Values where ent.Hazard > 0 && ent.Hazard <= hazard && !ent.Special select ent;
            return q.ToList();
        }

        protected override string GetDesc() { return "Summons a number of creatures of a level appropriate to the floor you are currently on to aid you. These summoned creatures last for " + SummonTime + " turns."; }
        #endregion
	}
}
