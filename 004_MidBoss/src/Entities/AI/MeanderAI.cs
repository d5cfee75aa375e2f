/*
 * Makes a mob wander: a chance gate, a random pick among eight directions, and a move step. Each
 * Run first refreshes the gate's chance from the mob's CanMeander and MeanderChance. When a
 * direction is picked, it is stored and the step count resets. The mob must then take two steps in
 * it before the node reports Success.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Galsavel.Framework.AI;
using MidBoss.Entities;

namespace MidBoss.Entities.AI
{
    public class MeanderAI : SelectorSequence
    {
        #region Constructors

        public MeanderAI()
        {
            // The chance starts at 0 and is overwritten on each Run whose owner is an IMobile.
            Add(meanderNode = new ConditionChance(0));

            var pickDir = new ActionRandomFromList<Direction>(new List<Direction>(new Direction[8] { Direction.Left, Direction.UpLeft, Direction.Up, Direction.UpRight, Direction.Right, Direction.DownRight, Direction.Down, Direction.DownLeft }));
            pickDir.OnSuccess += pickDir_OnSuccess;
            Add(pickDir);

            Add(new ActionSimple(Move));
        }

        public override NodeState Run()
        {
            IMobile mob = Owner as IMobile;
            if (mob != null)
            {
                if (!mob.CanMeander)
                    meanderNode.Chance = 0;
                else
                    meanderNode.Chance = mob.MeanderChance;
            }

            return base.Run();
        }

        private void pickDir_OnSuccess(BaseNode node)
        {
            // Picking a direction starts a new walk, so the step count goes back to zero.
            direction = ((ActionRandomFromList<Direction>)node).Selected;
            moved = 0;
        }

        private NodeState Move()
        {
            IMobile mob = (IMobile)Owner;

            Point position = mob.Position.Translate(direction);
            // Tiles with cutscene triggers are never walked onto by wandering.
            if (mob.World != null && mob.World[position.X, position.Y].HasCutsceneTriggers)
                return NodeState.Failure;

            if (!mob.Move(direction))
                return NodeState.Failure;

            moved++;

            // After the first step, moved is 1 and Running is returned; a second step makes it 2
            // and gives Success.
            if (moved < 2)
                return NodeState.Running;

            return NodeState.Success;
        }

        #endregion

        #region Variables

        private Direction direction;
        private int moved;
        private ConditionChance meanderNode;

        #endregion
    }
}
