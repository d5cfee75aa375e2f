using System;
using System.Collections.Generic;
using System.IO;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using MidBoss.Environments;
using MidBoss.Items;
using MidBoss.PC;

namespace MidBoss.GameModes
{
	public partial class MainGame
	{
		/// <summary>
		/// Creates the main game mode at 60 steps a second.
		/// </summary>
		/// <param name="manager">Parent manager.</param>
		/// <param name="saveFile">Save to continue (e.g. "save.zip"), or null for a new game.</param>
		/// <param name="equipment">Grave goods or replayed equipment to start a new game with, or null.</param>
		/// <param name="inventory">Grave goods or replayed inventory to start a new game with, or null.</param>
		/// <param name="upgrades">Upgrades carried into a new game, or null.</param>
		/// <param name="forms">Forms carried into a new game, or null.</param>
		/// <param name="newGamePlus">Whether the new game is a New Game+ run.</param>
		/// <param name="ngPlusBoost">The New Game+ difficulty boost.</param>
		public MainGame(GameManager manager, string saveFile, Equipment equipment, Inventory inventory, List<IItem> upgrades, List<Form> forms, bool newGamePlus, int ngPlusBoost)
			: base(TimeSpan.FromTicks(TimeSpan.FromSeconds(1.0).Ticks / 60L), manager)
		{
			Log.WriteLine("Creating MainGame instance");
			savefile = saveFile;
			carryOverEquipment = equipment;
			carryOverInventory = inventory;
			carryOverUpgrades = upgrades;
			carryOverForms = forms;
			Engine.NGPlusBoost = ngPlusBoost;
			if (saveFile == null)
			{
				// A new game's dungeon: the seed and generator its settings name (a custom or replayed game), else a fresh seed
				// and the latest generator; a continued game reads them from its save.
				Engine.Seed = Engine.Settings.Seed ?? new Random().Next();
				Engine.TextSeed = Engine.Settings.Seed.HasValue ? Engine.Settings.TextSeed : null;
				Engine.GeneratorVersion = Engine.Settings.GeneratorVersion ?? Engine.LatestGeneratorVersion;
			}
			save = new SaveFile(saveFile, null, newGamePlus);
			Engine.SaveFile = save;
			timeScalars = new Dictionary<string, float>();
			possessQueue = new Queue<IMobile>();
			// Clicks on tiles and the wait key are bound to the default cursor; targeting switches to Target and back.
			cursor = Cursor.Default;
			lastGlobalTimeScalar = Engine.GlobalTimeScalar;
			spriteBatch = new SpriteBatch(GraphicsDevice);
			screenshotName = Path.Combine(Engine.GetScreenshotPath(), "MidBoss");
			// The HUD layout (where the combat log was dragged), beside options.xml
			guiFile = Path.Combine(Engine.GetOptionsPath(), "interface.xml");
		}

		/// <summary>
		/// Opens a window for a conversation script ("open-menu: equip"): equip or forms.
		/// </summary>
		public void OpenMenu(string name)
		{
			switch (name.Trim().ToLowerInvariant())
			{
				case "equip":
					ShowEquipWindow(true);
					break;
				case "forms":
					ShowFormsWindow(true);
					break;
				default:
					Log.WriteLine("Unknown menu '" + name + "' opened by a conversation");
					break;
			}
		}
	}
}
