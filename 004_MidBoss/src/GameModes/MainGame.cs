/*
 * Binds mouse and keyboard input to the main game's actions and holds the handlers those bindings
 * call. Every binding passes its callback through PreInputHandler, so one shared entry point sees
 * each input before the action runs. Most handlers read the mode's shared flags (resting,
 * traveling, gameOver, targeting, itemLabelsToggled) and TurnHandler.PlayerInput to decide whether
 * to act. The equip-window handlers also require that window to be visible before they forward to
 * it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xna.Particles;
using TextureFontLib;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.GUI;
using MidBoss.Graphics;
using MidBoss.Input;
using MidBoss.Items;
using MidBoss.PC;
using Keyboard = Microsoft.Xna.Framework.Input.Keyboard;
using Mouse = Microsoft.Xna.Framework.Input.Mouse;
using ButtonState = Microsoft.Xna.Framework.Input.ButtonState;

namespace MidBoss.GameModes
{
    public partial class MainGame : SteppedGameMode, IMidBossGameMode
    {
        public override void BindKeys()
        {
            // The base class bindings are registered before the game's own.
            base.BindKeys();

            Log.WriteLine("Binding game keys");

            // Wraps a handler in a lambda with the InputCallback signature that forwards the same
            // four arguments, plus the handler itself, to PreInputHandler. PreInputHandler is
            // therefore what decides whether and how the wrapped handler runs, for every binding
            // below.
            Func<InputCallback, InputCallback> preInputHandler = callback => ((t, input, info, eventType) => PreInputHandler(t, input, info, eventType, callback));

            // Mouse actions
            inputHandler.Bind(MouseButton.Left, Cursor.Target, MouseEvent.Up, preInputHandler(ConfirmTarget));
            // In targeting mode, releasing the left button confirms the target and releasing the
            // right button cancels targeting.
            inputHandler.Bind(MouseButton.Right, Cursor.Target, MouseEvent.Up, preInputHandler(CancelTarget));
            inputHandler.Bind(MouseButton.Left, Cursor.Default, MouseEvent.Down, preInputHandler(DropOrPickupItem));
            inputHandler.Bind(MouseButton.Left, Cursor.Default, MouseEvent.DoubleClick, preInputHandler(MouseMove));
            inputHandler.Bind(MouseButton.Left, Cursor.Default, MouseEvent.Up, preInputHandler(CommitMove));
            // The argument FastTravelSource.Mouse is handed to FastTravel with the callback, so
            // that handler can tell a mouse request from one made another way.
            inputHandler.Bind(MouseButton.Right, Cursor.Default, MouseEvent.Up, preInputHandler(FastTravel), argument: FastTravelSource.Mouse);

            // Test input
            if (Engine.TimeControlsEnabled)
            {
                // These keys are only bound when Engine.TimeControlsEnabled is set. Comma lowers
                // the global time scalar by 0.1 and period raises it by 0.1, both through
                // ChangeTimeScalar.
                inputHandler.Bind(Microsoft.Xna.Framework.Input.Keys.OemComma, Cursor.Any, KeyboardEvent.Press, preInputHandler(DecreaseTimeScalar));
                inputHandler.Bind(Microsoft.Xna.Framework.Input.Keys.OemPeriod, Cursor.Any, KeyboardEvent.Press, preInputHandler(IncreaseTimeScalar));
            }

            // Keyboard movement
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Up), Cursor.Any, InputEvents.Down, preInputHandler(Move), argument: InputTypes.Up);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Left), Cursor.Any, InputEvents.Down, preInputHandler(Move), argument: InputTypes.Left);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Down), Cursor.Any, InputEvents.Down, preInputHandler(Move), argument: InputTypes.Down);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Right), Cursor.Any, InputEvents.Down, preInputHandler(Move), argument: InputTypes.Right);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.UpLeft), Cursor.Any, InputEvents.Down, preInputHandler(Move), argument: InputTypes.UpLeft);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.UpRight), Cursor.Any, InputEvents.Down, preInputHandler(Move), argument: InputTypes.UpRight);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.DownLeft), Cursor.Any, InputEvents.Down, preInputHandler(Move), argument: InputTypes.DownLeft);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.DownRight), Cursor.Any, InputEvents.Down, preInputHandler(Move), argument: InputTypes.DownRight);
            // Same eight directions as above, now on the Delayed event and routed to CommitMove
            // rather than Move.
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Up), Cursor.Any, InputEvents.Delayed, preInputHandler(CommitMove), argument: InputTypes.Up);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Left), Cursor.Any, InputEvents.Delayed, preInputHandler(CommitMove), argument: InputTypes.Left);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Down), Cursor.Any, InputEvents.Delayed, preInputHandler(CommitMove), argument: InputTypes.Down);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Right), Cursor.Any, InputEvents.Delayed, preInputHandler(CommitMove), argument: InputTypes.Right);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.UpLeft), Cursor.Any, InputEvents.Delayed, preInputHandler(CommitMove), argument: InputTypes.UpLeft);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.UpRight), Cursor.Any, InputEvents.Delayed, preInputHandler(CommitMove), argument: InputTypes.UpRight);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.DownLeft), Cursor.Any, InputEvents.Delayed, preInputHandler(CommitMove), argument: InputTypes.DownLeft);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.DownRight), Cursor.Any, InputEvents.Delayed, preInputHandler(CommitMove), argument: InputTypes.DownRight);

            // Keyboard actions
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.ToggleMap), Cursor.Any, InputEvents.Down, preInputHandler(ToggleMap), argument: InputTypes.ToggleMap);
            // Each window key passes its own InputTypes value as the binding argument and works
            // with any cursor.
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.StatusWindow), Cursor.Any, InputEvents.Down, preInputHandler(ShowStatusWindow), argument: InputTypes.StatusWindow);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.FormsWindow), Cursor.Any, InputEvents.Down, preInputHandler(ShowFormsWindow), argument: InputTypes.FormsWindow);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.EquipWindow), Cursor.Any, InputEvents.Down, preInputHandler(ShowEquipWindow), argument: InputTypes.EquipWindow);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Rest), Cursor.Any, InputEvents.Down, preInputHandler(Rest), argument: InputTypes.Rest);
            // Possess and Depossess share the UseAbility handler with the numbered ability keys.
            // UseAbility casts eventType to InputTypes to pick the action.
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Possess), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Possess);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Depossess), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Depossess);
            // Both quickbar bindings use the Pressed event and only fire with the default cursor,
            // so they are inactive while targeting.
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.QuickItemHold), Cursor.Default, InputEvents.Pressed, preInputHandler(ActivateQuickbarHold));
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.QuickItemSequence), Cursor.Default, InputEvents.Pressed, preInputHandler(ActivateQuickbarSequence));
            // Ability key bindings
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Ability1), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Ability1);
            // Ability keys 1 to 12 all go through UseAbility. That handler sends the key to the
            // item quickbar when it is active, and to the abilities widget otherwise.
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Ability2), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Ability2);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Ability3), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Ability3);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Ability4), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Ability4);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Ability5), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Ability5);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Ability6), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Ability6);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Ability7), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Ability7);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Ability8), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Ability8);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Ability9), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Ability9);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Ability10), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Ability10);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Ability11), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Ability11);
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Ability12), Cursor.Any, InputEvents.Down, preInputHandler(UseAbility), argument: InputTypes.Ability12);
            // Passing the turn is only bound under the default cursor, so it cannot fire while a
            // target is being chosen.
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Pass), Cursor.Default, InputEvents.Down, preInputHandler(EndTurn));
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Confirm), Cursor.Any, InputEvents.Down, preInputHandler(Confirm));
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.ConfirmTarget), Cursor.Target, InputEvents.Down, preInputHandler(ConfirmTarget));
            // Holding uses the Pressed event and HoldItemLabels, while toggling uses Down and
            // ToggleItemLabels.
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.ItemLabelsHold), Cursor.Default, InputEvents.Pressed, preInputHandler(HoldItemLabels));
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.ItemLabelsToggle), Cursor.Default, InputEvents.Down, preInputHandler(ToggleItemLabels));
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.PickupDrop), Cursor.Any, InputEvents.Down, preInputHandler(PickupDrop));
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.UseEquip), Cursor.Any, InputEvents.Down, preInputHandler(UseEquip));
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Favorite), Cursor.Any, InputEvents.Down, preInputHandler(Favorite));
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.Salvage), Cursor.Any, InputEvents.Down, preInputHandler(Salvage));
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.PreviewMoveToggle), Cursor.Default, InputEvents.Down, preInputHandler(ToggleMovePreview));
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.CancelTarget), Cursor.Target, InputEvents.Down, preInputHandler(CancelTarget));
            inputHandler.Bind(MidBoss.GUI.Options.GetBindings(InputTypes.DrainSoul), Cursor.Any, InputEvents.Down, preInputHandler(DrainSoul));
            // Escape and F10 are fixed keys, not read from Options, so they cannot be rebound
            // there. Escape also passes itself as the binding argument.
            inputHandler.Bind(Microsoft.Xna.Framework.Input.Keys.Escape, Cursor.Any, KeyboardEvent.Press, preInputHandler(Cancel), argument: Microsoft.Xna.Framework.Input.Keys.Escape);
            inputHandler.Bind(Microsoft.Xna.Framework.Input.Keys.F10, Cursor.Any, KeyboardEvent.Press, preInputHandler(ShowCheats));

            // controlsOverlay may be null at this point; when it exists it is rechecked after all
            // bindings are in place.
            if (controlsOverlay != null)
                controlsOverlay.CheckCanRotate();
        }

        /// <summary>
        /// Sets cancelMouseMovement only when the left button reads as pressed. Otherwise the flag
        /// keeps whatever value it already had.
        /// </summary>
        public void CancelMouseMovement()
        {
            if (Mouse.GetState().Flip().LeftButton == ButtonState.Pressed)
                cancelMouseMovement = true;
        }

        public void ResetMovement()
        {
            // Movement state is owned by mover; this only delegates the reset to it.
            mover.Reset();
        }

        private void UseEquip(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
       {
            // Equip actions are ignored while resting, traveling, after game over, or when the
            // turn handler is not taking player input.
            if (resting || traveling || gameOver || !TurnHandler.PlayerInput)
                return;

            // The key is bound with Cursor.Any, so this visibility check is what keeps the action
            // a no-op whenever the equip window is closed.
            if (!equipWindow.Visible)
                return;

            equipWindow.UseEquip();
        }
        
        private void Favorite(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            if (resting || traveling || gameOver || !TurnHandler.PlayerInput)
                return;

            if (!equipWindow.Visible)
                return;

            // Same guards as UseEquip; only the equip-window call differs.
            equipWindow.FavoriteItem();
        }
        
         private void Salvage(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            if (resting || traveling || gameOver || !TurnHandler.PlayerInput)
                return;

            if (!equipWindow.Visible)
                return;

            // Same guards as UseEquip, ending in a salvage of the item the equip window acts on.
            equipWindow.SalvageItem();
        }

        private void PickupDrop(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            if (resting || traveling || gameOver || !TurnHandler.PlayerInput)
                return;

            DropOrPickupItem(false);
        }

        private void IncreaseTimeScalar(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            // The step here is +0.1; DecreaseTimeScalar uses -0.1. Both go through the same
            // rounding and clamping.
            ChangeTimeScalar(0.1f);
        }

        private void DecreaseTimeScalar(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            ChangeTimeScalar(-0.1f);
        }

        private void ChangeTimeScalar(float amount)
        {
            // The sum is rounded to one decimal, with midpoints rounded away from zero, and then
            // clamped to [0, 1]. For example 0.3 + 0.1 gives 0.4 with any float drift removed, 1.0
            // + 0.1 = 1.1 clamps to 1, and 0.0 - 0.1 = -0.1 clamps to 0. Zero is therefore a
            // reachable value.
            Engine.GlobalTimeScalar = (float)Calc.Clamp(Math.Round(Engine.GlobalTimeScalar + amount, 1, MidpointRounding.AwayFromZero), 0, 1);
        }

        private void TestAnim(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            var emitter = new SprayEmitter(player.Mobile,
                new[]
                {
                    Resources.GetTexture("particle_crate0"), Resources.GetTexture("particle_crate1"), Resources.GetTexture("particle_crate2"),
                    Resources.GetTexture("particle_crate3"), Resources.GetTexture("particle_crate4"), Resources.GetTexture("particle_crate5"),
                    Resources.GetTexture("particle_crate6"), Resources.GetTexture("particle_crate7")
                });
        }

        private void SpawnTestInventoryItem(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            player.Inventory.Add(Spawner.SpawnEntity("Health Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Stamina Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Mana Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Cure Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Stealth Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Critical Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Accurate Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Speed Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Damage Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Fatigue Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Draining Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Poison Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Marking Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Clumsy Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Blinding Potion") as IItem);
            player.Inventory.Add(Spawner.SpawnEntity("Slow Potion") as IItem);
        }

        private void SpawnTestItem(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            var debug = Engine.Debug;
        }

        private void HoldItemLabels(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            // Labels are shown only when the toggle is off and the player is not traveling. With
            // the toggle on, this handler sets Active to false.
            itemLabelContainer.Active = !itemLabelsToggled && !traveling;
        }

        private void ToggleItemLabels(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            ToggleItemLabels();
        }

        private void ToggleItemLabels()
        {
            // The field always flips. The value is then copied into the hidden option "Item labels
            // toggled", but only if that key exists and holds a GameOption<bool>; otherwise only
            // the field changes.
            itemLabelsToggled = !itemLabelsToggled;
            if(MidBoss.GUI.Options.Menu.HiddenOptions.ContainsKey("Item labels toggled"))
            {
                var ilto = MidBoss.GUI.Options.Menu.HiddenOptions["Item labels toggled"] as GameOption<bool>;
                if(ilto != null)
                    ilto.Value = itemLabelsToggled;
            }
        }

        private void UseAbility(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            // An active item quickbar takes the key before the abilities widget does. As a result,
            // while the quickbar is active the same ability key uses an item slot instead.
            if (itemQuickbar.Active)
                itemQuickbar.Use((InputTypes)eventType);
            else
                abilitiesWidget.ActivateAbility((InputTypes)eventType);

            if (targeting)
            {
                // While targeting, the keyboard target is reset to lastKbTarget. It is then
                // stepped forward and back once, from that remembered target, after the ability or
                // item call above.
                render.KeyboardTarget = lastKbTarget;
                NextTarget();
                PrevTarget();
            }
        }

        private void DrainSoul(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            // Draining needs the possess window to exist and be visible. Unlike the equip
            // handlers, no resting, traveling, gameOver or PlayerInput check is made here.
            if (possessWindow != null && possessWindow.Visible)
                possessWindow.Drain();
        }

        private void CancelTarget(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            // Cancelling a target is blocked after game over or outside player input, but not
            // while resting or traveling. The true argument is passed on to StopTargeting.
            if (gameOver || !TurnHandler.PlayerInput)
                return;

            StopTargeting(true);
        }

        /// <summary>
        /// The mouse-bound overload discards its input arguments and goes through the parameterless
        /// version.
        /// </summary>
        private void DropOrPickupItem(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType) { DropOrPickupItem(); }
        private void DropOrPickupItem()
        {
            DropOrPickupItem(true);
        }
    }
}
