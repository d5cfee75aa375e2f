/*
 * Runs a turn queue for the mobiles near a point on a Level. Tick is called repeatedly. When no
 * mobile holds the turn, it picks the living mobile with the lowest NextTurn, shifts the other
 * nearby mobiles' counters down by that amount, adds the amount to elapsed and starts the turn.
 * Later calls keep driving that same mobile through TakeTurn until it reports Done or dies. At the
 * start of each turn, expiring tile entities around the player lose the accumulated elapsed time,
 * and GetTopMobiles previews the order on copies without changing the real counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Integration;
using MidBoss.Environments;
using MidBoss.GUI;
using Microsoft.Xna.Framework;
using MidBoss.Combat;

namespace MidBoss.Entities
{
    public delegate void PlayerTurnDelegate();

    public class TurnHandler
    {
        Level level;

        /// <summary>
        /// Mobile whose turn is in progress; null means the next Tick picks a new one.
        /// </summary>
        IMobile current;
        bool reporting;
        /// <summary>
        /// Time handed out by GetNextMobile since the last OnStartTurn; it is spent on tile entity
        /// durations and reset there.
        /// </summary>
        float elapsed;

        public event PlayerTurnDelegate OnPlayerTurn;

        public TurnHandler(Level level)
        {
            this.level = level;
            current = null;
        }

        public void RegisterEntity(IMobile mob)
        {
            mob.OnMove += mob_OnMove;
        }

        /// <summary>
        /// Clearing current here makes the next Tick choose a new mobile instead of driving one
        /// that has been unloaded.
        /// </summary>
        public void UnloadEntity(IMobile mob)
        {
            ActiveActions.RemoveFrom(mob);
            mob.Unpause();
            mob.OnMove -= mob_OnMove;

            if (current == mob)
            {
                current = null;
            }
        }

        private void mob_OnMove(IEntity entity, ref Point to, bool validateMove, bool checkReachable)
        {
            IMobile mob = entity as IMobile;

            if (mob == null)
            {
                return;
            }
        }

        /// <summary>
        /// Sets pause to whether the level shows the mobile's position.
        /// </summary>
        private void mob_OnTryPause(IMobile mobile, ref bool pause)
        {
            if (this.level.IsVisible(mobile.Position))
            {
                pause = true;
            }
            else
            {
                pause = false;
            }
        }

        /// <summary>
        /// Called only from StartTurn. If there is no player mobile it returns early and elapsed is
        /// not reset, so that time carries over to a later turn. Example: with elapsed 4, a
        /// Duration of 3 becomes -1 and Expired runs, while a Duration of 6 becomes 2 and Tick
        /// receives the mobile starting its turn.
        /// </summary>
        void OnStartTurn()
        {
            if (Engine.Player == null || Engine.Player.Mobile == null)
            {
                return;
            }

            foreach (IEntity entity in this.level.GetEntitiesAround(Engine.Player.Mobile))
            {
                ITileEntity tileEntity = entity as ITileEntity;
                if (tileEntity != null && tileEntity.Expires)
                {
                    tileEntity.Duration -= this.elapsed;
                    if (tileEntity.Duration <= 0)
                    {
                        tileEntity.Expired();
                    }
                    else
                    {
                        tileEntity.Tick(this.current);
                    }
                }
            }
            this.elapsed = 0;
        }

        public void StartTurn(TimeSpan gameTime)
        {
            if (current == null)
            {
                return;
            }
            
            OnStartTurn();
            current.StartTurn(gameTime);
        }

        #region Turn

        /// <summary>
        /// The player case raises OnPlayerTurn before StartTurn, while other mobiles start first. A
        /// turn can span many calls: while TakeTurn returns anything but Done, current stays set
        /// and the next call skips selection.
        /// </summary>
        public void Tick(Point position, TimeSpan gameTime)
        {
            if (current == null)
            {
                current = GetNextMobile(position);

                if (current == null)
                {
                    return;
                }

                if (current.IsPlayer)
                {
                    Report("Player's turn", current.ToString());

                    if (OnPlayerTurn != null)
                    {
                        OnPlayerTurn();
                    }

                    StartTurn(gameTime);
                }
                else
                {
                    StartTurn(gameTime);

                    if (current.IsVisible && current.BaseAggression == 0 && current is Zombie &&
                        !current.IsPlayer && !current.IsMinion)
                    {
                        Tutorial.ZombieVisible = true;
                    }

                    // Re-checked because current can be set to null from outside, as UnloadEntity
                    // and the Current setter do.
                    if (current != null) Report("{0}'s turn", current);
                }
            }

            if (current != null && current.Paused)
            {
                Report("{0}'s turn (cont)", current);
            }

            // A dead mobile ends its turn without a TakeTurn call.
            if (current != null && current.IsDead)
            {
                current.ResetTurn();
                current = null;
                return;
            }

            if (current != null && current.TakeTurn(gameTime) == TurnState.Done)
            {
                current.ResetTurn();
                current = null;
            }
        }

        /// <summary>
        /// Makes the chosen mobile the time origin. Example: NextTurn values 3, 5 and 8 give next
        /// 3; the others become 2 and 5, elapsed grows by 3 and next is set to 0. The zeroing comes
        /// after the loop because the loop reads next.NextTurn for each subtraction. The query is
        /// enumerated twice, once for FirstOrDefault and once for the loop.
        /// </summary>
        IMobile GetNextMobile(Point position)
        {
            var mobiles = level.GetMobiles(position.X - 13, position.Y - 13, 26, 26).OrderBy(mob => mob.NextTurn)
                .Where(mob => !mob.IsDead);

            IMobile next = mobiles.FirstOrDefault();

            if (next == null)
            {
                return null;
            }

            foreach (var mob in mobiles)
            {
                if (mob != next)
                {
                    mob.NextTurn -= next.NextTurn;
                }
            }
            elapsed += next.NextTurn;

            next.NextTurn = 0;
            return next;
        }

        /// <summary>
        /// Pairs a mobile with a copy of its NextTurn so GetTopMobiles can advance the copy instead
        /// of the mobile.
        /// </summary>
        class TurnMob
        {
            public float NextTurn;
            public IMobile Mobile;

            public TurnMob()
            {

            }

            public TurnMob(IMobile mobile)
            {
                Mobile = mobile;
                NextTurn = mobile.NextTurn;
            }
        }

        /// <summary>
        /// Lazy: yields up to number mobiles by repeatedly taking the lowest copied NextTurn and
        /// then adding that mobile's TurnTime, so one mobile can appear several times. Example: A
        /// at 2 and B at 5, both with TurnTime 10, and number 3 yield A, B, A. An empty area yields
        /// nothing.
        /// </summary>
        public IEnumerable<IMobile> GetTopMobiles(Point position, int number)
        {
            var mobiles = level.GetMobiles(position.X - 13, position.Y - 13, 26, 26, true);

            var turnList = mobiles.Select(x => new TurnMob { Mobile = x, NextTurn = x.NextTurn }).ToList();

            if (turnList.Count == 0) yield break;

            int i = 0;
            while (i < number)
            {
                var mob = turnList.OrderBy(tm => tm.NextTurn).FirstOrDefault();

                if (mob == null) yield break;
                
                yield return mob.Mobile;

                mob.NextTurn += mob.Mobile.TurnTime;

                i++;
            }
        }
        #endregion

        void Report(string str, params object[] args)
        {
            if(reporting)
                GameLog.Write(str, args);
        }
        #region Properties
        public Level Level
        {
            get { return level; }
        }

        public bool PlayersTurn
        {
            get { return current != null && current.IsPlayer; }
        }

        /// <summary>
        /// True only while the player holds the turn and is neither paused nor finished.
        /// </summary>
        public bool PlayerInput
        {
            get { return current != null && current.IsPlayer && !current.Paused && !current.TurnEnded; }
        }

        public bool Reporting
        {
            set { reporting = value; }
            get { return reporting; }
        }

        public bool Paused
        {
            get { return current == null ? false : current.Paused; }
        }

        /// <summary>
        /// Setting this bypasses GetNextMobile, so no counters are shifted.
        /// </summary>
        public IMobile Current
        {
           get {return current;}
           set {current = value;}
        }

        /// <summary>
        /// Reading this runs GetNextMobile, which shifts NextTurn values, adds to elapsed and
        /// zeroes the winner's counter; it does not set current.
        /// </summary>
        public IMobile Next
        {
            get
            {
                if (Engine.Player == null || Engine.Player.Mobile == null)
                {
                    return null;
                }

                return this.GetNextMobile(Engine.Player.Mobile.Position);
            }
        }
        #endregion 
    }

}
