/*
 * Starts and stops the main gameplay mode and moves the player between floors. Start resets entity
 * IDs, potion randomization and tutorial state, then either loads the save (falling back to the
 * title screen if loading throws) or builds floor 0 with the player and a tutorial rat. It then
 * wires the renderer, GUI, player and mover events, and on new games applies carried-over
 * upgrades, grave goods and forms. Floors are created lazily by InitializeLevel and kept in
 * save.Levels by floor number. OnZone saves, swaps floors and rebuilds the renderer. Stop
 * completes the save, disposes level chunks and detaches the retro-mode, menu and Steam handlers.
 */
#region Using Directives

using System;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Random;
using Galsavel.Framework;

using MidBoss.GUI;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using MidBoss.Environments;
using MidBoss.Graphics;
using MidBoss.Items;
using MidBoss.PC;
using MidBoss.Convo;
using MidBoss.Steam;
using MidBoss.Input;
using MidBoss.Entities.Abilities;
using MidBoss.Items.Upgrades;

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;


#endregion

namespace MidBoss.GameModes
{
    /// <summary>
    /// Controls the gameplay of the game
    /// </summary>
    public partial class MainGame : SteppedGameMode, IMidBossGameMode
    {
        #region Public Methods

        /// <summary>
        /// Resets all graphics, loads previous or begins new game
        /// </summary>
        public override void Start(TimeSpan totalGameTime)
        {
            ControlsOverlay.ForceHidden = false;
            // Stop removes this handler, so each Start must be matched by a Stop or the handler is
            // attached twice.
            Options.OnRetroModeChanged += Options_OnRetroModeChanged;

            Log.WriteLine("");
            Log.WriteLine("Starting game");

            Log.WriteLine("Resetting entity IDs and initializing entity references");
            // IDs and references are reset before any load or spawn, so IDs handed out below,
            // including those for carried-over items, start from a fresh counter.
            Spawner.ResetIDs();
            EntityReferences.Initialize();

            Engine.Player = player;
            Engine.KilledMobs = new List<string>();
            Log.WriteLine("Resetting tutorial state");
            Tutorial.Reset();

            //reinit potion labels and colors from current seed for save from other seed
            Engine.PotionColors = new PotionRandomizer();
            // Colors and labels are shuffled by two separate generators built from the same
            // Engine.Seed, so a given seed reproduces the same order. This holds even when the
            // save came from a different seed. When a randomize setting is off, that randomizer is
            // left as constructed.
            if (Engine.RandomizePotionColors)
                Engine.PotionColors.Shuffle(new MersenneTwister(Engine.Seed));

            Engine.PotionLabels = new PotionRandomizer();
            if (Engine.RandomizePotionLabels)
                Engine.PotionLabels.Shuffle(new MersenneTwister(Engine.Seed));

            Engine.KnownPotions = new PotionKnowledge();

            bool newGame = false;

            InitializeGraphics(); //reset sprite source textures
            if (savefile != null) //if not a new game
            {
                // In debug mode a load exception is not caught and propagates. Otherwise the title
                // screen is shown with the exception attached, and the early return skips all GUI,
                // renderer and event setup below.
                if (Engine.Debug)
                    LoadSave();
                else
                    try
                    {
                        LoadSave();
                    }
                    catch (Exception ex)
                    {
                        Titlescreen ts = new Titlescreen(Manager);
                        ts.LoadException = ex;
                        Log.WriteLine(LogType.Error, "Save file corrupted, exception follows:");
                        Log.WriteException(LogType.Error, ex);
                        Manager.SwitchMode(ts);
                        return;
                    }
                // For a loaded save, turn processing restarts on the player's mobile. The new-game
                // branch does not set TurnHandler.Current here.
                TurnHandler.Current = Engine.Player.Mobile;
                TurnHandler.StartTurn(totalGameTime);
            }
            else //if it is a new game
            {
                newGame = true;
                StartNew();
                ((Imp)player.Mobile).AddTestBuffs();
            }
            loaded = true;
            InitializeGUI();

            Environments.SaveFile.ClearTempFiles();

            Log.WriteLine("Initializing renderer");
            // The renderer needs this.level, so it can only be built after LoadSave or StartNew
            // has initialized a floor.
            render = new Renderer(this, this.level, Engine.TileWidth, Engine.TileHeight, miniMap);
            Engine.Renderer = render;

            //Redraw minimap if necessary
            if (savefile != null)
                miniMap.Redraw();

            render.Camera.ViewTarget = player;
            status.Target = player;
            statusMenu.Target = player;
            formsWindow.UpdateLabels();
            Log.WriteLine("Assuming direct control");
            player.Mobile.Control();

            SetMobileEvents();

            // The buff is added on every Start while the setting is on, for loaded and new games
            // alike.
            if (Engine.Settings.NarrativeBuffs)
            {
                player.Mobile.Buffs.Add(new NarrativeBuff());
            }

            //player events
            player.OnLevelUp += new LevelUpHandler(player_OnLevelUp);
            player.OnLearnedAbility += new LearnedAbilityHandler(player_OnLearnedAbility);
            player.OnLearnedForm += new LearnedFormHandler(player_OnLearnedForm);
            player.OnStartDepossess += player_OnStartDepossess;

            // A new mover is created per Start. Its OnMove feeds the tiles-moved stat, and
            // OnEndMove handles bumping into merchants and interactible entities.
            mover = new PlayerMover(this, player);
            mover.OnBlocked += mover_OnBlocked;
            mover.OnEndMove += mover_OnEndMove;
            mover.OnMove += mover_OnMove;

            // These finish-load hooks run only after the GUI, renderer, mover and events exist.
            save.OnFinishLoad();
            player.OnFinishLoad();

            CommitMenuChanges();

            //Apply new game plus changes only on new game
            if (newGame)
            {
                // Only items that are Upgrade instances are unlocked; any other carried-over item
                // is skipped.
                if (carryOverUpgrades != null)
                {
                    Log.WriteLine("Adding upgrades");
                    //Add upgrades
                    foreach (IItem i in carryOverUpgrades)
                    {
                        if (i is Upgrade)
                            Engine.Player.UnlockUpgrade((Upgrade)i, true);
                    }
                }
                //Add grave goods equipment/inventory
                if (carryOverEquipment != null || carryOverInventory != null)
                {
                    Log.WriteLine("Adding NG+/Grave Goods");
                    if (carryOverEquipment != null)
                    {
                        Log.WriteLine("Adding equipment");
                        // Each equipped item gets a new ID from Spawner before it is serialized,
                        // because numbering was reset above. FixReferences then rewrites the saved
                        // self-references from the old ID to the new one and respawns the item as
                        // a separate instance. The two-handed check below stops the same main-hand
                        // item from also being equipped in the off-hand slot.
                        for (int i = 0; i < carryOverEquipment.Length; i++)
                        {
                            if (carryOverEquipment[i] != null)
                            {
                                long oldID = carryOverEquipment[i].ID;
                                long newID = Spawner.GetID();
                                carryOverEquipment[i].OverwriteID(newID);

                                //don't load offhands for 2h equipped items
                                if (!(carryOverEquipment.GetSlotType(i) == EquipmentSlot.OffHand
                                    && carryOverEquipment[i] == carryOverEquipment.MainHand))
                                {

                                    XElement xmlEquip = carryOverEquipment[i].Save();

                                    // A null result means the item's XML referenced some entity
                                    // other than itself, or was a Null element. The slot is then
                                    // left empty and an error is logged.
                                    IItem equip = FixReferences(xmlEquip, oldID, newID);
                                    if (equip != null)
                                    {
                                        Engine.Player.Equipment.EquipToSlot(equip, i);
                                    }
                                    else
                                        Log.WriteLine(LogType.Error, "Encountered unknown references in grave good item " + carryOverEquipment[i].DisplayName + " in equipment slot " + i);
                                }
                            }

                        }
                    }
                    if (carryOverInventory != null)
                    {
                        Log.WriteLine("Adding inventory");
                        // Inventory follows the equipment pattern, placing each rebuilt item at
                        // the same index it had before. Inventory has no two-handed rule.
                        for (int i = 0; i < carryOverInventory.Length; i++)
                        {
                            if (carryOverInventory[i] != null)
                            {
                                long oldID = carryOverInventory[i].ID;
                                long newID = Spawner.GetID();
                                carryOverInventory[i].OverwriteID(newID);

                                XElement xmlItem = carryOverInventory[i].Save();

                                IItem item = FixReferences(xmlItem, oldID, newID);
                                if (item != null)
                                {
                                    Engine.Player.Inventory[i] = item;
                                }
                                else
                                    Log.WriteLine(LogType.Error, "Encountered unknown references in grave good item " + carryOverInventory[i].DisplayName + " in inventory slot " + i);
                            }
                        }
                    }

                    // Only equipment and inventory are cleared here; carryOverUpgrades and
                    // carryOverForms keep their values.
                    carryOverEquipment = null;
                    carryOverInventory = null;
                }

                //Add NG+ forms
                if (carryOverForms != null)
                {
                    Log.WriteLine("Adding NG+ forms");
                    try
                    {
                        // Notifications are suppressed while forms are learned, and the finally
                        // block turns them back on even if the outer catch runs.
                        Notifications.Disabled = true;
                        foreach (Form f in carryOverForms)
                        {
                            // InstanceEntity sits outside the per-form try, so an exception there
                            // reaches the outer catch and ends the loop for all remaining forms. A
                            // failing LearnForm skips only that form's abilities. A failing
                            // ability skips only that ability.
                            IMobile m = (IMobile)Spawner.InstanceEntity(f.FormName);
                            try
                            {
                                Engine.Player.LearnForm(m);
                                foreach (Ability a in f.KnownAbilities)
                                {
                                    try
                                    {
                                        Engine.Player.LearnAbilityOnForm(f.FormName, a);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.WriteLine(LogType.Error, "An exception occurred while adding an NG+ form ability " + a.InternalName + " to form " + f.FormName + ": " + ex.Message);
                                        Log.WriteException(LogType.Error, ex);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.WriteLine(LogType.Error, "An exception occurred while adding an NG+ form " + f.FormName + ": " + ex.Message);
                                Log.WriteException(LogType.Error, ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.WriteLine(LogType.Error, "An exception occurred while adding an NG+ form: " + ex.Message);
                        Log.WriteException(LogType.Error, ex);
                    }
                    finally
                    {
                        Notifications.Disabled = false;
                    }
                }
                // On a new game the respawn point becomes the spawn tile, one east of the starting
                // room's center.
                player.RespawnLocation = player.Mobile.Position;
            }
            Conversation.Init(this, convoWindow);

            player.ActivateUpgrades();

            // The base mode starts only after level, GUI, events and carry-over are all in place.
            base.Start(totalGameTime);

            //If the player has not seen the intro scene (starting a new game)...
            if (!player.Flags.Contains(GameFlags.IntroSeen))
            {
                save.StartSave(); save.FinishSave(); //to prevent Unsaved Progress exception if intro is SKIPPED and player dies
                Scenes.Intro(save); //play intro scene
            }
        }

        /// <summary>
        /// Rebuilds an item from its saved XML, accepting only references to the item itself. Every
        /// EntityReference id and every sourceID attribute must equal oldID and is rewritten to
        /// newID. Example: an item moved from ID 42 to 97 with &lt;EntityReference id="42"/&gt;
        /// becomes id="97" and is spawned. One with id="13" sets bad and yields null.
        /// </summary>
        private IItem FixReferences(XElement xml, long oldID, long newID)
        {
            if (xml.Name != "Null")
            {
                bool bad = false;

                foreach (XElement item in xml.Descendants())
                {
                    if (item.Name == "EntityReference")
                    {
                        long? oldAttr = item.AttributeToLong("id");
                        // A missing or unparseable attribute gives null, and null != oldID is
                        // already true, so it is rejected as well.
                        if (oldAttr != oldID || !oldAttr.HasValue)
                        {
                            bad = true;
                            break;
                        }

                        // Attributes are edited in place. If a later descendant fails, the XML is
                        // left partly rewritten, but null is returned and nothing is spawned from
                        // it.
                        item.Attribute("id").Value = newID.ToStringInvariant();
                    }
                    else if (item.Attribute("sourceID") != null)
                    {
                        // Any element other than EntityReference that carries a sourceID must also
                        // point at the item itself.
                        long? oldAttr = item.AttributeToLong("sourceID");
                        if (oldAttr != oldID || !oldAttr.HasValue)
                        {
                            bad = true;
                            break;
                        }

                        item.Attribute("sourceID").Value = newID.ToStringInvariant();
                    }
                }

                if (!bad)
                {
                    // The root's type attribute selects what Spawner builds, and the item is given
                    // newID directly.
                    string type = xml.Attribute("type").Value;
                    IItem item = Spawner.SpawnInventoryItemFromXml(xml, type, newID);
                    item.OnFinishLoad();
                    return item;
                }
            }

            return null;
        }

        void mover_OnMove()
        {
            // Both checks are needed because a move can fire before a player or its stats exist.
            if (Engine.Player != null && Engine.Player.Stats != null)
                Engine.Player.Stats.IncrementTilesMoved();
        }

        void mover_OnEndMove(Direction lastDirection, bool wasBlocked)
        {
            // Handles the end of a step by looking at the tile one step further in the last
            // direction. Bumping into a non-hostile merchant opens its shop. Otherwise, with no
            // attackable target there, an adjacent interactible entity is used.
            if (this.player == null || this.player.Mobile == null)
                return;

            if (lastDirection == Direction.None)
                return;

            Point point = player.Mobile.Position.Translate(lastDirection);
            // Targets come from the exact tile, while interactibles come from entities around that
            // tile. Only the first of each is considered.
            IAttackable target = level.GetTargets(point.X, point.Y).FirstOrDefault();
            IInteractible interactible = level.GetEntitiesAround(point.X, point.Y)
                .Where(e => e is IInteractible).Select(e => (IInteractible)e).FirstOrDefault();

            // Nothing happens while the left button is held or when CanMove refuses.
            if (inputHandler.Mouse.MouseState.LeftButton == ButtonState.Released && CanMove())
            {
                // An attackable on the tile takes precedence over interactibles. An attackable
                // that is not a Merchant does nothing here.
                if (target != null)
                {
                    Merchant merchant = target as Merchant;
                    if (merchant != null)
                    {
                        // A merchant that has turned hostile, as recorded by this flag, no longer
                        // opens its shop.
                        if (Engine.Player.Flags.Contains(GameFlags.MerchantAggro))
                            return;

                        ShowShop(merchant);

                        // The mover is reset, the left click is consumed and any pathing is
                        // cancelled, so the player does not keep walking after the shop opens.
                        mover.Reset();
                        lastDirection = Direction.None;
                        inputHandler.Mouse.UnsetButton(MouseButton.Left);

                        //cancel mouse-based movement if possible
                        if (Engine.Player != null && Engine.Player.Mobile != null)
                            Engine.Player.Mobile.CancelMove();
                    }
                }
                else if (interactible != null)
                {
                    // Interaction happens only when the entity reports it can be interacted with;
                    // otherwise the bump is ignored.
                    if (interactible.CanInteract)
                    {
                        interactible.Interact();

                        mover.Reset();
                        lastDirection = Direction.None;
                        inputHandler.Mouse.UnsetButton(MouseButton.Left);

                        //cancel mouse-based movement if possible
                        if (Engine.Player != null && Engine.Player.Mobile != null)
                            Engine.Player.Mobile.CancelMove();
                    }
                }
            }
        }

        public override void Stop()
        {
            Log.WriteLine("Stopping");
            // GUI state is saved before the save is finished, so it can be included in what
            // FinishSave writes.
            SaveGui(null);

            // With DoNotSave set, the pending save is left unfinished.
            if (!this.save.DoNotSave)
            {
                Log.WriteLine("Completing save");
                this.save.FinishSave();
            }

            // Each active status effect is told the game is exiting before the level chunks are
            // disposed.
            if (player != null && player.Mobile != null && player.Mobile.Buffs != null)
                foreach (StatusEffect se in player.Mobile.Buffs)
                    se.OnExitGame();

            //dispose level chunks for both gc and memory leak purposes.
            //load will generate new ones.
            foreach (Level l in save.Levels.Values)
                try { l.DisposeChunks(); }
                catch { }

            // Removing with a new delegate works because delegates for the same method and
            // instance compare equal.
            Options.Menu.OnHide -= new HideEventHandler(Menu_OnHide);
            RemoveSteamEvents();
            // This undoes the subscriptions made in Start, so a later Start does not stack
            // handlers.
            Engine.SaveStats(true);
            Options.OnRetroModeChanged -= Options_OnRetroModeChanged;
            base.Stop();
        }

        private void AddSteamEvents()
        {
            Engine.Steam.OnOverlay += SteamOverlay;
            Engine.Steam.Stats.OnAchievementProgress += OnAchievementProgress;
        }

        private void RemoveSteamEvents()
        {
            Engine.Steam.OnOverlay -= SteamOverlay;
            Engine.Steam.Stats.OnAchievementProgress -= OnAchievementProgress;
        }

        void OnAchievementProgress(Achievement achievement, UserAchievementStoredEvent e, bool isNewUnlock)
        {
            // Progress reports that are not new unlocks are ignored. A new unlock shows a
            // notification, plays the sound if the resource exists, and logs the name plus the
            // description in parentheses when present.
            if (isNewUnlock)
            {
                Notifications.Add("Achievement unlocked!", Engine.Colors.NotifyMisc);
                Sound sound = Resources.GetSound("sound_blessing");
                if (sound != null)
                    sound.Play();
                GameLog.Write("Achievement unlocked: " + achievement.Name + (achievement.Description.IsNullOrEmpty() ? "" : " (" + achievement.Description + ")"));
            }
        }

        void SteamOverlay(OverlayEvent e)
        {
            // While the overlay is open, a zero time scalar is registered under this key. It is
            // removed when the overlay closes, so the entry exists only during the overlay.
            if (e.Activated)
                timeScalars["Steam overlay"] = 0;
            else
                timeScalars.Remove("Steam overlay");
        }

        private void TryGetBetaItem()
        {
            // Requests are throttled to one per real-time minute. Example: with the last attempt
            // at 30s, a call at 90s is skipped (60s is not more than a minute) and one at 91s
            // proceeds. The zero check lets the very first call through.
            if (lastBetaItemAttempt == TimeSpan.Zero || Timing.RealTime - lastBetaItemAttempt > TimeSpan.FromMinutes(1)) //don't spam server with requests every tick if player for some reason doesn't have item
            {
                lastBetaItemAttempt = Timing.RealTime;

                // The handler runs when the result is ready and reads result.Items from the
                // captured variable. A notification, sound and log entry are produced for each
                // item matching the ID checked below.
                InventoryResult result = Engine.Steam.Inventory.TriggerItemDrop(10);
                if (result != null)
                    result.OnReady += (r) =>
                    {
                        if (result.Items != null)
                            foreach (ItemDetails item in result.Items)
                            {
                                if (item.ID == 100)
                                {
                                    Notifications.Add("Unlocked beta death card border!", Engine.Colors.NotifyMisc);
                                    Sound sound = Resources.GetSound("sound_blessing");
                                    if (sound != null)
                                        sound.Play();
                                    GameLog.Write("You have unlocked the exclusive closed beta platinum death card border!");
                                }
                            }
                    };
            }
        }

        //Provides new game setup functionality
        private void StartNew()
        {
            Log.WriteLine("Starting new save");
            //Initialize starting level
            InitializeLevel();

            // Spawner must see the save's level table before any entity is spawned on the new
            // floor.
            Spawner.Levels = save.Levels;

            BaseRoom brFrom = level.Generator.From;

            Log.WriteLine("Spawning player");
            // The player is placed one tile east of the center of the generator's starting room.
            player.Mobile = (Imp)brFrom.SpawnEntityAt("Imp", brFrom.Center.X + 1, brFrom.Center.Y);
            StatusEffect.ProcessAuras(player.Mobile);
            // Visibility is computed with radius 7 from the player's tile, so the first frame has
            // lit tiles.
            level.LitTiles = Renderer.GetVisibleTiles(level, player.Mobile.Position, 7);

            //Spawn rat in front of player
            Log.WriteLine("Spawning tutorial rat");

            Rat rat = null;

            // Random rats are spawned in the starting room until one lies east of the player
            // without touching it, including diagonally. Example: with the player at (10,5), a rat
            // at (11,6) is adjacent and rejected, one at (9,5) is west and rejected, and one at
            // (13,5) is kept and marked as the tutorial rat. The loop has no attempt limit.
            while (rat == null)
            {
                rat = brFrom.SpawnEntity(Spawner.SpawnableEntities[typeof(Rat)]) as Rat;
                if (rat.X > player.Mobile.X && !(Math.Abs(rat.X - player.Mobile.X) <= 1 && Math.Abs(rat.Y - player.Mobile.Y) <= 1))
                {
                    rat.Tutorial = true;
                    rat.StartingRat = true;
                }
                else
                {
                    // Rejected rats are unloaded so only the accepted rat remains in the room.
                    level.UnloadEntity(rat, true);
                    rat = null;
                }
            }
        }

        /// <summary>
        /// Keeps spawning from the entity table entry for T until the spawned entity casts to T,
        /// then returns it.
        /// </summary>
        private T SpawnEntity<T>(BaseRoom brFrom) where T : class
        {
            T rat = null;

            while (rat == null)
            {
                rat = brFrom.SpawnEntity(Spawner.SpawnableEntities[typeof(T)]) as T;
            }
            return rat;
        }

        //Provides game loading functionality
        private void LoadSave()
        {
            Log.WriteLine("Loading save");
            //load save
            save.Load();
            Log.Write("Registering levels:");
            //Initialize and register all previously generated levels
            foreach (Level l in save.Levels.Values)
            {
                Log.Write(" " + l.Floor);
                // All loaded levels get their events attached here. InitializeLevel only registers
                // floors it generates, so an existing floor is not registered a second time.
                RegisterLevel(l);
            }
            Log.WriteLine("");
            // The player's saved floor is activated; it already exists in save.Levels, so nothing
            // is regenerated.
            InitializeLevel(player.Floor);
            level.LitTiles = Renderer.GetVisibleTiles(level, player.Mobile.Position, 7);

            player.Mobile = player.Mobile;

            //handle old saves <2.0.2 that already used tutorial feature
            Tutorial.LeveledUp = (player.Mobile != null && player.Mobile.Level > 1);
            // Tutorial progress is inferred from the save. Mastery and learned abilities count
            // only forms other than Imp, and owning more than one form marks both LearnedForm and
            // Possessed as done.
            Tutorial.MasteredForm = player.Forms.Where(f => !f.FormName.Equals("Imp") && f.Mastered).Count() > 0;
            Tutorial.LearnedAbility = player.Forms.Where(f => !f.FormName.Equals("Imp") && f.KnownAbilities.Count() > 0).Count() > 0;
            Tutorial.LearnedForm = player.Forms.Count() > 1;
            Tutorial.Possessed = player.Forms.Count() > 1;
        }

        //Generates levels
        private void InitializeLevel(int floor = 0)
        {
            // Deactivates the current floor, then generates the requested floor if it is missing
            // from save.Levels, then activates it. Afterwards it disposes chunks of floors more
            // than one away and updates the second-floor tutorial flag.
            Log.WriteLine("Initializing level " + floor);
            //Deactivate current level, if any
            if (level != null)
                level.Deactivate();

            // player.Floor is set before anything below touches level, including the generation
            // branches.
            player.Floor = floor;

            //If the floor has not been generated yet...
            if (!save.Levels.ContainsKey(floor))
            {
                Log.WriteLine("Generating new floor");
                //Create level
                int seed = SeedGenerator.GetSeed(Engine.Seed, floor + 1);

                //Initialize level & generator
                if (floor == 0) //first level is 3x3 rooms
                {
                    save.Levels[floor] = new Level(floor: floor, width: 3, height: 3, roomWidth: Engine.RoomSize, roomHeight: Engine.RoomSize, seed: seed);
                    level.Generator = new TutorialLevelGenerator(level, 3, 3, Engine.RoomSize, Engine.RoomSize, seed);
                    level.BaseHazard = 0;
                }
                else if (floor == 1) //second level is larger
                {
                    save.Levels[floor] = new Level(floor, Engine.Settings.Floor1Size, Engine.Settings.Floor1Size, Engine.RoomSize, Engine.RoomSize, seed);
                    level.BaseHazard = (floor - 1) * 2;
                }
                else if (floor == 12) //lich lair floor uses same generator but using specific size
                {
                    save.Levels[floor] = new LichLevel(floor, 1, 1, LichLevelGenerator.LevelWidth, LichLevelGenerator.LevelHeight, seed);
                    level.Generator = new LichLevelGenerator(level, seed);
                    level.BaseHazard = (floor - 1) * 2;
                }
                else if (floor == 13) //post-lich floor uses same generator but using specific size
                {
                    save.Levels[floor] = new Level(floor, 3, 3, Engine.RoomSize, Engine.RoomSize, seed);
                    level.Generator = new PostLichLevelGenerator(level, 3, 3, Engine.RoomSize, Engine.RoomSize, seed);
                    level.BaseHazard = (floor - 1) * 2;
                }
                else if (floor == 14)
                {
                    // Floor 14 uses its own level type and generator. Floors 1 and the default
                    // case set no generator here.
                    save.Levels[floor] = new BossFloor(floor, 3, 7, 11, 11, seed);
                    level.Generator = new BossFloorGenerator(level, seed);
                    level.BaseHazard = (floor - 1) * 2;
                }
                else //floors after that set default level sizes
                {
                    save.Levels[floor] = new Level(floor, Engine.LevelSize, Engine.LevelSize, Engine.RoomSize, Engine.RoomSize, seed);
                    level.BaseHazard = (floor - 1) * 2;
                }

                level.Generate();
                // Only freshly generated floors are registered here; floors loaded from the save
                // were registered in LoadSave.
                RegisterLevel(level);

            }

            level.Activate();

            //spawn random items based on level after level activation
            if (Engine.DebugLoot)
            {
                // Debug loot for floor 0 is written through the file path. Later floors append to
                // the same file through a stream.
                if (floor == 0)
                    Loot.DebugLoot(level, Path.Combine(Engine.GetUserFilesDir(), "loot.debug.log"));
                else
                {
                    using (FileStream fs = new FileStream(Path.Combine(Engine.GetUserFilesDir(), "loot.debug.log"), FileMode.Append))
                    using (StreamWriter sw = new StreamWriter(fs))
                        Loot.DebugLoot(level, sw);
                }
            }

            // Only the current floor and its direct neighbours keep chunks. Example: on floor 5,
            // floors 4, 5 and 6 keep theirs, while 3 and 7 are disposed.
            foreach (Level l in save.Levels.Values)
            {
                //Move back to dust for higher floors
                if (Math.Abs(l.Floor - floor) > 1)
                    l.DisposeChunks();
            }

            // The flag depends only on floor 1 existing in the save, not on which floor is active.
            if (save.Levels.ContainsKey(1))
                Tutorial.ReachedSecondFloor = true;
            else
                Tutorial.ReachedSecondFloor = false;
        }

        //Handles registration of level events
        private void RegisterLevel(Level lvl)
        {
            // Hooks a level's turn, death, zoning and shrine events into this mode. Each
            // registration adds another handler, so a level should be registered once per Start.
            lvl.TurnHandler.OnPlayerTurn += OnPlayerTurn;
            lvl.OnMobileDeath += OnMobileDeath;
            lvl.OnZone += OnZone;
            lvl.OnShrine += OnShrine;
        }
        //Handles shrine activation
        private void OnShrine(Altar altar)
        {
            // Any altar menu already open is closed before the new altar's menu is shown.
            CloseAltarMenu();
            ShowAltar(altar);
        }
        //Handles zoning the player from one floor to the next
        private void OnZone(Level lFrom, int toFloor)
        {
            OnZone(lFrom, toFloor, null);
        }
        private void OnZone(Level lFrom, int toFloor, Point? position)
        {
            Log.WriteLine("Zoning from floor " + lFrom.Floor.ToStringInvariant() + " to floor " + toFloor.ToStringInvariant() + "...");

            // The pending save is finished before the player leaves the old floor.
            this.save.FinishSave();

            Engine.Music.Zoned();

            //Remove the player from the level we are leaving
            IMobile pc = player.Mobile;
            // The player's mobile is taken off the old floor while the same object is kept for the
            // new floor.
            lFrom.UnloadEntity(pc, false);

            //End of level
            //Initialize the next floor and re-associate the player
            InitializeLevel(toFloor);

            // Going down arrives at the new floor's up stairs, and going up arrives at its down
            // stairs.
            Stairs stairs = toFloor < lFrom.Floor ? level.StairsDown : level.StairsUp;

            int playerX;
            int playerY;

            if (position != null)
            {
                playerX = position.Value.X;
                playerY = position.Value.Y;
            }
            else
            {
                // Without an explicit position, the player lands beside the stairs. Example:
                // stairs at (20,8) facing DownLeft give (20,9), facing DownRight give (21,8), and
                // any other direction gives (21,9).
                playerX = (stairs.Direction == Direction.DownLeft ? stairs.X : stairs.X + 1);
                playerY = (stairs.Direction == Direction.DownRight ? stairs.Y : stairs.Y + 1);
            }
            
            pc.SetPosition(new Point(playerX, playerY));
            // The mobile is re-registered in the reference table and added to the new level's
            // entities.
            EntityReferences.Add(pc.ID, pc);
            Spawner.AddEntityToLevel(pc, level);
            
            // The player becomes the current actor, and any queued move is cancelled before its
            // turn is ended.
            TurnHandler.Current = pc;
            pc.CancelMove();
            pc.EndTurn(false);

            Log.WriteLine("Re-initializing renderer");
            //Give the renderer our new level
            render = new Renderer(this, level, 64, 32, miniMap);
            render.Camera.ViewTarget = player;
            Engine.Renderer = render;
            level.LitTiles = Renderer.GetVisibleTiles(level, player.Mobile.Position, 7);

            miniMap.Level = level;
            miniMap.Redraw();
            Log.WriteLine("Clearing item label container");
            itemLabelContainer.Clear();

            //Write changes to cache
            save.OverwriteCache(lFrom.Floor);
            save.StartSave();
            save.FinishSave();

            CancelMouseMovement();
            ClearPath();
            // Iterating a copied key list lets the dictionary be written inside the loop. Setting
            // every key Up stops a held key from carrying movement onto the new floor.
            foreach (Direction key in mover.Keys.Keys.ToList())
                mover.Keys[key] = KeyState.Up;

            mover.WasBlocked = true;

            // The drawn position snaps to the tile center so no movement animation from the old
            // floor carries over.
            pc.DisplayPosition = new Vector2(pc.X + 0.5f, pc.Y + 0.5f);

            // The respawn point moves to the arrival tile on each zone.
            player.RespawnLocation = player.Mobile.Position;


            Log.WriteLine("Zoning done.");
            // A forced full collection reclaims the old floor's disposed resources right after the
            // transition.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        public void GlitchToFloor(int toFloor)
        {
            // Only the destination is recorded here; GlitchToDestination performs the move
            // afterwards.
            glitchZoning = true;
            glitchDestination = toFloor;
            Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_GLITCH]);
        }
        public void GlitchToDestination()
        {
            Log.WriteLine("Glitching to destination");

            //Move the player to a random empty tile on the destination floor
            int toFloor = glitchDestination;
            Level lFrom = level;

            //End of level
            //Initialize the next floor and re-associate the player
            InitializeLevel(toFloor);


            Point position = new Point(-1, -1);

            // The generator is seeded with the game seed, so a given seed and floor layout produce
            // the same sequence of candidate tiles.
            Xorshift rand = new Xorshift(Engine.Seed);

            // Random tiles are drawn until one is walkable with no entities on it. The loop has no
            // attempt limit.
            while (position.X < 0 || position.Y < 0)
            {
                int x = rand.Next(level.TileWidth);
                int y = rand.Next(level.TileHeight);

                if (level[x, y].IsWalkable && (level[x, y].Entities == null || level[x, y].Entities.Count == 0))
                {
                    position = new Point(x, y);
                }

            }
            OnZone(lFrom, toFloor, position);
        }
        private void Options_OnRetroModeChanged()
        {
            // Chunks of every level are disposed whenever the retro setting changes, and
            // exceptions from disposal are swallowed.
            if (save != null)
                if (save.Levels != null)
                    foreach (Level l in save.Levels.Values)
                        //dispose the level chunks to force consistency with the current setting
                        //init will regenerate chunks
                        try { l.DisposeChunks(); }
                        catch { }
        }

        public void ProcessCards(Queue<SourceTexture> queue)
        {
            // Cards are ignored while the game is over, the player is resting or traveling,
            // targeting, a modal or prompt is up, no player mobile exists, or it is not the
            // player's input turn. In these cases the queue is left untouched.
            if (gameOver)
                return;

            if (resting || traveling)
                return;

            if (targeting || GUI.Modal || GUI.GetPrompt() != null)
                return;

            if (player == null || player.Mobile == null)
                return;

            if (!TurnHandler.PlayerInput)
                return;

            // Only the most recently queued texture is imported; clearing the queue discards the
            // rest.
            SourceTexture texture = queue.Last();
            queue.Clear();
            cardImport = new CardImportDialog(texture);
            Engine.GUI.Add(cardImport);
            cardImport.ShowDialog();
            // The confirm and hide handlers are attached after the dialog is shown.
            cardImport.OnConfirm += new Action<CardImportDialog>(cardImport_OnConfirm);
            cardImport.OnHide += new HideEventHandler(cardImport_OnHide);
        }

        private void cardImport_OnHide(Widget source, ref bool cancel)
        {
            // Hiding the dialog removes it from the GUI and clears the field, so the next
            // ProcessCards creates a new dialog.
            Engine.GUI.Remove(source);
            cardImport = null;
        }
        #endregion
    }
}
