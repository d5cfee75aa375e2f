/*
 * Handles the player's changes of body (death, possession, draining, cancelling and depossessing
 * back into an Imp), plus rest and fast-travel checks, the mouse path preview, item pickup and the
 * death-card screenshot. The possess window's accept and drain callbacks either chain an
 * AnimationAction into ActiveActions, whose trailing CallbackAction runs the matching *AnimEnd
 * method, or call that method directly. Each end step clears `possessing` and starts the next
 * mobile waiting in possessQueue, so queued possessions run one at a time. Depossession spawns an
 * Imp, builds its form list and animation, and DepossessAnimEnd moves the player into it. SetPath
 * and ClearPath share the lastPathFrom/lastPathTo cache.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Combat;
using Galsavel.Framework.AI.AStar;
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Environments;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.Input;
using MidBoss.Graphics;
using MidBoss.GUI;
using MidBoss.Items;
using MidBoss.PC;
using MidBoss.Steam;
using Galsavel.Framework.IO;
using System.IO;
using Galsavel.Framework.Xna.Audio;
using System.Diagnostics;
using System.Linq;
using MidBoss.Entities.StatusEffects;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Attributes;

namespace MidBoss.GameModes
{
    public partial class MainGame : SteppedGameMode, IMidBossGameMode
    {
        #region Events

        /// <summary>
        /// Runs when the player's body dies. An Imp body either respawns through the Depossess
        /// ability, when CanRespawn allows it, or ends the game. Any other body is depossessed back
        /// into an Imp. The two Depossess.Target calls differ only in their last argument: true on
        /// the Imp respawn path, false for the other bodies.
        /// </summary>
        private void PlayerDeath(ref bool cancelUnload, IMobile killedBy, IEnumerable<IEntity> allSources)
        {
            if (player.Mobile.FormName == "Imp")
            {
                if (CanRespawn)
                {
                    ClosePossessWindow(true);
                    CloseMenus(false);

                    // The Depossess ability is the only route out of a dead body, so a missing one
                    // throws at once rather than leaving the player stuck in a dead mobile.
                    Depossess depossess = (Depossess) player.GetAbilities().Where(abl => abl is Depossess).FirstOrDefault();
                    if (depossess == null)
                    {
                        throw new NullReferenceException("Depossess not found in player abilities.");                        
                    }

                    depossess.Target(player.Mobile, player.Mobile, true, null, true);
                }
                else
                {
                    // cancelUnload is a ref flag that the caller reads; only the game-over branch
                    // sets it.
                    cancelUnload = true;
                    gameOver = true;
                    DisableUI(false);

                    ClosePossessWindow(true);
                    CloseMenus(false);

                    // Picks the cause shown on the death card. A player killer gives "self" and
                    // any other killer gives its name. With no killer, the fallback is allSources.
                    // Example: allSources = [null, trap] has Count() 2, which counts nulls, so the
                    // "self" test fails and trap.Name is used. A lone player source gives "self",
                    // and no non-null source gives "unknown".
                    string sourceType = null;

                    if (killedBy != null)
                    {
                        if (killedBy.IsPlayer)
                        {
                            sourceType = "self";
                        }
                        else
                        {
                            sourceType = killedBy.Name;
                        }
                    }
                    else
                    {
                        if (allSources != null && allSources.Where(s => s != null).Count() > 0)
                        {
                            if (allSources.Count() == 1 && allSources.Where(s => s != null && s is IMobile && ((IMobile)s).IsPlayer).Take(1).Count() > 0)
                            {
                                sourceType = "self";
                            }
                            else
                            {
                                sourceType = allSources.Where(s => s != null).First().Name;
                            }
                        }
                        else
                        {
                            sourceType = "unknown";
                        }
                    }

                    // When the game-over text finishes, the game waits for any key. New Game Plus
                    // saves go back to the title screen; all others open the death card.
                    // sourceType is captured here, and deathCardSnapshot is read at key-press
                    // time, so it holds whatever GenerateDeathCard stored last.
                    this.gameOverText.OnDone += () =>
                    {
                        this.InputHandler.AnyKey((t, bok) => {
                            if (save.Header.NewGamePlus)
                            {
                                Manager.SwitchMode(new Titlescreen(Manager));
                            }
                            else
                            {
                                Manager.SwitchMode(new DeathCardMode(Manager, save, this.deathCardSnapshot, GetDeathCardColor(), sourceType));
                            }
                        });
                    };

                    this.gameOverText.Show(false);
                    
                    // The save is deleted as soon as the game is over, before the player dismisses
                    // the text.
                    this.save.Delete();
                    ((Manager)Manager).MusicEngine.PlayDeathMusic();

                    if (Engine.Player != null && Engine.Player.Stats != null)
                    {
                        Engine.Player.Stats.IncrementDiedCount();
                    }
                }
            }
            else
            {
                Depossess depossess = (Depossess) player.GetAbilities().Where(abl => abl is Depossess).FirstOrDefault();
                if (depossess == null)
                {
                    throw new NullReferenceException("Depossess not found in player abilities.");                        
                }                    

                depossess.Target(player.Mobile, player.Mobile, true, null, false);
            }
        }

        /// <summary>
        /// Accept handler of the possess window. It is ignored after game over. When animations are
        /// on, the swap is deferred until the possess animation ends. When they are off, only the
        /// giggle sound plays and the swap happens at once. The possess count in the stats goes up
        /// in both cases.
        /// </summary>
        private void Possess_OnAccept(Widget source)
        {
            if (gameOver)
            {
                return;
            }

            Sound specialPossessSound = Resources.GetSound("sound_possess_giggle");

            IMobile target = ((PossessWindow)source).Target;

            Log.WriteLine("Possessing mobile " + target.ToStringInvariant());

            ClosePossessWindow(false);

            if (Engine.OtherAnimations)
            {
                PossessAnimation animation = new PossessAnimation(player.Mobile, target, Resources.GetSound("sound_possession_possessing"), Resources.GetSound("sound_possession_giggle"));
                // The CallbackAction carries the target as its extra object, and the
                // three-argument PossessAnimEnd overload casts it back.
                AnimationAction playerAction = new AnimationAction(player.Mobile, animation) { Next = new CallbackAction(player.Mobile, PossessAnimEnd, target) };

                // Attaching the action as Next of the running action makes the possession finish
                // only after the current action completes.
                ActiveActions.ActiveAction.Next = playerAction;

                // Any running animation is cancelled before the new one is assigned, so the two do
                // not overlap on the player mobile.
                player.Mobile.CancelAnimation();
                player.Mobile.Animation = animation;

                animation.Start();
            }
            else
            {
                if (specialPossessSound != null)
                {
                    specialPossessSound.Play();
                }

                PossessAnimEnd(player.Mobile, target);
            }

            if (Engine.Player != null && Engine.Player.Stats != null)
            {
                Engine.Player.Stats.IncrementPossessCount();
            }
        }

        /// <summary>
        /// Adapter that matches the CallbackAction signature; extra is the target IMobile given
        /// when the action was built.
        /// </summary>
        private void PossessAnimEnd(IMobile mobile, CallbackAction action, object extra)
        {
            PossessAnimEnd(mobile, (IMobile)extra);
        }

        /// <summary>
        /// Completes a possession: the player takes over the target, the old body is unloaded, and
        /// turn and UI state move to the new body. The method ends by starting the next queued
        /// possession, if any.
        /// </summary>
        private void PossessAnimEnd(IMobile mobile, IMobile target)
        {
            Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_POSSESSION]);

            Tutorial.Possessed = true;

            IMobile oldMobile = mobile;
            
            // Mobiles around the old body that are targeting it are collected before the swap. The
            // old body is unloaded below, and these mobiles are then pointed at the new player
            // mobile.
            var auraTargets = new HashSet<IMobile>(level.GetMobilesAround(oldMobile, false, true, true).Where(mob => mob.Target == oldMobile));

            // randomForm is true when the player already owns the target's form; in that case the
            // forms window keeps its current selection.
            bool randomForm = player.HasForm(target.FormName);

            // SetMobileEvents comes right after Possess so that event handlers attach to the body
            // the player now controls.
            player.Possess(target);
            SetMobileEvents();

            level.UnloadEntity(oldMobile);

            foreach (IMobile aurTarget in auraTargets)
            {
                aurTarget.Target = player.Mobile;
            }

            // When the possessed mobile holds the current turn, it is unpaused and its turn is
            // ended so the turn handler can move on. NextTurn is then reset to TurnTime in either
            // case.
            if (TurnHandler.Current == target)
            {
                target.Unpause(true);
                target.EndTurn(false);
            }

            target.NextTurn = target.TurnTime;

            if (!randomForm)
            {
                formsWindow.SetCurrentForm(player.CurrentForm);
            }

            buffsWidget.Clear();

            formsWindow.UpdateLabels();

            CommitMenuChanges();

            // `possessing` must be cleared before StartPossession runs for the next queued mobile.
            possessing = false;

            if (possessQueue.Count > 0)
            {
                IMobile next = possessQueue.Dequeue();
                StartPossession(next);
            }

            // ToggleState(true) runs for each ability that is still toggled on, now that
            // player.Mobile is the new body.
            foreach (Ability abl in player.ActiveAbilities)
            {
                if (abl.ToggledOn)
                {
                    abl.ToggleState(true);
                }
            }
        }

        /// <summary>
        /// Damage to any mobile other than the player is ignored. Player damage stops resting and
        /// fast travel, and each interruption writes its own log line.
        /// </summary>
        private void Mobile_OnDamage(IMobile mobile, int dam, bool critical, DamageType dmgType, IMobile source, IEnumerable<IEntity> allSources = null)
        {
            if (!mobile.IsPlayer)
            {
                return;
            }

            if (resting)
            {
                StopResting();
                GameLog.Write(Engine.Colors.DetrimentalLog, "Rest interrupted!");
            }

            if (traveling)
            {
                StopTraveling();
                GameLog.Write(Engine.Colors.DetrimentalLog, "Fast travel interrupted!");
            }
        }

        /// <summary>
        /// Drain handler of the possess window. Unlike possession, it always plays DrainAnimation,
        /// whatever Engine.OtherAnimations is set to. DrainAnimEnd runs through the chained
        /// CallbackAction, with the target as its extra object.
        /// </summary>
        private void Possess_OnDrain(Widget source)
        {
            if (gameOver)
            {
                return;
            }

            ClosePossessWindow(true);

            IMobile target = ((PossessWindow)source).Target;

            Log.WriteLine("Draining mobile " + target.ToStringInvariant());

            ClosePossessWindow(false);

            DrainAnimation animation = new DrainAnimation(target, player.Mobile);
            AnimationAction playerAction = new AnimationAction(player.Mobile, animation) { Next = new CallbackAction(player.Mobile, DrainAnimEnd, target) };
            
            ActiveActions.ActiveAction.Next = playerAction;

            player.Mobile.CancelAnimation();
            player.Mobile.Animation = animation;

            animation.Start();
        }

        /// <summary>
        /// Adapter that matches the CallbackAction signature; extra is the drained target.
        /// </summary>
        private void DrainAnimEnd(IMobile mobile, CallbackAction action, object extra)
        {
            DrainAnimEnd(mobile, (IMobile)extra);
        }

        /// <summary>
        /// The player stays paused while more possessions are queued, because the next one starts
        /// below.
        /// </summary>
        private void DrainAnimEnd(IMobile mobile, IMobile target)
        {
            if (possessQueue.Count == 0)
            {
                player.Mobile.Unpause(true);
            }

            // Heals 10% of the target's max health plus 10% of the player's, each rounded
            // separately. Example: a target with max 50 and a player with max 120 give Round(5) +
            // Round(12) = 17 healing.
            player.Mobile.Heal(Calc.Round(0.1 * target.Health.Max) + Calc.Round(0.1 * player.Mobile.Health.Max), player.Mobile);

            target.Despawn();

            possessing = false;

            if (possessQueue.Count > 0)
            {
                IMobile next = possessQueue.Dequeue();
                StartPossession(next);
            }
        }
        
        /// <summary>
        /// Declining a possession still despawns the target, then closes the window and moves on to
        /// the next queued mobile, just as draining does.
        /// </summary>
        private void Possess_OnCancel(Widget source)
        {
            if (possessQueue.Count == 0)
            {
                player.Mobile.Unpause(true);
            }

            IMobile target = ((PossessWindow)source).Target;

            target.Despawn();

            ClosePossessWindow(true);

            possessing = false;

            if (possessQueue.Count > 0)
            {
                IMobile next = possessQueue.Dequeue();
                StartPossession(next);
            }
        }
        
        /// <summary>
        /// Creates the Imp that the player returns to and sets it through the ref newMobile. It
        /// then plays the depossess animation or calls DepossessAnimEnd directly. The Imp appears
        /// at the current position, or at a respawn point when isRespawn is set: the level's point
        /// first, then the player's own.
        /// </summary>
        private void Mobile_OnDepossess(IMobile mobile, ref IMobile newMobile, bool involuntary, List<Form> newForms, bool isRespawn)
        {
            Log.WriteLine("Depossessing mobile " + player.Mobile);

            Point spawnLocation;
            
            if (!isRespawn)
            {
                spawnLocation = new Point(player.Mobile.X, player.Mobile.Y);
            }
            else
            {
                spawnLocation = level.RespawnLocation ?? player.RespawnLocation;
            }

            IMobile imp = (IMobile)Spawner.SpawnEntity(typeof(Imp), level.Floor, spawnLocation.X, spawnLocation.Y, null, true);
            newMobile = imp;
            newMobile.Seed = level.EntitySeedGenerator.Next();

            // Builds the Imp's form list from its cached equips. newForms overwrite entries from
            // index 1 upward, so slot 0 is kept, and anything past the end is appended. Example:
            // cached [A, B] with newForms [X, Y] gives [A, X, Y]. This list is only used to color
            // the Imp; DepossessAnimEnd equips newForms itself.
            List<Form> randomEquips = player.GetCachedFormEquips(imp.FormName).ToList();

            if (newForms != null)
            {
                int index = 1;

                foreach (Form equip in newForms)
                {
                    if (randomEquips.Count > index)
                    {
                        randomEquips[index] = equip;
                    }
                    else
                    {
                        randomEquips.Add(equip);
                    }

                    index++;
                }
            }

            // A life is taken only while Lives is at least 0. Example: Lives 2 becomes 1 and the
            // log says "1 extra life remaining"; Lives 0 becomes -1 and it says "no extra lives
            // remaining". With Lives already negative, no life is taken and the plain respawn
            // message is logged.
            if (isRespawn)
            {
                if (player.Lives >= 0)
                {
                    player.Lives -= 1;

                    GameLog.Write(Engine.Colors.DetrimentalLog, $"You died and lost a life, {(player.Lives > 0 ? player.Lives.ToStringInvariant() : "no")} extra {(player.Lives == 1 ? "life" : "lives")} remaining.");
                }
                else
                {
                    GameLog.Write(Engine.Colors.DetrimentalLog, $"You died and respawned at the start of this floor.");
                }
            }

            Player.SetMobileColor(imp, randomEquips);

            Sound depossessSound = Resources.GetSound("sound_depossess");

            if (Engine.OtherAnimations)
            {
                DepossessAnimation animation = new DepossessAnimation(player.Mobile, imp, depossessSound);
                
                if (!ActiveActions.HasActiveAction)
                {
                    // If there isn't an active action, there's typically no way to cancel the animation with movement input, so we add a queue,
                    // to prevent it from getting stuck (eg. as a result of previous action's end events adding to the queue erroneously)
                    AnimationAction playerAction = new AnimationAction(player.Mobile, animation) { Next = new CallbackAction(player.Mobile, DepossessAnimEnd, new List<object>() { imp, involuntary, newForms, isRespawn }) };
                    ActiveActions.AddToQueue(playerAction);

                    player.Mobile.CancelAnimation();
                    player.Mobile.Animation = animation;

                    animation.Start();
                }
                else
                {
                    // An action is already running, so the end step hooks into the animation's
                    // OnFinish instead of the action queue. A cancelled animation skips
                    // DepossessAnimEnd.
                    player.Mobile.CancelAnimation();
                    player.Mobile.Animation = animation;

                    animation.OnFinish += (a, cancelled) =>
                    {                        
                        if (!cancelled)
                        {
                            DepossessAnimEnd(player.Mobile, imp, involuntary, newForms, isRespawn);
                        }
                    };

                    animation.Start();
                }
            }
            else
            {
                if (depossessSound != null)
                {
                    depossessSound.Play();
                }

                DepossessAnimEnd(player.Mobile, imp, involuntary, newForms, isRespawn);
            }
            
            // Involuntary depossession is counted as a death, and a voluntary one as a depossess.
            if (Engine.Player != null && Engine.Player.Stats != null)
            {
                if (involuntary)
                {
                    Engine.Player.Stats.IncrementDiedCount();
                }
                else
                {
                    Engine.Player.Stats.IncrementDepossessCount();
                }
            }

            // InvokeRespawn runs after every depossession, whether or not it was a respawn.
            level.InvokeRespawn();
        }

        /// <summary>
        /// Unpacks the list built in Mobile_OnDepossess: the Imp, involuntary, newForms and an
        /// optional isRespawn, which defaults to false when absent.
        /// </summary>
        private void DepossessAnimEnd(IMobile mobile, CallbackAction action, object extra)
        {
            List<object> vars = (List<object>)extra;
            DepossessAnimEnd(mobile, (IMobile)vars[0], (bool)vars[1], (List<Form>)vars[2], vars.Count > 3 ? (bool)vars[3] : false);
        }

        /// <summary>
        /// Moves the player into the spawned Imp and sets its resources as fractions of its max.
        /// Involuntary exits start at 15%, or at 100% when respawning. Voluntary exits carry over
        /// the old body's fraction plus 0.3, capped at 1, and these fractions are read from
        /// player.Mobile before Possess replaces it. Example: health 40/100 gives 0.7, so an Imp
        /// with max 60 gets 42.
        /// </summary>
        private void DepossessAnimEnd(IMobile curMobile, IMobile possessTarget, bool involuntary, List<Form> newForms, bool isRespawn)
        {
            curMobile.Unpause(false);
            possessTarget.Unpause(false);
            
            IMobile newMobile = possessTarget;
            IMobile oldMobile = curMobile;

            float healthPercent;
            float staminaPercent;
            float manaPercent;

            if (involuntary)
            {
                healthPercent = isRespawn ? 1f : 0.15f;
                staminaPercent = isRespawn ? 1f : 0.15f;
                manaPercent = isRespawn ? 1f : 0.15f;
            }
            else
            {
                healthPercent = Math.Min((player.Mobile.Health.Current / player.Mobile.Health.Max) + 0.3f, 1f);
                staminaPercent = Math.Min((player.Mobile.Stamina.Current / player.Mobile.Stamina.Max) + 0.3f, 1f);
                manaPercent = Math.Min((player.Mobile.Mana.Current / player.Mobile.Mana.Max) + 0.3f, 1f);
            }

            player.Possess(newMobile);
            
            // newForms are equipped into slots 1 and up, matching the list used to color the Imp.
            if (newForms != null)
            {
                int index = 1;

                foreach (Form equip in newForms)
                {
                    player.SetEquippedForm(index, equip);
                    index++;
                }
            }

            newMobile.Health.Current = healthPercent * newMobile.Health.Max;
            newMobile.Stamina.Current = staminaPercent * newMobile.Stamina.Max;
            newMobile.Mana.Current = manaPercent * newMobile.Mana.Max;

            // The old body is unloaded only after the new one's stats are set.
            level.UnloadEntity(oldMobile);

            buffsWidget.Clear();

            formsWindow.UpdateLabels();

            CommitMenuChanges();
            
            StatusEffect.ProcessAuras(newMobile);

            foreach (Ability abl in player.ActiveAbilities)
            {
                if (abl.ToggledOn)
                {
                    abl.ToggleState(true);
                }
            }
            
            // Events are attached last, after all state changes on the new body.
            SetMobileEvents();
        }
        #endregion

        /// <summary>
        /// Rest is refused during travel, in menus, after game over, while targeting, or while a
        /// modal or prompt is open. It is also refused when mana and stamina are both full; health
        /// is not checked. When the turn display is hidden, rest is allowed without scanning nearby
        /// mobiles.
        /// </summary>
        private bool CanRest()
        {
            if (traveling)
            {
                return false;
            }

            if (InMenu)
            {
                return false;
            }

            if (gameOver)
            {
                return false;
            }

            if (targeting || GUI.Modal || GUI.GetPrompt() != null)
            {
                return false;
            }
            

            if (player.Mobile.Mana >= player.Mobile.Mana.Max && player.Mobile.Stamina >= player.Mobile.Stamina.Max)
            {
                return false;
            }

            if (!turnDisplay.Visible)
            {
                return true;
            }

            // Any nearby hostile mobile, or an aggroed mobile targeting the player, blocks
            // resting.
            foreach (IMobile mob in level.GetMobilesAround(player.Mobile, false, true, true))
            {
                if (mob.AggroType == AggressionType.Hostile || (mob.Aggro && mob.Target == player.Mobile))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the path preview toward movePos, or toward the mouse tile when none is given, and
        /// stores it in render.Path. The call returns early when from and to match the last
        /// computed pair.
        /// </summary>
        private void SetPath(Point? movePos = null)
        {
            if (player == null || player.Mobile == null)
            {
                return;
            }

            if (!render.Camera.MouseHasTarget && movePos == null)
            {
                return;
            }

            Point to = movePos != null ? movePos.Value : render.Camera.MouseTarget;
            Point from = player.Mobile.Position;

            if (to == lastPathTo && from == lastPathFrom)
            {
                return;
            }
            
            LinkedList<Point> path = new LinkedList<Point>();
            // With maxSearchAttempts at 1, both the straight ray and the A* walk add at most one
            // point, so the preview is the player position plus one step.
            const int maxSearchAttempts = 1;
            int attempts = 0;

            List<Point> straightPath = new List<Point>();
            bool straight = true;

            // If the target is adjacent and holds an attackable entity, path straight to it
            bool skipStraight = false;

            // When the target tile is within one tile and either the horizontal or the vertical
            // neighbour toward it is walkable, an attackable entity other than the player at the
            // target makes the path just [to]. The straight and A* searches are then skipped.
            if (player != null && player.Mobile != null)
            {
                Point playerPos = player.Mobile.Position;
                if (Math.Abs(to.X - playerPos.X) <= 1 && Math.Abs(to.Y - playerPos.Y) <= 1)
                {
                    Tile horTile = level[playerPos.X + (to.X > playerPos.X ? 1 : -1), playerPos.Y];
                    if (horTile.IsWalkable || level[playerPos.X, playerPos.Y + (to.Y > playerPos.Y ? 1 : -1)].IsWalkable)
                    {
                        foreach (IEntity ent in level.GetEntitiesAround(to.X, to.Y, 1, 1))
                        {
                            if (ent != player.Mobile && ent is IAttackable)
                            {
                                path = new LinkedList<Point>();

                                path.AddLast(to);

                                skipStraight = true;

                                break;
                            }
                        }
                    }
                }
            }

            if (!skipStraight)
            {
                // Walks the grid ray from the player and skips the start cell. A point is accepted
                // if it is walkable, reachable from the previous point, and either free of
                // blockers, the target itself, or not visible. Hidden blockers therefore do not
                // cut the preview. Any rejected point sets straight to false.
                GridRay ray = new GridRay(from, to);
                Point prev = from;

                while (!ray.Done)
                {
                    if (attempts >= maxSearchAttempts)
                    {
                        break;
                    }

                    Point p = ray.Step();

                    if (p == from)
                    {
                        continue;
                    }

                    Tile tile = level[p.X, p.Y];

                    if (tile.IsWalkable && level.Reachable(p.X, p.Y, prev) && (!level.HasBlockers(p.X, p.Y, 1, 1, false, true, true) || p == to || !level.IsVisible(p)))
                    {
                        straightPath.Add(p);
                    }
                    else
                    {
                        straight = false;
                        break;
                    }

                    prev = p;

                    attempts++;
                }
            }

            // A* is tried only when the straight ray was rejected and the target tile is both
            // explored and walkable. The walk stops at the first unwalkable node, or at a node
            // with visible blockers that is not the target.
            if (!skipStraight && !straight)
            {
                Tile endTile = level[to.X, to.Y];

                if (endTile.Explored)
                {
                    if (level[to.X, to.Y].IsWalkable)
                    {
                        var aStarPath = level.GetPath(from, to);
                        attempts = 0;

                        foreach (IPathNode node in aStarPath)
                        {
                            if (attempts >= maxSearchAttempts)
                            {
                                break;
                            }

                            if (node is GridNode gn)
                            {
                                Point pathPt = new Point(gn.X, gn.Y);

                                if (!level[gn.X, gn.Y].IsWalkable || (level.HasBlockers(gn.X, gn.Y, 1, 1, false, true, true) && pathPt != to && level.IsVisible(pathPt)))
                                {
                                    break;
                                }

                                path.AddLast(new Point(gn.X, gn.Y));
                            }

                            attempts++;
                        }
                    }
                }
            }

            // When A* gave nothing, the accepted straight points are used instead.
            if (path.Count == 0)
            {
                foreach (Point straightPt in straightPath)
                {
                    path.AddLast(straightPt);
                }
            }

            // The player's position is prepended so the path starts at the player. An empty result
            // becomes null, which clears the preview.
            if (path.Count > 0)
            {
                path.AddFirst(player.Mobile.Position);
            }
            else
            {
                path = null;
            }

            render.Path = path;

            lastPathFrom = from;
            lastPathTo = to;
        }

        /// <summary>
        /// Resetting the cache to (-1, -1) makes the next SetPath call miss the early return and
        /// recompute the path.
        /// </summary>
        private void ClearPath()
        {
            lastPathFrom = new Point(-1, -1);
            lastPathTo = new Point(-1, -1);
            render.Path = null;
        }

        /// <summary>
        /// Adds an item to the inventory, or equips it straight from the floor when useEquip is
        /// set. An inventory entry with the same reference or ID counts as a duplicate, and the
        /// message gets "(no reference match)" when only the ID matched.
        /// </summary>
        public void PickupItem(IItem item, bool useEquip = false)
        {
            if (item != null)
            {
                foreach (IItem pi in player.Inventory)
                {
                    if (pi != null)
                    {
                        if (pi == item || pi.ID == item.ID)
                        {
                            bool refMatch;
                            if (pi == item)
                            {
                                refMatch = false;
                            }
                            else
                            {
                                refMatch = true;
                            }

                            string error = "Dupe detected in PickupItem: " + item + " and " + pi;

                            if (refMatch)
                            {
                                error += " (no reference match)";
                            }

                            // Under debug or an attached debugger the duplicate throws. Otherwise
                            // the exception is thrown and caught so it is logged with a stack
                            // trace. The floor item is then removed from the level and not added.
                            if (Engine.Debug || Debugger.IsAttached)
                            {
                                throw new Exception(error);
                            }
                            else
                            {
                                try
                                {
                                    throw new Exception(error);
                                }
                                catch (Exception e)
                                {
                                    Log.WriteException(LogType.Error, e);
                                }

                                level.RemoveEntity(item);

                                equipWindow.UpdateItems();

                                return;
                            }
                        }
                    }
                }
            }

            if (!useEquip)
            {
                // Add returns false when the inventory is full. The item then stays on the floor
                // and the "nope" sound plays.
                if (player.Inventory.Add(item))
                {
                    level.RemoveEntity(item);

                    Resources.GetSound("sound_pickup").Play();
                    Engine.ParticleSystem.RemoveByTag(item);
                    item.OnPickedUp(Engine.Player.Mobile);
                }
                else
                {
                    Resources.GetSound("sound_nope").Play();
                    GameLog.Write("Inventory full");
                }
            }
            else
            {
                if (!equipWindow.UseEquipFromFloor(item))
                {
                    Resources.GetSound("sound_nope").Play();
                }
                else
                {
                    // After a successful equip from the floor, only IEquippable items are removed
                    // from the level and have their particles cleared.
                    if (item is IEquippable)
                    {
                        level.RemoveEntity(item);
                        Engine.ParticleSystem.RemoveByTag(item);
                        item.OnPickedUp(Engine.Player.Mobile);
                    }
                }
            }

            if (equipWindow != null)
            {
                equipWindow.UpdateItems();
            }

            // Mouse movement is cancelled only after a normal pickup, not after equipping from the
            // floor.
            if (!useEquip)
            {
                CancelMouseMovement();
            }
        }
        
        /// <summary>
        /// Returns early after game over, while resting or traveling, while targeting, while a
        /// modal or prompt is open, or when the player has no mobile.
        /// </summary>
        private void FollowMousePath()
        {
            if (gameOver)
            {
                return;
            }

            if (resting || traveling)
            {
                return;
            }

            if (targeting || GUI.Modal || GUI.GetPrompt() != null)
            {
                return;
            }

            if (player != null)
            {
                IMobile target = player.Mobile;

                if (target == null)
                {
                    return;
                }
            }
        }
        
        /// <summary>
        /// Copies the current BaseTarget frame into a separate texture for the death card. The
        /// render target is saved as PNG bytes in memory, and the bytes are then loaded back as a
        /// new Texture2D.
        /// </summary>
        public void GenerateDeathCard()
        {
            Log.WriteLine("Saving screen for death card");

            byte[] png;

            using (MemoryStream ms = new MemoryStream())
            {
                Log.WriteLine("BaseTarget.SaveAsPng...");
                BaseTarget.SaveAsPng(ms, BaseTarget.Width, BaseTarget.Height);

                png = ms.ToArray();
            }

            using (MemoryStream ms = new MemoryStream(png))
            {
                Log.WriteLine("Texture2D.FromStream...");
                deathCardSnapshot = Texture2D.FromStream(GraphicsDevice, ms); // the PNG is already BaseTarget's size
            }

            Log.WriteLine("Death card snapshot done");
        }

        /// <summary>
        /// Uses the same UI checks as CanRest, and also refuses while already resting. It does not
        /// check whether mana or stamina is full. Nearby mobiles block only when their AggroType is
        /// Hostile; aggroed mobiles targeting the player do not.
        /// </summary>
        private bool CanFastTravel()
        {
            if (resting || traveling)
            {
                return false;
            }

            if (InMenu)
            {
                return false;
            }

            if (gameOver)
            {
                return false;
            }

            if (targeting || GUI.Modal || GUI.GetPrompt() != null)
            {
                return false;
            }

            if (!turnDisplay.Visible)
            {
                return true;
            }
            
            foreach (IMobile mob in level.GetMobilesAround(player.Mobile, false, true, true))
            {
                if (mob.AggroType == AggressionType.Hostile)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
