/*
 * Drives a mobile's per-turn movement. A queued list of grid points is stepped through one point
 * per Tick. PathTo fills that list from an A* search, and Meander fills it with a short straight
 * random walk. Cells where a step was refused are collected in BlockedPos, handed to the search,
 * and pruned each tick once the world reports them open again. Attack and InRange are helpers that
 * subclasses call from their own Tick before falling back to this one.
 */
using System.Collections.Generic;
using System.Linq;
using MidBossClassic.Mobs;
using MidBossClassic.Pathing;

namespace MidBossClassic.Ai
{
    public class AI
    {
        /// <summary>
        /// Held weakly so the AI does not keep its mobile alive; Parent yields null once the mobile
        /// is gone.
        /// </summary>
        public System.WeakReference ParentRef;
        public List<POINT> Path = null;
        public bool Aggro = false;
        public List<POINT> BlockedPos;
        public double SkillChance = 0.2;
        public double MoveChance = 0.2;
        public int MaxMoveLength = 5;

        public AI(Mobs.Mobile parent)
        {
            ParentRef = new System.WeakReference(parent);

            BlockedPos = new List<POINT>();
        }

        public virtual Activity Tick()
        {
            // Walks backwards so RemoveAt does not skip entries; a null from CheckCanMove is taken
            // to mean the cell is open again.
            for (int i = BlockedPos.Count - 1; i >= 0; i--)
            {
                if (Parent.World.CheckCanMove(BlockedPos[i].X, BlockedPos[i].Y) == null)
                {
                    BlockedPos.RemoveAt(i);
                }
            }
            if (Path != null && Path.Count > 0)
            {
                POINT pos = Path.Pop(0);
                // A non-null result means the move was refused, so the point goes back to the
                // front to be retried next tick and is remembered as blocked.
                if (Parent.MoveTo(pos.X, pos.Y) != null)
                {
                    Path.Insert(0, pos);
                    if (!BlockedPos.Contains(pos))
                    {
                        BlockedPos.Add(pos);
                    }
                }
                else
                {
                    // Clearing an emptied path lets Meander, which only plans when Path is null,
                    // build a new one.
                    if (Path.Count == 0)
                    {
                        Path = null;
                    }
                    return new ActMove();
                }
            }
            return null;
        }

        public void PathTo(int x, int y)
        {
            // Replaces any current route; BlockedPos is passed along with the world's cell lookup
            // so cells known to refuse movement feed into the search.
            AStar pathing = new AStar(new POINT(Parent.X, Parent.Y), new POINT(x, y), Parent.World.GetPathingCell, 100, 16, BlockedPos);
            Path = pathing.Process();
        }

        public Activity Attack(Mobile mobile)
        {
            ActAttack attack = new ActAttack(Parent, mobile);
            List<Skills.Skill> skills = new List<Skills.Skill>();
            skills.AddRange(Parent.Skills);
            // Works on a copy so removing passive skills leaves Parent.Skills untouched; with no
            // active skill, or when the SkillChance roll fails, the attack carries no skill.
            for (int i = skills.Count - 1; i >= 0; i--)
            {
                if (skills[i].Passive)
                {
                    skills.RemoveAt(i);
                }
            }
            if (skills.Count > 0 && MidBossMath.Success(SkillChance))
            {
                attack.Skill = skills[Rng.RandInt(0, skills.Count - 1)];
            }
            return attack;
        }

        public bool InRange(int maxDist, double roughDist)
        {
            if (!Parent.HasLos)
            {
                return false;
            }
            // Cheap reject before asking the world: with maxDist 1, a rough distance of 2.5
            // exceeds 2 and fails at once.
            if (roughDist > maxDist * 2)
            {
                return false;
            }
            return Parent.World.InRangeOfPlayer(Parent, maxDist);
        }

        public void Meander()
        {
            if (Path == null && Rng.Random() < MoveChance)
            {
                // Walks 1 to MaxMoveLength cells in one of eight directions, stopping at the first
                // cell the world or the mobile itself refuses, so the path can end up shorter than
                // move.
                int move = Rng.RandInt(1, MaxMoveLength);
                Direction dir = (Direction)Rng.RandInt(0, 7);
                Path = new List<POINT>();
                int lastX = Parent.X, lastY = Parent.Y;
                for (int j = 0; j < move; j++)
                {
                    switch (dir)
                    {
                        case Direction.Down:
                            lastY++;
                            break;
                        case Direction.Up:
                            lastY--;
                            break;
                        case Direction.Right:
                            lastX++;
                            break;
                        case Direction.Left:
                            lastX--;
                            break;
                        case Direction.UpLeft:
                            lastX--;
                            lastY--;
                            break;
                        case Direction.UpRight:
                            lastX++;
                            lastY--;
                            break;
                        case Direction.DownLeft:
                            lastX--;
                            lastY++;
                            break;
                        case Direction.DownRight:
                            lastX++;
                            lastY++;
                            break;
                    }
                    if (Parent.World.CheckCanMove(lastX, lastY) != null || Parent.CheckCanMove(Parent.World.GetTile(lastX, lastY)) != null)
                    {
                        break;
                    }
                    Path.Add(new POINT(lastX, lastY));
                }
            }
        }

        public Mobs.Mobile Parent
        {
            get
            {
                return ParentRef.Target as Mobs.Mobile;
            }
        }
    }
}
