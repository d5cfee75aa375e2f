/*
 * Drops Count generated items of a named spawnable type on the tile of the character's entity,
 * then ends at once. Items come from Loot.GenerateItem. It uses a MersenneTwister seeded by Seed
 * when Seed is non-zero, and otherwise the entity's own random, so a fixed Seed gives the same
 * items each time.
 */
using Galsavel.Framework;
using Galsavel.Framework.Random;
using MidBoss.Entities;
using MidBoss.GameModes;
using MidBoss.GUI;
using MidBoss.Items;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace MidBoss.Convo.Actions
{
    public class DropItem : ConvoAction
    {
        public DropItem() : base()
        {
            // A negative Hazard means unset, so Start takes the hazard from the spawn entry for
            // the entity's type.
            this.Hazard = -1;
            this.Unidentified = true;
            this.Cursed = true;
            this.Animated = true;
        }

        public override void Start()
        {
            base.Start();
            IEntity entity = Conversation.Game.FindCharacterEntity(this.Character);
            System.Random random = Seed != 0 ? new MersenneTwister(Seed) : MidBoss.Entities.Entity.GetRandom(entity);
            // Type is compared to spawnable names exactly, and the first match is used.
            SpawnableEntity spawnable = Spawner.SpawnableEntities.Values.Where(s => s.Name == this.Type).FirstOrDefault();
            Type t = spawnable.Type;
            int hazard = Hazard >= 0 ? Hazard : Spawner.SpawnableEntities[entity.GetType()].Hazard;
            // Count is 0 unless set, and then nothing drops.
            for (int i = 0; i < Count; i++)
            {
                IItem item = Loot.GenerateItem(random, t, hazard, unidentified: Unidentified, cursed: Cursed);
                Loot.Drop(item, entity.World, entity.X, entity.Y, Animated);
            }
            ended = true;
        }

        public string Type { get; set; }
        public int Count { get; set; }
        public int Seed { get; set; }
        public int Hazard { get; set; }
        public bool Unidentified { get; set; }
        public bool Cursed { get; set; }
        public bool Animated { get; set; }
    }
}
