/*
 * Spawner fills a room with monsters up to the room's Hazard budget. It collects monster names
 * whose hazard rating fits the budget, leaving out "Balrog". It then keeps picking random names
 * and subtracting each rating until the budget reaches zero or below. It places each monster on a
 * random free floor tile inside the room.
 */
using System;
using System.Collections.Generic;

using MidBossClassic.Maps;
using MidBossClassic.Mobs;

namespace MidBossClassic
{
    public static class Spawner
    {
        static public void Spawn(Level level, Room room)
        {
            int hazardInRoom = room.Hazard;
            int hazard = Math.Max(hazardInRoom, 1);
            if (hazardInRoom < 1)
            {
                // Rooms with a hazard below 1 get no monsters.
                return;
            }
            // build list of valid entities
            var validMonsters = new List<string>();
            foreach (var pair in HazardRating.SortedHazardRatings())
            {
                // The loop stops at the first rating over the budget, so it relies on
                // SortedHazardRatings being in ascending order.
                if (pair.Value > hazard)
                {
                    break;
                }
                if (pair.Key != "Balrog")
                {
                    validMonsters.Add(pair.Key);
                }
            }
            if (validMonsters.Count == 0)
            {
                return;
            }
            // The budget can go below zero. With budget 5 and ratings 3 and 3, two monsters spawn,
            // leaving -1.
            while (hazardInRoom > 0)
            {
                string toSpawn = validMonsters[Rng.RandInt(0, validMonsters.Count - 1)];
                hazardInRoom -= HazardRating.Get(toSpawn);

                // An out-of-bounds placeholder forces the placement loop to run at least once.
                Tile tile = new TileOutOfBounds();
                int randX = -1;
                int randY = -1;
                int roomX = room.Size * room.X;
                int roomY = room.Size * room.Y;
                // The loop retries until it finds a floor tile the level allows a move onto, with
                // no cap on attempts. Coordinates are the room's grid position times Size, plus an
                // offset inside the Floor rectangle.
                while (tile.Type != TileType.Floor || level.CheckCanMove(randX, randY) != null)
                {
                    randX = roomX + Rng.RandInt(room.Floor.X, room.Floor.Right - 1);
                    randY = roomY + Rng.RandInt(room.Floor.Y, room.Floor.Bottom - 1);
                    tile = level.GetTile(randX, randY);
                }
                level.AddMobile(Mobile.SpawnByName(toSpawn, randX, randY));
            }
        }
    }
}
