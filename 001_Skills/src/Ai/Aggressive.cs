/*
 * Chases and melee-attacks the player once it is seen within sight range, and meanders otherwise;
 * the actual step along a path is left to the base Tick.
 */
using MidBossClassic.Mobs;
using MidBossClassic.Pathing;
using MidBossClassic.Skills;

namespace MidBossClassic.Ai
{
    public class Aggressive : AI
    {
        public double ScanDist;
        public double DetectionChance;

        public Aggressive(Mobs.Mobile parent, int sightRange = 7, double aggression = 0.25) : base(parent)
        {
            ScanDist = sightRange;
            DetectionChance = aggression;
        }

        public override Activity Tick()
        {
            // -1 means out of sight. A detected player who is adjacent and in line of sight is
            // attacked, returning before base.Tick so no step is taken that turn; otherwise a
            // fresh route is planned every tick.
            double dist = ScanForPlayer();
            if (dist > -1)
            {
                if (DetectPlayer())
                {
                    if (!Aggro)
                    {
                        Parent.Aggro();
                    }
                    if (InRange(1, dist))
                    {
                        if (Parent.World.CheckLos(new POINT(Parent.X, Parent.Y), new POINT(Engine.Player.Mobile.X, Engine.Player.Mobile.Y)))
                        {
                            return Attack(Engine.Player.Mobile);
                        }
                    }
                    PathTo(Engine.Player.Mobile.X, Engine.Player.Mobile.Y);
                }
            }
            else
            {
                // Losing the player clears Aggro, which halves the scan range again.
                Aggro = false;
                Meander();
            }

            return base.Tick();
        }

        public virtual bool DetectPlayer()
        {
            if (Aggro)
            {
                return true;
            }
            // An aggroed mob always detects; otherwise each tick rolls DetectionChance, 0.25 by
            // default.
            if (Rng.Random() < DetectionChance)
            {
                return true;
            }
            return false;
        }

        public double ScanForPlayer()
        {
            if (!Parent.HasLos)
            {
                return -1;
            }
            double scan = ScanDist;
            if (Aggro)
            {
                // A sight range of 7 becomes 14 while aggroed.
                scan *= 2;
            }
            double dist = Parent.World.DistanceToPlayer(Parent);
            if (dist <= scan)
            {
                return dist;
            }
            return -1;
        }
    }
}
