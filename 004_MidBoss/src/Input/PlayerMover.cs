/*
 * Turns per-direction key states and a one-shot mouse direction into moves of the player's mobile,
 * once per Update. With Engine.MultiKeyDiagonals on, two held keys merge into one direction. From
 * Idle, a single key only starts a move, which later becomes a real move, for example when a
 * second key extends it or Engine.MultiKeyTimeout passes. State, read from the turn handler and
 * the mobile, decides whether a new direction moves now, is only recorded, or first finishes a
 * started move. Move and StartMove report through the OnBlocked, OnMove, OnStartMove and OnEndMove
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using MidBoss.Entities;
using MidBoss.GameModes;
using MidBoss.GUI;
using MidBoss.PC;

namespace MidBoss.Input {
  public class PlayerMover {
    MainGame game;
    Player player;
    /// <summary>
    /// Held state per direction, set by the caller. The constructor fills all eight entries so the
    /// indexer lookups in Update find every direction.
    /// </summary>
    public Dictionary<Direction, KeyState> Keys;
    Dictionary<Direction, KeyState> prev;

    /// <summary>
    /// One-shot override from the mouse: Update uses it instead of the keys and then clears it.
    /// </summary>
    Direction mouseDirection = Direction.None;
    /// <summary>
    /// Direction held or recorded across Updates. None means nothing was held on the last Update.
    /// </summary>
    Direction currentDirection = Direction.None;
    /// <summary>
    /// Time since StartMove. Reaching Engine.MultiKeyTimeout commits the started move.
    /// </summary>
    TimeSpan multiTimeout;

    public event MovementBlockedDelegate OnBlocked;
    public event PlayerMovementDelegate OnMove;
    public event PlayerMovementDelegate OnStartMove;
    public event PlayerEndMovementDelegate OnEndMove;

    bool currentCombi;
    /// <summary>
    /// Set after a failed Move so that OnBlocked fires once per blocked run. Cleared by a
    /// successful move, a key release or Reset.
    /// </summary>
    bool wasBlocked;

    /// <summary>
    /// Grows while a direction is held and falls back to Engine.MoveDuration when none is.
    /// </summary>
    TimeSpan keyRepeat;

    public PlayerMover (MainGame game, Player player)
    {
      this.game = game;
      this.player = player;

      Keys = new Dictionary<Direction, KeyState>();
      prev = new Dictionary<Direction, KeyState>();
      Keys[Direction.Left] = KeyState.Up;
      Keys[Direction.Right] = KeyState.Up;
      Keys[Direction.Up] = KeyState.Up;
      Keys[Direction.Down] = KeyState.Up;
      Keys[Direction.UpLeft] = KeyState.Up;
      Keys[Direction.UpRight] = KeyState.Up;
      Keys[Direction.DownLeft] = KeyState.Up;
      Keys[Direction.DownRight] = KeyState.Up;

      CopyState();
    }

    void CopyState ()
    {
      foreach (KeyValuePair<Direction, KeyState> pair in Keys) {
        prev[pair.Key] = Keys[pair.Key];
      }
    }

    public void Update (TimeSpan elapsed)
    {
      if (Mobile == null)
        return; //No mobile to control;

      bool combi = false;
      Direction dir = Direction.None;

      // Two cardinal keys give their diagonal, and two diagonals sharing a side give that side,
      // both with combi set. Keys are tested in the order Left, Up, Right, Down, then the
      // diagonals, and opposite keys do not merge: Left with Right held gives plain Left.
      if (mouseDirection == Direction.None) {
        if (Engine.MultiKeyDiagonals) {
          if (Keys[Direction.Left] == KeyState.Down) {
            if (Keys[Direction.Up] == KeyState.Down) {
              dir = Direction.UpLeft;
              combi = true;
            }
            else if (Keys[Direction.Down] == KeyState.Down) {
              dir = Direction.DownLeft;
              combi = true;
            }
            else {
              dir = Direction.Left;
            }
          }
          else if (Keys[Direction.Up] == KeyState.Down) {
            if (Keys[Direction.Left] == KeyState.Down) {
              dir = Direction.UpLeft;
              combi = true;
            }
            else if (Keys[Direction.Right] == KeyState.Down) {
              dir = Direction.UpRight;
              combi = true;
            }
            else {
              dir = Direction.Up;
            }
          }
          else if (Keys[Direction.Right] == KeyState.Down) {
            if (Keys[Direction.Up] == KeyState.Down) {
              dir = Direction.UpRight;
              combi = true;
            }
            else if (Keys[Direction.Down] == KeyState.Down) {
              dir = Direction.DownRight;
              combi = true;
            }
            else {
              dir = Direction.Right;
            }
          }
          else if (Keys[Direction.Down] == KeyState.Down) {
            if (Keys[Direction.Left] == KeyState.Down) {
              dir = Direction.DownLeft;
              combi = true;
            }
            else if (Keys[Direction.Right] == KeyState.Down) {
              dir = Direction.DownRight;
              combi = true;
            }
            else {
              dir = Direction.Down;
            }
          }
          else if (Keys[Direction.UpLeft] == KeyState.Down) {
            if (Keys[Direction.UpRight] == KeyState.Down) {
              dir = Direction.Up;
              combi = true;
            }
            else if (Keys[Direction.DownLeft] == KeyState.Down) {
              dir = Direction.Left;
              combi = true;
            }
            else {
              dir = Direction.UpLeft;
            }
          }
          else if (Keys[Direction.UpRight] == KeyState.Down) {
            if (Keys[Direction.UpLeft] == KeyState.Down) {
              dir = Direction.Up;
              combi = true;
            }
            else if (Keys[Direction.DownRight] == KeyState.Down) {
              dir = Direction.Right;
              combi = true;
            }
            else {
              dir = Direction.UpRight;
            }
          }
          else if (Keys[Direction.DownLeft] == KeyState.Down) {
            if (Keys[Direction.UpLeft] == KeyState.Down) {
              dir = Direction.Left;
              combi = true;
            }
            else if (Keys[Direction.DownRight] == KeyState.Down) {
              dir = Direction.Down;
              combi = true;
            }
            else {
              dir = Direction.DownLeft;
            }
          }
          else if (Keys[Direction.DownRight] == KeyState.Down) {
            if (Keys[Direction.UpRight] == KeyState.Down) {
              dir = Direction.Right;
              combi = true;
            }
            else if (Keys[Direction.DownLeft] == KeyState.Down) {
              dir = Direction.Down;
              combi = true;
            }
            else {
              dir = Direction.DownRight;
            }
          }
        }
        else {
          // Without combining, the first held direction the dictionary enumerates wins.
          foreach (KeyValuePair<Direction, KeyState> pair in Keys) {
            if (pair.Value == KeyState.Down) {
              dir = pair.Key;
              break;
            }
          }
        }
      }
      else {
        // Consume the mouse direction so it acts for one Update only.
        dir = mouseDirection;
        mouseDirection = Direction.None;
      }

      if (currentDirection != Direction.None)
        keyRepeat += elapsed;
      else
        keyRepeat = Engine.MoveDuration;

      // A started move waits for a second key. Once the timeout elapses, it is committed in the
      // mobile's current direction.
      if (State == MoveState.Started) {
        multiTimeout += elapsed;
        if (multiTimeout >= Engine.MultiKeyTimeout) {
          Move (player.Mobile.Direction);
        }
      }

      if (dir != Direction.None) {
        // On a fresh press from Idle, a combined direction moves at once, while a single one only
        // starts a move so a second key can still make it diagonal. In any other state the
        // direction is just recorded.
        if (currentDirection == Direction.None) {
          if (State == MoveState.Idle) {
            if (combi)
              Move (dir);
            else
              StartMove (dir);
            currentDirection = dir;
            currentCombi = combi;
          }
          else {
            currentDirection = dir;
            currentCombi = combi;
          }
        }
        else {
          if (dir != currentDirection) {
            if (State == MoveState.Started) {
              if (combi) {
                // The new combined direction extends the started one, for example Left held and
                // then Up added gives UpLeft. Move therefore goes straight to the combined
                // direction and skips the Move in the old direction below.
                if ((currentDirection == Direction.Left && (dir == Direction.UpLeft || dir == Direction.DownLeft)) ||
                    (currentDirection == Direction.Right && (dir == Direction.UpRight || dir == Direction.DownRight)) ||
                    (currentDirection == Direction.Up && (dir == Direction.UpLeft || dir == Direction.UpRight)) ||
                    (currentDirection == Direction.Down && (dir == Direction.DownLeft || dir == Direction.DownRight)) ||
                    (currentDirection == Direction.UpLeft && (dir == Direction.Up || dir == Direction.Left)) ||
                    (currentDirection == Direction.UpRight && (dir == Direction.Up || dir == Direction.Right)) ||
                    (currentDirection == Direction.DownLeft && (dir == Direction.Down || dir == Direction.Left)) ||
                    (currentDirection == Direction.DownRight && (dir == Direction.Down || dir == Direction.Right))) {
                  Move (dir);
                  currentDirection = dir;
                  currentCombi = combi;
                  goto SkipDirectionCheck;
                }
              }
            }

            //Move in the currently pressed direction to check if it can be moved in,
            //before allowing the next direction to decide on what it wants
            if (State == MoveState.Started)
            {
              Move (currentDirection);
              currentDirection = dir;
              currentCombi = combi;
            }
            else if (State == MoveState.Busy) {
              currentDirection = dir;
              currentCombi = combi;
            }
            else {
              Move (currentDirection);
              currentDirection = dir;
              currentCombi = combi;
            }
          }
        }
      }
      else {
        // On release, capture the direction and blocked flag before clearing them, so OnEndMove
        // reports the run that just ended.
        Direction dir2 = currentDirection;
        bool wasBlocked = this.wasBlocked;
        currentCombi = false;
        currentDirection = Direction.None;
        this.wasBlocked = false;

        if (dir2 != Direction.None) {
          if (OnEndMove != null) {
            OnEndMove (dir2, wasBlocked);
          }
        }
      }

    SkipDirectionCheck:

      if (currentDirection != Direction.None) {
        // A held direction repeats on each Update that finds State Idle: here a combined direction
        // starts a move, and a single one moves at once.
        if (State == MoveState.Idle) {
          if (currentCombi)
            StartMove (currentDirection);
          else
            Move (currentDirection);
        }
      }

      CopyState ();
    }

    void Move (Direction dir)
    {
      // Returns without effect when the game disallows movement, leaving wasBlocked and the events
      // untouched.
      if (!game.CanMove ())
        return;

      Tutorial.Moved = true;

      // A refused move raises OnBlocked only on the first failure since the last success, release
      // or Reset.
      if (!Mobile.Move (dir)) {
        if (!wasBlocked && OnBlocked != null) {
          OnBlocked ();
        }

        wasBlocked = true;

        return;
      }

      wasBlocked = false;

      if (OnMove != null)
        OnMove ();
    }

    void StartMove (Direction dir)
    {
      if (!game.CanMove ())
        return;

      // Acts only from Idle. multiTimeout restarts so that Update measures the wait from this
      // start.
      if (State == MoveState.Idle) {
        Mobile.StartMove (dir);
        multiTimeout = TimeSpan.Zero;

        if (OnStartMove != null)
          OnStartMove ();
      }
    }

    public MoveState State {
      get {
        // Checked in order: a started move on the player's turn is Started, otherwise accepted
        // input is Idle, and anything else is Busy.
        if (game.TurnHandler.PlayersTurn && Mobile.MoveStarted)
          return MoveState.Started;
        if (game.TurnHandler.PlayerInput)
          return MoveState.Idle;
        return MoveState.Busy;
      }
    }

    public void CancelAnimation ()
    {
      if (Mobile != null && Mobile.Moving) {
        Mobile.CancelAnimation ();
      }
    }

    public void Reset ()
    {
      // Iterates a copied key list so the dictionary is not being enumerated while its values are
      // written.
      foreach (Direction key in Keys.Keys.ToList()) {
        prev[key] = Keys[key] = KeyState.Up;
      }

      mouseDirection = Direction.None;
      wasBlocked = false;
    }

    /// <summary>
    /// Set by the caller, then read and cleared by the next Update, where it overrides the keys.
    /// </summary>
    public Direction MouseDirection {
      get {
        return mouseDirection;
      }
      set {
        mouseDirection = value;
      }
    }

    public Player Player {
      get {
        return player;
      }
    }

    public IMobile Mobile {
      get {
        return player.Mobile;
      }
    }

    public bool WasBlocked {
      get {
        return wasBlocked;
      }
      set {
        wasBlocked = value;
      }
    }
  }
}
