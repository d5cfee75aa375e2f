/*
 * Holds the main game mode's shared state (renderer, fonts, GUI widgets, input, save data and
 * session flags) and a filter that decides whether an input event reaches its handler, which it
 * receives as a callback. The filter looks for three popup menus in a fixed order: the minimap's
 * fast-travel menu, the item quickbar's shortcut-style menu and the abilities dropdown. The first
 * one found among the GUI's widgets is closed. While a popup was closed, every event except Escape
 * is swallowed, so the input that dismisses a popup does not also act on the game.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using System.Collections.Generic;
using MidBoss.GUI;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Environments;
using MidBoss.Graphics;
using MidBoss.Input;
using MidBoss.PC;
using MidBoss.Items;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI.Widgets;

namespace MidBoss.GameModes {
  public partial class MainGame : SteppedGameMode, IMidBossGameMode {

    const int miniMapSize = 160;

    SpriteBatch spriteBatch;

    Renderer render;

    Font bindFont;
    Font menuFont;
    Font notifyFont;
    Font nameplateFont;

    IngameMenu mainMenu;

    string guiFile;

    MiniMap miniMap;
    CheatMenu cheats;

    StatusWidget status;
    MenuButtons menuButtons;

    StatusMenu statusMenu;
    StatisticsView statisticsView;

    TurnDisplay turnDisplay;

    BuffsWidget buffsWidget;
    AbilitiesWidget abilitiesWidget;

    ItemQuickbar itemQuickbar;

    PossessWindow possessWindow;
    FormsWindow formsWindow;
    EquipWindow equipWindow;
    GameOverWidget gameOverText;

    ShopMenu shopMenu;

    MidIndicator midIndicator;
    ControlsOverlay controlsOverlay;

    Healthbar healthbar;
    Healthbar spbar;
    Healthbar stabar;

    GameLog log;

    IMidBossInput inputInstance;

    ItemLabelContainer itemLabelContainer;
    ConvoWindow convoWindow;

    Point mousePos;
    Cursor cursor;

    IAbilityOwner activeAbility;
    bool targeting;

    SaveFile save;
    String savefile;
    bool gameOver;

    bool loaded = false;

    bool resting;

    bool _traveling;

    FastTravelInfo fastTravelInfo;

    TimeSpan preRestMoveDuration;
    float prevRestMana;
    float prevRestSta;

    TimeSpan lastTime;

    PlayerMover mover;
    Point lastPathFrom;
    Point lastPathTo;
    bool itemLabelsToggled;
    bool movePreviewToggled;
    bool movePreview;
    bool cancelMouseMovement;
    bool hideEquipWindow;
    Queue<IMobile> possessQueue;
    TimeSpan globalTimeScalarChangedTime;
    float lastGlobalTimeScalar;

    SpriteFont fpsFont;
    bool possessing;

    Dictionary<string, float> timeScalars;

    TimeSpan playerDeathTime;
    TimeSpan deathCardDelay;
    bool deathCardGenerated;
    Texture2D deathCardSnapshot;
    bool beatTheGame;

    CardImportDialog cardImport;

    ImageWidget miniMapButton;

    IAttackable lastKbTarget;

    SFXInstance levelUpSound;

    private Equipment carryOverEquipment;
    private Inventory carryOverInventory;
    private List<IItem> carryOverUpgrades;
    private List<Form> carryOverForms;
    private Form masteredForm;
    private TimeSpan lastBetaItemAttempt;
    private bool glitchZoning;
    private int glitchDestination;

    /// <summary>
    /// Takes the real handler as callback and invokes it at most once, with the arguments
    /// unchanged; it returns nothing, so swallowing an event just means never calling callback.
    /// </summary>
    private void PreInputHandler(TimeSpan totalGameTime, InputCombination input,
      object info, Enum eventType, InputCallback callback) {

      // Set only when a popup was closed by this event; it decides below whether callback runs.
      bool eat = false;

      // The else-if chain closes at most one popup per event: with both the fast-travel menu and
      // the dropdown open, the first event closes the fast-travel menu and a second one is needed
      // for the dropdown. The null checks cover a widget that is not built or holds no menu, and
      // Contains limits this to a menu that is currently among the GUI's widgets.
      if (miniMap != null && miniMap.FastTravelMenu != null
          && GUI.Widgets.Contains(miniMap.FastTravelMenu)) {
        miniMap.CloseFastTravelMenu();
        eat = true;
      } else if (itemQuickbar != null && itemQuickbar.ShortcutStyleMenu != null
          && GUI.Widgets.Contains(itemQuickbar.ShortcutStyleMenu)) {
        itemQuickbar.CloseContextMenu();
        eat = true;
      } else if (abilitiesWidget != null && abilitiesWidget.DropDown != null
          && GUI.Widgets.Contains(abilitiesWidget.DropDown)) {
        abilitiesWidget.DropDown.Close();
        eat = true;
      }

      // Stays 0 for events whose type is not Keys, so those never match Escape and are swallowed
      // whenever a popup was closed.
      Keys key = 0;
      // eventType is a general Enum, so it is tested before unboxing; casting an event of another
      // enum type straight to Keys would throw.
      if (eventType is Keys) key = (Keys)eventType;

      // If escape is pressed, and we would otherwise eat the event, pass the
      // event along anyway. This allows windows to close.
      if (key == Keys.Escape || !eat) {
        // Pass the event along to the callback.
        callback(totalGameTime, input, info, eventType);
      }
    }
  }
}
