/*
 * Turns a standard room into a library. CreateContent lays a centred wooden floor patch, spawns
 * one to four bookshelf clusters, gathers their shelves and gives tomes to randomly chosen
 * shelves. Decorate adds copper candlestick clusters before running the base decoration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel;
using Galsavel.Framework;
using MidBoss.Environments;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Environments
{
    public class Library : StandardRoom
    {
        public Library(Level parent, LevelGenerator generator, int x, int y) : base(parent, generator, x, y)
        {
        }

        public override void Decorate()
        {
            SpawnClusters(typeof(CopperTallCandlestickCluster), 1, 100);
            SpawnClusters(typeof(CopperTallCandlestickCluster), Random, 3);
            base.Decorate();
        }

        public override void CreateContent()
        {
            base.CreateContent();
            // Caps the patch at 6 tiles and leaves at least one tile of margin each side.
            int w = Math.Min(this.floorPlan.Width - 2, 6);
            int h = Math.Min(this.floorPlan.Height - 2, 6);
            // Makes the leftover width even so centring splits it exactly. Example: floor width 9
            // gives w=6, leftover 3 is odd, 7 fits so w=7, offset 1.
            if ((this.floorPlan.Width - w) % 2 != 0)
            {
                if (w + 1 <= this.floorPlan.Width - 2)
                    w += 1;
                else
                    w -= 1;
            }
            if ((this.floorPlan.Height - h) % 2 != 0)
            {
                if (h + 1 <= this.floorPlan.Height - 2)
                    h += 1;
                else
                    h -= 1;
            }
            Rectangle room = new Rectangle(floorPlan.X + (floorPlan.Width - w) / 2, floorPlan.Y + (floorPlan.Height - h) / 2, w, h);
            // The tile graphic is picked at random from values 2, 3 and 4.
            this.Fill(room, TileType.Wooden, (TileGraphic)(2 + this.Random.Next(3)));
            List<Entities.Bookshelf> bookshelves = new List<Entities.Bookshelf>();
            // r in [0,1) raised to 2.5, times 4, floored, plus 1 gives 1 to 4 clusters, skewed
            // low: r=0.5 gives 1, r=0.9 gives 4.
            foreach (Cluster c in this.SpawnClusters(typeof(BookshelfCluster), (int)(Math.Pow(this.Random.NextDouble(), 2.5) * 4.0) + 1, maxAttempts: 100))
            {
                if (c is BookshelfCluster)
                {
                    bookshelves.AddRange(((BookshelfCluster)c).Shelves);
                }
            }
            int tomes = 1;
            double stash = 0;
            while (this.Random.NextDouble() < stash)
            {
                tomes++;
                Math.Pow(stash, 2.0);
            }

            for (int i=0;i<tomes;i++)
            {
                // Stops early when shelves run out.
                if (bookshelves.Count < 1)
                    return;
                int index = Random.Next(bookshelves.Count);
                Entities.Bookshelf shelf = bookshelves[index];
                // Removing the chosen shelf stops any shelf from receiving two tomes.
                bookshelves.RemoveAt(index);
                shelf.HasTome = true;
            }
        }
    }
}
