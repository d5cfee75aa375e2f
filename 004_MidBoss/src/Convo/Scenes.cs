/*
 * Plays the game's scripted cutscenes. Each scene builds a list of script strings, where the text
 * before the bar holds speaker and directive settings and the text after it is the spoken line,
 * then hands the list to Conversation.Start or StartConvo with a callback that runs when the
 * conversation ends. Several scenes run in two phases: a short conversation first moves the player
 * and camera, and its end callback inserts a CallbackAction that starts the dialogue itself. Boss
 * animations are chained through the Next links and OnFinish events of queued actions, so only the
 * head of a chain is queued. The scenes set Skippable and OnCancel after starting a conversation,
 * and the cancel handlers rebuild the scene's end state directly behind a black fade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using MidBoss.Combat;
using MidBoss.Convo.Actions;
using MidBoss.Environments;
using MidBoss.Entities;
using MidBoss.Entities.Special;
using MidBoss.GUI;
using MidBoss.GUI.TutorialMessages;
using MidBoss.Items;
using MidBoss.Items.Upgrades;
using MidBoss.PC;
using MidBoss.Graphics;
using MidBoss.Graphics.Sprites;
using MidBoss.Steam;
using Microsoft.Xna.Framework;

namespace MidBoss.Convo
{
	/// <summary>
	/// Holds no state of its own; every scene works through the static Engine, Conversation and
	/// ActiveActions objects.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// Builds the chain blink, 0.5 s pause, shapeshift, 1 s pause. Only the blink is queued;
		/// the other actions run through the Next links, and the end of the last pause starts the
		/// boss's final speech, which leads into BossFade.
		/// </summary>
		public static void BossDeathScene(Chimera boss)
		{
			// Entries with nothing after the bar carry only directives, such as timed pauses, and
			// no spoken text.
			var bossLines = new List<string>
			{
				"pause: 1.0|",
				"Chimera|My end has finally come, as I prayed it would. But for you, this is merely the beginning.",
				"pause: 1.67|",
				"The void comes for us all...",
				"pause: 1.75|"
			};

			// The destination is computed once so the same point serves as the landing spot and as
			// the origin for the boss's new facing toward the player.
			var blinkDestination = boss.GetBlinkDestination();
			var blinkAni = new BlinkAnimation(boss)
			{
				Destination = blinkDestination,
				NewDirection = Entity.GetDirection(blinkDestination, Engine.Player.Mobile.Position)
			};

			var blinkAction = new AnimationAction(boss, blinkAni);
			ActiveActions.AddToQueue(blinkAction);


			// The target sprite is read for Stage + 1 before Stage changes. Called from
			// SwitchBossStage at Stage 3, it shapeshifts to the stage 4 sprite, and the OnFinish
			// handler below then raises Stage to 4.
			var transformAction = new AnimationAction(boss, new ShapeshiftAnimation(boss, boss.Sprite,
				boss.GetStageSprite(boss.Stage + 1)))
			{
				_IsNext = true
			};

			transformAction.OnFinish += a => boss.Stage += 1;

			// The 1 s pause after the shapeshift holds the handler that starts the speech, so the
			// dialogue begins only after the new form has settled.
			transformAction.Next = new PauseAction(boss, TimeSpan.FromSeconds(1));

			// Sets the links in the order blink, then 0.5 s pause, then the shapeshift.
			blinkAction.Next = new PauseAction(boss, TimeSpan.FromSeconds(0.5));
			blinkAction.Next.Next = transformAction;
			transformAction.Next.OnFinish += delegate
			{
				// Turns the player from its own position toward the boss so the two face each
				// other during the speech.
				Engine.Player.Mobile.Direction = Entity.GetDirection(Engine.Player.Mobile.Position, boss.Position);

				// The camera line goes first so the shot is framed on the boss before any of
				// bossLines plays.
				var lines = new List<string>
				{
					"pause: 1.0; action: CameraFinalBoss, Time=0.75; autoadvance: true|"
				};

				lines.AddRange(bossLines);
				Conversation.StartConvo(lines, convo => BossFade(boss));

				// Set after StartConvo so it applies to the speech just started; the death speech
				// cannot be skipped.
				Conversation.Skippable = false;
			};
		}

		/// <summary>
		/// Runs after the final speech. It plays the death animation and, when that ends, opens the
		/// arena, starts Mid's closing lines and removes a fire portal.
		/// </summary>
		private static void BossFade(Chimera boss)
		{
			boss.Health.Current = boss.Health.Max;
			var bossDeath = new AnimationAction(boss, new BossDeathAnimation(boss));

			// The turn display is hidden while the death animation plays.
			bossDeath.HideTurnDisplay = true;
			ActiveActions.AddToQueue(bossDeath);
			bossDeath.OnFinish += delegate
			{
				int opened = 0;
				// Only portcullises whose Meta is present and holds the boolean true under
				// "bossPortcullis" are opened. Other gates in the level keep their state.
				foreach (var p in Engine.Player.Mobile.World.Entities.Values
					.Where(e => e is Portcullis && e.Meta != null && e.Meta["bossPortcullis"] is true)
					.Select(e => ((Portcullis)e)))
				{
					p.Open();
					opened++;
				}

				// One sound for all gates together, and none when no tagged gate was found.
				if (opened > 0) Portcullis.PlayOpenSound();

				var lines = new List<string>
				{
					"pause: 1.5; action: Camera, ToPlayer=true, Time=0.75; autoadvance: true|",
					"Mid; mood: normal|Hey Boss! I guess we're the Boss now huh!",
					"By the way, what do you think the void is?",
					"mood: oh|Do you think it has something to do with this Void Keeper ability we just learned from the Boss, Boss?",
					"mood: normal|Let's keep going and find out!"
				};

				Conversation.Start(lines, null);

				// Looks up a FirePortal by type in the player's level and despawns it.
				// FinalBossPre spawns one at the level's respawnPortalPos.
				var portal = Engine.Player.Mobile.World.FindEntity(typeof(FirePortal));
				portal.Despawn();
			};
		}

		/// <summary>
		/// Turns Mid toward a character for display only. FaceCharacter sets the player's Direction
		/// and mirroring; the original Direction is then written back, and the mirroring captured
		/// after facing is reapplied, since setting Direction can change it. The result is the same
		/// logical Direction with the sprite flipped toward the character.
		/// </summary>
		public static void FacePlayer(Character character)
		{
			var plrDir = Engine.Player.Mobile.Direction;
			var face = new Actions.FaceCharacter
			{
				Character = Characters.Mid,
				Entity = Engine.Player.Mobile,
				Char = character
			};

			face.Start();

			var dir = Engine.Player.Mobile.Direction;
			var mirrored = Engine.Player.Mobile.Sprite.Mirrored;

			Engine.Player.Mobile.Direction = plrDir;
			Engine.Player.Mobile.Sprite.Mirrored = mirrored;
		}

		/// <summary>
		/// Same trick as the overload above: apply dir only long enough to read the mirroring it
		/// produces, restore the old Direction, then force that mirroring back onto the sprite.
		/// </summary>
		public static void FacePlayer(Direction dir)
		{
			var plrDir = Engine.Player.Mobile.Direction;
			Engine.Player.Mobile.Direction = dir;
			var mirrored = Engine.Player.Mobile.Sprite.Mirrored;

			Engine.Player.Mobile.Direction = plrDir;
			Engine.Player.Mobile.Sprite.Mirrored = mirrored;
		}

		/// <summary>
		/// Returns early unless the merchant entity exists as a living, non-dying mobile that is
		/// not the player. Otherwise it locks the merchant music, faces Mid toward the cat and
		/// plays the intro, with optional gift and apology lines.
		/// </summary>
		public static void CatMerchantIntro()
		{
			var catMerchant = Conversation.Game.FindCharacterEntity(Characters.CatMerchant) as IMobile;
			if (catMerchant == null || catMerchant.IsDead || catMerchant.IsDying || catMerchant.IsPlayer)
				return;

			Engine.Music.PlayMerchantMusic();
			// Locked stays set for the whole scene; both the end and the cancel handler stop all
			// music.
			Engine.Music.Locked = true;

			FacePlayer(Characters.CatMerchant);
			var giftLine = "As a show of good faith I give you this Salvage-O-Matic. It converts items into scrap I'll buy from you.";
			var unlockLine = "action: UnlockUpgrade, Type=Salvage-O-Matic; pause: 0.5; autoadvance: true|";
			var lines = new List<string>
			{
				"CatMerchant; pause: 0.25; action: FaceCharacter, Char = Mid|",
				"CatMerchant|Nyah, I see you're finally on your way.",
				"Mid; mood: oh|Hey Boss! Be careful, something smells fishy about this cat.",
				"CatMerchant|I do like fish, but I'm just a humble merrrchant.",
				"Mid; flip: true; mood: normal|If you're so harmless, how come I hear you trade with the heroes?",
				"CatMerchant; flip: false|Nobody's purrrfect, and profit is profit.",
				"I know you monsters don't use gold, so I'll take balls of yarn in trade instead.",
				"Look for me on the way down for some good purrrices.",
				"Mid; mood: wicked; flip: true|Maybe we'll just kill you instead.",
				"CatMerchant; flip: false|That would violate the non-violence claws of our furrrball agreement.",
				"When you are ready to embrace your destiny go down the stairs next to me.",
				"Whatever happens, none will tell tails of your deeds.",
				"action: Poof; pause: 2.0|",
				"Mid; mood: normal|Boss, I really don't trust that guy."
			};

			// Computed once before the scene so the inserted gift lines and the cancel handler's
			// upgrade grant agree on the same answer.
			var hasSalvageOMatic = Engine.Player.UnlockedUpgrades.Where(u => u.Name == "Salvage-O-Matic").Count() > 0;
			if(!hasSalvageOMatic)
			{
				// Indices refer to the base list: index 10 is "When you are ready...", so the gift
				// line lands before it and the unlock directive at 11 follows the gift line. These
				// inserts must come before the apology insert below, which would shift the base
				// entries by one.
				lines.Insert(10, giftLine);
				lines.Insert(11, unlockLine);
			}

			if (Engine.TotalsStats != null && Engine.TotalsStats.MerchantAggro)
				lines.Insert(2,
					"You weren't very polite last time, but I will wipe the slate clean. All is furrrgiven."
				);

			Conversation.Start(lines, convo =>
			{
				Engine.Music.StopAll();

				// Clears the aggro flag when the intro finishes, just as the cancel path does.
				Engine.TotalsStats.SetMerchantAggro(false);
				Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_ON_YOUR_WAY]);
			});

			Conversation.Skippable = true;
			Conversation.NotifySkippable();
			// Assigned with =, so it replaces any cancel handler already attached.
			Conversation.OnCancel = convo =>
			{
				Engine.Music.StopAll();
				Engine.TotalsStats.SetMerchantAggro(false);
				
				// The screen snaps to full black and a FadeAction is inserted on the player, so
				// the jump to the scene's end state is hidden. The other cancel handlers use the
				// same pattern.
				Engine.Renderer.Fade = 1;
				Engine.Renderer.FadeColor = Color.Black;

				var fade = new FadeAction(Engine.Player.Mobile, TimeSpan.Zero, TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(0.5));
				ActiveActions.InsertActive(fade);

				var catMerchant = Conversation.Game.FindCharacterEntity(Characters.CatMerchant);
				// The check for DespawnAnimation avoids restarting a despawn that is already under
				// way.
				if (catMerchant != null && !(catMerchant.Animation is DespawnAnimation))
					catMerchant.Despawn();

				Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_ON_YOUR_WAY]);

				// Grants the upgrade on skip only when the gift lines were part of the script,
				// because a skip can stop the conversation before the UnlockUpgrade directive
				// runs.
				if(!hasSalvageOMatic)
					Engine.Player.UnlockUpgrade(Upgrade.Upgrades["Salvage-O-Matic"]);
			};
		}

		/// <summary>
		/// A one-line farewell; when it ends, a 1 s pause is queued and MoveIntoPortal runs after
		/// it.
		/// </summary>
		public static void EndGame()
		{
			var lines = new List<string>
			{
				"Mid; mood: normal|Here we go!",
			};

			Conversation.Start(lines, convo =>
			{
				PauseAction pause = new PauseAction(Engine.Player.Mobile, TimeSpan.FromSeconds(1));
				pause.OnFinish += delegate { MoveIntoPortal(); };
				ActiveActions.AddToQueue(pause);
			});
		}

		/// <summary>
		/// Slows game time to 1/8 under the "End of game" key, walks the player onto the void
		/// portal while the music fades out, then removes the scalar and ends the game.
		/// </summary>
		private static void MoveIntoPortal()
		{
			var playerMobile = Engine.Player.Mobile;

			var target = playerMobile.World.FindEntity(typeof(VoidPortal));
			// 1.0f / 8 is 0.125. The keyed entry is removed in the end callback so the slowdown
			// does not outlive the scene.
			Conversation.Game.TimeScalars["End of game"] = 1.0f / 8;

			var lines = new List<string>
			{
				$"action: MovePlayer, DestX={target.X}, DestY={target.Y}, FadeTime={Engine.MoveDuration.TotalSeconds}; autoadvance: true|",
				"pause: 0.35; action: FadeMusic, In=false, Duration=2.5; autoadvance: true|"
			};

			// The death card is generated before the final walk starts, not in the end callback.
			Conversation.Game.GenerateDeathCard();
			Conversation.StartConvo(lines, convo =>
			{
				Conversation.Game.TimeScalars.Remove("End of game");
				Conversation.Game.EndGame();
			});
		}

		/// <summary>
		/// Point.Zero stands for "no destination given", and the player is then placed 5 rows below
		/// the Chimera; a Chimera at (20, 10) gives (20, 15). The player and camera move first,
		/// then StartBossPreConvo runs the dialogue. Meanwhile a fire portal is spawned whose
		/// Destination is that same point.
		/// </summary>
		public static void FinalBossPre(Level world, Point destination, List<Point> portcullisPositions)
		{
			if (destination == Point.Zero)
			{
				destination = world.FindEntity(typeof(Chimera)).Position;
				destination.Y += 5;
			}

			Conversation.Game.CloseMenus();

			var lines = new List<string>
			{
				"Mid|Hey Boss!",
				"Chimera|Ah Mid. I see you've finally arrived.",
				"Mid; mood: wink|Sorry we're late, we had a lot of killing to do between the first floor and here!",
				"Chimera|Irreverent as always, aren't you?",
				"Mid; mood: kiss|That's how we were made!",
				"Chimera|Yes, I suppose that is true. Well then, let's see if you have what it takes to be our salvation.",
			};

			// Looked up here and captured by the callback so StartBossPreConvo receives the same
			// boss instance.
			var boss = (Chimera)Conversation.Game.FindCharacterEntity(Characters.Chimera);
			var lines2 = new List<string>
			{
				$"action: MovePlayer, DestX={destination.X}, DestY={destination.Y}, Facing=UpRight|",
				"pause: 1.0; action: CameraFinalBoss, Time=0.75; autoadvance: true|",
			};
			Conversation.StartConvo(lines2, convo =>
			{
				var foo = new CallbackAction(Engine.Player.Mobile, delegate { StartBossPreConvo(world, lines, portcullisPositions, boss); });
				foo._IsNext = true;
				ActiveActions.InsertAction(foo);
			});

			// The walk and camera move cannot be skipped; StartBossPreConvo makes the dialogue
			// skippable.
			Conversation.Skippable = false;

			// Spawned while the walk is still running, at the position stored in the level's Meta
			// under respawnPortalPos.
			var respawn = (FirePortal)Spawner.SpawnEntity("Fire Portal", world, world.Meta["respawnPortalPos"].X,
				world.Meta["respawnPortalPos"].Y);
			// The seed is drawn from the level's EntitySeedGenerator before the graphics are
			// reloaded.
			respawn.Seed = world.EntitySeedGenerator.Next();
			respawn.Destination = destination;
			respawn.ReloadGraphics();
		}

		/// <summary>
		/// Plays the pre-fight dialogue. Whether it ends or is skipped, the arena gates close and a
		/// chain starts: 1.75 s pause, shapeshift into chimera_beast, 0.5 s pause that sets Stage 1
		/// and saves, then 0.5 s pause that aggros the boss and moves the camera back.
		/// </summary>
		private static void StartBossPreConvo(Level world, List<string> lines, List<Point> portcullisPositions, Chimera boss)
		{
			var playerHeight = Renderer.EntityWorldHeight(Engine.Player.Mobile);
			var imp = Resources.GetSprite("imp");
			// Falls back to 0 when the imp sprite or its portrait is absent, so the Math.Max below
			// uses the player height alone.
			var heightDiff = imp != null && imp.Portrait != null ? Renderer.EntityWorldHeight(imp.Portrait.Height) : 0f;

			var shapeshift = new AnimationAction(boss,
				new ShapeshiftAnimation(boss, boss.Sprite, Resources.GetSprite("chimera_beast")));
			var cutscenePause = shapeshift.Next = new PauseAction(boss, TimeSpan.FromSeconds(0.5));
			cutscenePause.OnFinish += delegate
			{
				// Sprite is saved and written back around the Stage change so the shapeshifted
				// beast sprite stays in place even if assigning Stage replaces it. The save then
				// records the boss at Stage 1.
				var sprite = boss.Sprite;
				boss.Stage = 1;
				boss.Sprite = sprite;
				Engine.SaveFile.StartSave();
				Engine.SaveFile.FinishSave();
			};

			// The second pause is appended to the first, and the variable is moved to it so the
			// next handler attaches to the later pause.
			cutscenePause.Next = new PauseAction(boss, TimeSpan.FromSeconds(0.5));
			cutscenePause = cutscenePause.Next;
			cutscenePause.OnFinish += delegate
			{
				boss.AggroTarget(Engine.Player.Mobile);
				Engine.Renderer.Camera.LerpToPlayer(0.25);
			};

			// Head of the chain. It is built now but queued only from the end or cancel handler
			// below.
			var pause = new PauseAction(boss, TimeSpan.FromSeconds(1.75)) { _IsNext = true };
			pause.Next = shapeshift;

			Conversation.Start(lines, convo2 =>
			{
				CloseBossPortcullises(world, portcullisPositions);
				ActiveActions.AddToQueue(pause);
			}, new Vector3D(-0.15, Math.Max(playerHeight + 0.4, heightDiff), 0.15));
			// Added with +=. Skipping does the same two steps as a normal end, closing the gates
			// and queuing the chain, plus the black fade.
			Conversation.OnCancel += delegate
			{
				CloseBossPortcullises(world, portcullisPositions);
				Engine.Renderer.Fade = 1;
				Engine.Renderer.FadeColor = Color.Black;

				var fade = new FadeAction(Engine.Player.Mobile, TimeSpan.Zero, TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(0.5));
				ActiveActions.InsertActive(fade);
				ActiveActions.AddToQueue(pause);
			};

			Conversation.Skippable = true;
			Conversation.NotifySkippable();
		}

		/// <summary>
		/// For each listed point, finds the first portcullis in the 1x1 area at that point and
		/// closes it. Points with no gate are skipped, yet the close sound plays once in any case.
		/// </summary>
		private static void CloseBossPortcullises(Level world, List<Point> portcullisPositions)
		{
			foreach (var pPos in portcullisPositions)
			{
				var p = world.GetEntitiesAround(pPos.X, pPos.Y, 1, 1).Where(e => e is Portcullis).Select(e => (Portcullis)e).FirstOrDefault();
				if (p != null) p.Close();
			}

			Portcullis.PlayCloseSound();
		}

		/// <summary>
		/// index 0 picks the warlock scene; any other value picks the megataur. The player is
		/// placed in the bottom row of the area at its centre column: X = 10, Y = 20, W = 9, H = 7
		/// gives Center.X = 14 and Bottom = 27, so the destination is (14, 26).
		/// </summary>
		public static void HoldTheLine(int index, Rectangle area)
		{
			Point playerDest;

			Conversation.Game.CloseMenus();

			playerDest = new Point(area.Center.X, area.Bottom - 1);

			// Captured so it can be written back; both the end and the cancel handler restore this
			// value.
			var moveDur = Engine.MoveDuration;

			var name = index == 0 ? "HTLWarlock" : "HTLMegataur";

			// Seeded from Engine.Seed XOR the area's X, Y, Width and Height, so the same run and
			// area always produce the same turn offsets.
			var rng = new Galsavel.Framework.Random.MersenneTwister(Engine.Seed ^ area.X ^ area.Y ^ area.Width ^ area.Height);
			var turnTimes = new Dictionary<IMobile, float>();
			// Rectangle.Contains includes the left and top edges but not the right and bottom
			// ones, so mobiles on those outer lines are left out.
			foreach (var mob in Engine.Player.Mobile.World.Entities.Values)
				if (mob is IMobile && area.Contains(((IMobile)mob).Position))
				{
					var mobile = (IMobile)mob;
					// Each mobile's next turn becomes a random fraction of its TurnTime; a
					// TurnTime of 1.0 and a draw of 0.3 give 0.3. This spreads the mobs' first
					// turns apart, and the value is applied when the scene ends.
					turnTimes[mobile] = ((float)rng.NextDouble()) * mobile.TurnTime;
					mobile.Seed = mobile.Seed;
				}

			// The camera X averages the centres of the first and last columns: Left = 10 and Right
			// = 19 give (10.5 + 18.5) / 2 = 14.5. This line also turns skipping on, so only the
			// walk before it is unskippable. The holdTheLineStarted flag on the HoldTheLine line
			// lets the cancel handler tell whether that action has already run.
			var lines = new List<string>
			{
				$"action: MovePlayer, DestX={playerDest.X}, DestY={playerDest.Y}, Facing=UpRight|",
				$"pause: 1.0; action: Camera, X={(((double)area.Left+0.5 + area.Right-0.5) / 2)}, Y={(((double)area.Top+0.5 + area.Bottom-0.5) / 2)}, Time=0.75; skippable: true; action: NotifySkippable; autoadvance: true|",
				$"{name}; action: Aggro, Target=Mid; autoadvance: true|",
				index == 0 ? "HTLWarlock|The imp! We must stop it from progressing any further!" : "HTLMegataur|Hold the line!",
				$"flag: holdTheLineStarted; action: HoldTheLine, X={area.Center.X}, Y={area.Top}, AreaX={area.Left}, AreaY={area.Top}, AreaWidth={area.Width}, AreaHeight={area.Height}, SceneIndex={index}; autoadvance: true|",
				"action: Camera, ToPlayer=true; autoadvance: true|",
			};

			Conversation.StartConvo(lines, convo =>
			{
				// Every captured mobile has its turn reset and ended, then gets its staggered
				// NextTurn, so the fight starts from a known turn order.
				foreach (var turnTime in turnTimes)
				{
					turnTime.Key.ResetTurn();
					turnTime.Key.EndTurn(false);
					turnTime.Key.NextTurn = turnTime.Value;
				}

				// Clearing the current turn holder and all queued actions drops anything left over
				// from the cutscene before play resumes.
				Conversation.Game.TurnHandler.Current = null;

				ActiveActions.Clear();

				Engine.MoveDuration = moveDur;

				Engine.SaveFile.StartSave();
				Engine.SaveFile.FinishSave();
			});

			// A running HoldTheLine action in the current conversation is finished. If none is
			// running and the flag was never set, a new one is started directly with the same
			// parameters. If the flag is set but the action is gone, it has already run and
			// nothing is started.
			Conversation.OnCancel += convo =>
			{
				var act = Conversation.Current.Actions.Where(a => a is Actions.HoldTheLine).Select(a => (Actions.HoldTheLine)a).FirstOrDefault();
				if (act != null)
					act.Finish();
				else if (!Conversation.Current.Flags.Contains("holdTheLineStarted"))
					new Actions.HoldTheLine
					{
						X = area.Center.X,
						Y = area.Top,
						AreaX = area.Left,
						AreaY = area.Top,
						AreaWidth = area.Width,
						AreaHeight = area.Height,
						SceneIndex = index
					}.Start(true);

				ActiveActions.Clear();

				Engine.MoveDuration = moveDur;

				// The animation is cancelled and the player set straight onto playerDest, where
				// the skipped MovePlayer would have left it.
				Engine.Player.Mobile.CancelAnimation();
				Engine.Player.Mobile.SetPosition(playerDest, false, false);

				Engine.Renderer.Fade = 1;
				Engine.Renderer.FadeColor = Color.Black;

				var fade = new FadeAction(Engine.Player.Mobile, TimeSpan.Zero, TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(0.5));
				ActiveActions.InsertActive(fade);

				Engine.Renderer.Camera.LerpToPlayer(0);

				// Same turn setup as the end callback, so a skip leaves the fight in the same
				// state as watching the scene through.
				foreach (var turnTime in turnTimes)
				{
					turnTime.Key.ResetTurn();
					turnTime.Key.EndTurn(false);
					turnTime.Key.NextTurn = turnTime.Value;
				}

				Conversation.Game.TurnHandler.Current = null;

				Engine.SaveFile.StartSave();
				Engine.SaveFile.FinishSave();
			};

			Conversation.Skippable = false;

			// Also cleared at scene start, so no mobile holds the turn while the cutscene runs.
			Conversation.Game.TurnHandler.Current = null;
		}

		/// <summary>
		/// Marches the player to the level's AudienceLoc, turns on the lich lights, frames the
		/// lords, then StartLichLordConversation runs the dialogue. The player's level is cast with
		/// as, so it is used as a LichLevel.
		/// </summary>
		public static void LichLords()
		{
			var level = Engine.Player.Mobile.World as LichLevel;

			Conversation.Game.CloseMenus();

			#region Dialogue
			var fool = Conversation.Game.FindCharacterEntity(Characters.TheFool) as IMobile;
			// Zeroes the Fool's NextTurn when that entity exists.
			if (fool != null) fool.NextTurn = 0;

			#endregion

			var lines = new List<string>
			{
				"Mid; flip: true; pause: 3.5|Hey Boss, look at these jokers!",
				"TheFool; mirror: true; pause: 5.5|This is no joke, you'll either beat us, or go up in smoke! Heehee!",
				"TheMonarch; mirror: true; pause: 6.25|Imp, you have come this far. We willingly grant you our powers should you defeat us in combat.",
				"TheGeneral; mirror: true; pause: 6.25|As honorable duelists we will come at you one by one, unless you break the rules of engagement.",
				"TheFool; mirror: true; pause: 2|Me first, me first! Heeheehee!",
				"action: Camera, ToPlayer=true; autoadvance: true|"
			};

			var lines2 = new List<string>
			{
				$"action: CorridorMarch, DestX={level.AudienceLoc.X}, DestY={level.AudienceLoc.Y}|",
				"pause: 1.0|",
				"action: TurnOnAllLichLights; autoadvance: true|",
				"pause: 1.0; action: CameraLichLords, Time=0.75; autoadvance: true|",
			};
			Conversation.StartConvo(lines2, convo =>
			{
				var foo = new CallbackAction(Engine.Player.Mobile, delegate { StartLichLordConversation(lines); });
				foo._IsNext = true;
				ActiveActions.InsertAction(foo);
			});

			Conversation.Skippable = false;
		}

		/// <summary>
		/// Records the cutscene flag before the dialogue starts. When it ends, the game is saved
		/// and the Fool stage begins, in that order, so the save is taken before the stage has
		/// started.
		/// </summary>
		private static void StartLichLordConversation(List<string> lines)
		{
			var playerHeight = Renderer.EntityWorldHeight(Engine.Player.Mobile);
			var imp = Resources.GetSprite("imp");
			var heightDiff = imp != null && imp.Portrait != null ? Renderer.EntityWorldHeight(imp.Portrait.Height) : 0f;

			#region Dialogue

			Engine.Player.Flags.Add(GameFlags.LichLordCutsceneStarted);

			#endregion

			Conversation.Start(lines, convo =>
			{
				Engine.SaveFile.StartSave();
				Engine.SaveFile.FinishSave();
				((LichLevel)Engine.Player.Mobile.World).StartStage(LichLevel.Stage.Fool);
			}, new Vector3D(-0.15, Math.Max(playerHeight + 0.4, heightDiff), 0.15));

			Conversation.Skippable = false;
		}

		/// <summary>
		/// Chooses one of three scripts. On the first meeting it uses Surface then Intro. On a
		/// return with rewards due it uses Surface, Repeat, Reward, Descend. On a return with none
		/// due it uses NoReward alone, and the king does not surface. The introduced flag is added
		/// at the end of each run, and the method always returns false.
		/// </summary>
		public static bool CratefishKing()
		{
			var playerHeight = Renderer.EntityWorldHeight(Engine.Player.Mobile);
			var imp = Resources.GetSprite("imp");
			var heightDiff = imp != null && imp.Portrait != null ? Renderer.EntityWorldHeight(imp.Portrait.Height) : 0f;

			IEnumerable<string> lines;
			var reward = Engine.Player.HasCratefishRewards;
			if (Engine.Player.Flags.Contains(GameFlags.CratefishKingIntroduced))
			{
				if (reward)
					lines = CratefishKingScripts.Surface
						.Concat(CratefishKingScripts.Repeat(Engine.Player.Cratefish))
						.Concat(CratefishKingScripts.Reward())
						.Concat(CratefishKingScripts.Descend);
				else
					lines = CratefishKingScripts.NoReward();
			}
			else
				lines = CratefishKingScripts
					.Surface
					.Concat(CratefishKingScripts.Intro(Engine.Player.Cratefish));

			Conversation.Start(lines, convo => { Engine.Player.Flags.Add(GameFlags.CratefishKingIntroduced); }, new Vector3D(-0.15, Math.Max(playerHeight + 0.4, heightDiff), 0.15));

			return false;
		}

		/// <summary>
		/// Plays the opening cutscene with music held off, then appends the welcome message. The
		/// full tutorial script is used when the message changed since it was last seen; otherwise
		/// its non-tutorial script is used. Skipping removes the cutscene actors and still shows
		/// the tutorial when it is pending.
		/// </summary>
		public static void Intro(SaveFile save)
		{
			Engine.Music.Active = false;
			// Music starts inactive; the script's own "music:" directives turn it on for the
			// boss's shout and off again at the end.
			Engine.Music.Mellow(false);

			#region Dialogue

			var lines = new List<string>
			{
				"action: IntroEnter; music: inactive|",
				"CutsceneSkeleton|Hey, imp, how's the rat herding business?",
				"CutsceneZombie|*moan*",
				"CutsceneSkeleton|Haha, yeah, wimp IS more like it!",
				"Mid; flip: true; mood: oh|Hey Boss, look at this jerk.",
				"CutsceneSkeleton; flip: false|Hey, don't call zombie a jerk, that's mean.",
				"CutsceneZombie; name: Jerk|*moan*",
				"CutsceneSkeleton|Yeah! It's not zombie's fault you're such a weakling.",
				"Mid; flip: true; mood: kiss|I meant you.",
				"pause: 0.25; action: Sway, character=CutsceneZombie|",
				"CutsceneSkeleton; flip: false; name: The Real Jerk; action: Face, Direction = DownLeft; pause: 0.67|",
				"action: Face, Direction = DownRight; pause: 0.67|",
				"action: Hopping, count=3|Why you little...!",
				"IntroBoss; pos: 0.33, 0.65; shake: 2.5; music: active|THE HEROES HAVE COME, ALL MONSTERS TO THEIR STATIONS!",
				"CutsceneSkeleton; name: What A Jerk|Oh, it's the boss. I guess it's showtime.",
				"Remember, if you abandon your station you'll be in trouble, wimp!",
				"CutsceneZombie|*moan*",
				"CutsceneSkeleton; name: Such A Jerk|Yeah, you stay here, where you belong!",
				"action: IntroSkeleMove|",
				"pause: 0.5|",
				"pos: reset; name: Just The Worst; action: Face, Direction = DownRight|With the rats!",
				"action: IntroExit|",
				"pause: 0.25; music: inactive|",
				"pause: 0.75|"
			};

			var welcomeMessage = Tutorial.Messages.Where(m => m.GetType() == typeof(WelcomeMessage)).Select(m => (WelcomeMessage)m).FirstOrDefault();
			if (welcomeMessage != null)
				if (welcomeMessage.LastSeen >= welcomeMessage.Modified) lines.AddRange(welcomeMessage.GetNonTutorialScript());
				else lines.AddRange(welcomeMessage.Script);

			#endregion

			Conversation.Start(lines, convo =>
			{
				welcomeMessage.Seen();

				Engine.Player.Flags.Add(GameFlags.IntroSeen);

				// FinishSave is called before the StartSave and FinishSave pair here, unlike the
				// other scenes, which use only the pair.
				save.FinishSave();
				save.StartSave();
				save.FinishSave();

				// Set back to null after being false through the cutscene.
				Engine.Music.Active = null;
			});

			Conversation.Skippable = true;
			Conversation.NotifySkippable();
			// Assigned with =, replacing any earlier cancel handler. The two cutscene actors are
			// unloaded if present, the screen goes black, and the rest runs when the fade
			// finishes.
			Conversation.OnCancel = convo =>
			{
				var level = Engine.Player.Mobile.World;

				var skeleton = level.FindEntity(typeof(CutsceneSkeleton));
				if (skeleton != null)
					level.UnloadEntity(skeleton, true);

				var zombie = level.FindEntity(typeof(CutsceneZombie));
				if (zombie != null)
					level.UnloadEntity(zombie, true);

				Engine.Renderer.Fade = 1;
				Engine.Renderer.FadeColor = Color.Black;

				var fade = new FadeAction(Engine.Player.Mobile, TimeSpan.Zero, TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(0.5));
				fade.OnFinish += delegate
						{
							// When the tutorial is pending it plays on its own after the skip, and
							// the end steps move into its OnEnd. Otherwise the end steps run at
							// once, but without calling Seen on the message.
							if (welcomeMessage != null && welcomeMessage.LastSeen < welcomeMessage.Modified)
							{
								Conversation.Start(welcomeMessage.Script, null);
								// Set after Start, so it applies to the welcome conversation just
								// begun.
								Conversation.OnEnd = delegate(Conversation c2)
								{
									Engine.Player.Flags.Add(GameFlags.IntroSeen);

									welcomeMessage.Seen();

									save.FinishSave();
									save.StartSave();
									save.FinishSave();

									Engine.Music.Active = null;
								};
							}
							else
							{
								Engine.Player.Flags.Add(GameFlags.IntroSeen);

								save.FinishSave();
								save.StartSave();
								save.FinishSave();

								Engine.Music.Active = null;
							}
						};
				ActiveActions.InsertActive(fade);
			};
		}

		/// <summary>
		/// Finds the first Merchant among the mobiles at target, centres the camera between it and
		/// the player, and plays congratulations that vary with whether the lich lords are dead and
		/// whether the merchant was attacked.
		/// </summary>
		public static void MerchantCongrats(Level world, Point target)
		{
			var merchant = world?.GetMobiles(false, true, target).Where(m => m is Merchant).Select(m => (Merchant)m).FirstOrDefault();
			// The midpoint of the two display positions: a merchant at (10, 4) and the player at
			// (6, 4) give (8, 4).
			var avgPos = (merchant.DisplayPosition + Engine.Player.Mobile.DisplayPosition) / 2;
			// Uses the display-only facing, so the player's logical Direction does not change.
			FacePlayer(Entity.GetDirection(Engine.Player.Mobile.Position, merchant.Position));

			var lines = new List<string>
			{
				$"Mid; mirror: {!Engine.Player.Mobile.Sprite.Mirrored}; action: Camera, X={avgPos.X}, Y={avgPos.Y}; autoadvance: true|",
				"CatMerchant; action: FaceCharacter, Char = Mid; autoadvance: true|",
			};
			if (Engine.Player.Flags.Contains(GameFlags.LichLordsDead))
				lines.AddRange(new List<string>
				{
					"I see you have triumphed over the lich lords. Congrrratulations.",
					"Mid; mood: wink|Lich lords? More like ditch lords, am I right Boss?",
					"CatMerchant|You've become powerrrful indeed. Only a cat-astrophe could prevent you from seizing your destiny now.",
					"Though I wonder whether it will be all you imagined it would be.",
					"Now, would you like to make any purrrchases before you continue?",
				});
			else
				lines.AddRange(new List<string>
				{
					"I'm not sure how you got here without defeating the lich lords.",
					"Mid; mood: wink|Wouldn't you like to know?",
					"CatMerchant|Regardless, congrrratulations. Your destiny lies with paw's reach.",
					"Though I wonder whether it will be all you imagined it would be.",
					"Now, would you like to make any purrrchases before you continue?",
				});

			// Appended after either congratulation branch, so the aggro exchange comes just before
			// the camera returns.
			if (Engine.Player.Flags.Contains(GameFlags.MerchantAggro))
				lines.AddRange(new List<string>
				{
					"Mid; mood: kiss|Aren't you salty about us attacking you before?",
					"CatMerchant|That was impolite, but I won't harrrangue you about it here.",
					"Unless of course you do it again."
				});

			lines.Add("action: Camera, ToPlayer=true; autoadvance: true|");

			var playerHeight = Renderer.EntityWorldHeight(Engine.Player.Mobile);
			var imp = Resources.GetSprite("imp");
			var heightDiff = imp != null && imp.Portrait != null ? Renderer.EntityWorldHeight(imp.Portrait.Height) : 0f;

			Conversation.Start(lines, null, new Vector3D(-0.15, Math.Max(playerHeight + 0.4, heightDiff), 0.15));

			Conversation.Skippable = true;
			Conversation.NotifySkippable();
			// Skipping only fades from black and snaps the camera back to the player; there is no
			// end callback to repeat.
			Conversation.OnCancel = convo =>
			{
				Engine.Renderer.Fade = 1;
				Engine.Renderer.FadeColor = Color.Black;

				var fade = new FadeAction(Engine.Player.Mobile, TimeSpan.Zero, TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(0.5));
				ActiveActions.InsertActive(fade);

				Engine.Renderer.Camera.LerpToPlayer(0);
			};
		}

		/// <summary>
		/// Walks the player to a point between the two cutscene actors, frames them, then
		/// StartScaredSkeleConversation plays the apology, which ends with the pair moved to
		/// another level.
		/// </summary>
		public static void ScaredSkeleton()
		{
			Conversation.Game.CloseMenus();

			#region Dialogue

			var lines = new List<string>
			{
				"CutsceneSkeleton; name: Scared Jerk; action: FaceCharacter, Char=Mid; autoadvance: true|",
				"action: AggroAnim, Instant=true; action: Hopping, Duration=0.2, Height=15; autoadvance: true|",
				"AH!! It's you!",
				"Please don't kill us! We're sorry about being jerks to you earlier! Right zombie?",
				"CutsceneZombie|*moan*",
				"CutsceneSkeleton; name: Apologetic Jerk|In fact, here, take these healing potions I've been hanging onto for you!",
				"flag: potionsDropped; action: DropItem, Type=Health Potion, Count=7, Cursed=false, Unidentified=false; pause: 0.85; autoadvance: true|",
				"Well, I guess we'll be on our way now!",
				"action: FaceCharacter, Char=CutsceneZombie; pause: 0.5; autoadvance: true|",
				"action: FaceCharacter, Char=Mid; pause: 0.15; autoadvance: true|",
				"BYE!",
				"action: SkeleRunaway|",
				"action: Camera, ToPlayer=true; autoadvance: true|",
				"pause: 0.2|",
				"Mid; mood: wicked; action: Face, Direction=DownLeft|Yeah, you better run!"
			};
			#endregion

			var skeleChar = Conversation.Game.FindCharacterEntity(Characters.CutsceneSkeleton);
			var zombieChar = Conversation.Game.FindCharacterEntity(Characters.CutsceneZombie);
			// Integer midpoint of the two X values and 4 rows below the skeleton: X values 10 and
			// 13 give (23) / 2 = 11.
			var destPos = new Point((skeleChar.X + zombieChar.X) / 2, skeleChar.Y + 4);

			var lines2 = new List<string>
			{
				$"action: MovePlayer, DestX={destPos.X}, DestY={destPos.Y}, Facing=UpRight|",
				"pause: 1.0; action: CameraScaredSkeleton, Time=0.75; autoadvance: true|",
			};
			Conversation.StartConvo(lines2, convo =>
			{
				var foo = new CallbackAction(Engine.Player.Mobile, delegate { StartScaredSkeleConversation(lines); });
				foo._IsNext = true;
				ActiveActions.InsertAction(foo);
			});

			Conversation.Skippable = false;
		}

		/// <summary>
		/// Plays the apology. The end callback and the cancel handler both remove the pair and
		/// save. The cancel handler also drops the 7 health potions directly when the script had
		/// not yet reached its DropItem line.
		/// </summary>
		private static void StartScaredSkeleConversation(List<string> lines)
		{
			var height = Renderer.EntityWorldHeight(Engine.Player.Mobile);
			var sprite = Resources.GetSprite("imp");
			var heightDiff = sprite != null && sprite.Portrait != null ? Renderer.EntityWorldHeight(sprite.Portrait.Height) : 0f;

			// Health potions are marked known before any of them drop.
			Engine.KnownPotions[PotionType.Health] = true;
			Conversation.Start(lines, convo =>
			{
				ScaredSkeleRemoveEntities();

				Engine.SaveFile.StartSave();
				Engine.SaveFile.FinishSave();
			}, new Vector3D(-0.15, Math.Max(height + 0.4, heightDiff), 0.15));

			Conversation.OnCancel += convo =>
			{
				// The potionsDropped flag is set by the script's DropItem line, so the potions
				// drop exactly once whether or not the scene is skipped. Animated = false drops
				// them with no animation.
				if (!convo.Flags.Contains("potionsDropped"))
					new DropItem
					{
						Character = Characters.CutsceneSkeleton,
						Type = "Health Potion",
						Count = 7,
						Cursed = false,
						Unidentified = false,
						Animated = false
					}.Start();

				ScaredSkeleRemoveEntities();

				Engine.Renderer.Camera.LerpToPlayer(0);

				Engine.Renderer.Fade = 1;
				Engine.Renderer.FadeColor = Color.Black;

				var fade = new FadeAction(Engine.Player.Mobile, TimeSpan.Zero, TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(0.5));
				ActiveActions.InsertActive(fade);

				Engine.SaveFile.StartSave();
				Engine.SaveFile.FinishSave();
			};

			Conversation.Skippable = true;
			Conversation.NotifySkippable();
		}

		/// <summary>
		/// Removes the skeleton and zombie from their level and adds them, with AI and meandering
		/// on, to the level at Levels[Floor - 1], then rewrites that level's cache. Positions come
		/// from the target level's Meta keys skeleDest and zombieDest, or from a random search.
		/// </summary>
		private static void ScaredSkeleRemoveEntities()
		{
			var skeleton = Conversation.Game.FindCharacterEntity(Characters.CutsceneSkeleton);
			var zombie = Conversation.Game.FindCharacterEntity(Characters.CutsceneZombie);
			var currLevel = skeleton.World;
			var floor = currLevel.Floor - 1;
			var newLevel = Engine.SaveFile.Levels[floor];

			currLevel.RemoveEntity(skeleton);
			currLevel.RemoveEntity(zombie);

			dynamic skeleDest = null;
			// Declared dynamic to receive the Meta value; when the key is missing, a random tile
			// is searched instead.
			if (!newLevel.Meta.TryGetValue("skeleDest", out skeleDest))
			{
				// Not seeded from Engine.Seed, unlike HoldTheLine, so it does not use the run's
				// seed.
				var rng = new Galsavel.Framework.Random.MersenneTwister();
				// 10000 * 10 gives at most 100000 tries for a walkable tile with no blockers. If
				// none is found, the destination stays null and that actor is removed but not
				// placed anywhere.
				for (var count = 0; count < (10000 * 10); count++)
				{
					var x = rng.Next(newLevel.TileWidth);
					var y = rng.Next(newLevel.TileHeight);
					var tile = newLevel[x, y];
					if (tile.IsWalkable && !newLevel.HasBlockers(x, y, 1, 1)) { skeleDest = new Point(x, y); break; }
				}
			}

			dynamic zombieDest = null;
			if (!newLevel.Meta.TryGetValue("zombieDest", out zombieDest))
			{
				var rng = new Galsavel.Framework.Random.MersenneTwister();
				for (var count = 0; count < (10000 * 10); count++)
				{
					var x = rng.Next(newLevel.TileWidth);
					var y = rng.Next(newLevel.TileHeight);
					// The zombie's tile must also differ from the skeleton's, so the two never
					// share a spawn point.
					if (newLevel[x, y].IsWalkable && !newLevel.HasBlockers(x, y, 1, 1) && skeleDest != new Point(x, y))
						{ zombieDest = new Point(x, y); break; }
				}
			}

			((CutsceneSkeleton)skeleton).HasAi = true;
			((CutsceneZombie)zombie).HasAi = true;
			((CutsceneSkeleton)skeleton).CanMeander = true;
			((CutsceneZombie)zombie).CanMeander = true;

			if (skeleDest != null)
				Spawner.AddEntityToLevel(skeleton, newLevel, skeleDest.X, skeleDest.Y);

			if (zombieDest != null)
				Spawner.AddEntityToLevel(zombie, newLevel, zombieDest.X, zombieDest.Y);

			// Writes the changed level at index floor back to the save's cache.
			Engine.SaveFile.OverwriteCache(floor);
		}

		/// <summary>
		/// Stage 1 and stage 2 each have two lines; any other stage gets an empty list, so that
		/// transition plays only the camera move.
		/// </summary>
		private static List<String> GetBossStageLines(int stage)
		{
			if (stage == 1)
			{
				return new List<string>
				{
					"Chimera|You think you are beating me. That you are winning and I am losing.",
					"Ask yourself this: why are all the creatures in this dungeon many, except for you?"
				};
			}
			else if (stage == 2)
			{
				return new List<string>
				{
					"Chimera|Do you believe it to be a coincidence that we find ourselves here, now?",
					"You have become truly powerful, but there are many things you do not yet understand."
				};
			}
			return new List<string>();
		}


		/// <summary>
		/// At Stage 3 the death scene runs instead. Otherwise the boss blinks away, pauses 0.5 s,
		/// speaks its stage lines, then shapeshifts, and Stage goes up by one when the shapeshift
		/// ends. From Stage 1 it speaks the stage 1 lines, takes the stage 2 sprite and ends at
		/// Stage 2.
		/// </summary>
		public static void SwitchBossStage(Chimera boss)
		{
			if (boss.Stage == 3)
			{
				BossDeathScene(boss);
				return;
			}

			var bossLines = GetBossStageLines(boss.Stage);
			var blinkDestination = boss.GetBlinkDestination();
			var blinkAni = new BlinkAnimation(boss)
			{
				Destination = blinkDestination,
				NewDirection = Entity.GetDirection(blinkDestination, Engine.Player.Mobile.Position)
			};

			var blinkAction = new AnimationAction(boss, blinkAni);
			ActiveActions.AddToQueue(blinkAction);

			blinkAction.Next = new PauseAction(boss, TimeSpan.FromSeconds(0.5));
			blinkAction.Next.OnFinish += delegate
			{
				Engine.Player.Mobile.Direction = Entity.GetDirection(Engine.Player.Mobile.Position, boss.Position);

				var lines = new List<string>
				{
					"pause: 1.0; action: CameraFinalBoss, Time=0.75; autoadvance: true|"
				};

				lines.AddRange(bossLines);

				// Built inside the handler, so GetStageSprite reads Stage as it is once the pause
				// ends.
				var transformAction = new AnimationAction(boss,
					new ShapeshiftAnimation(boss, boss.Sprite,
						boss.GetStageSprite(boss.Stage + 1)))
				{
					_IsNext = true
				};

				transformAction.OnFinish += a => boss.Stage += 1;

				transformAction.Next = new PauseAction(boss, TimeSpan.FromSeconds(1));
				transformAction.Next.OnFinish += a => Engine.Renderer.Camera.LerpToPlayer(0.25);
				// Unlike BossDeathScene, the shapeshift waits until the dialogue ends. A skip
				// queues the same action, so the stage changes either way.
				Conversation.StartConvo(lines, convo => ActiveActions.AddToQueue(transformAction));

				Conversation.OnCancel += delegate
				{
					Engine.Renderer.Fade = 1;
					Engine.Renderer.FadeColor = Color.Black;

					var fade = new FadeAction(Engine.Player.Mobile, TimeSpan.Zero, TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(0.5));
					ActiveActions.InsertActive(fade);

					ActiveActions.AddToQueue(transformAction);
				};

				Conversation.Skippable = true;
			};
		}

		/// <summary>
		/// Walks the player to 2 rows below the void portal, pauses 1 s, then plays Mid's warning
		/// through StartVoidPortalConvo. Neither phase can be skipped.
		/// </summary>
		public static void VoidPortal()
		{
			Conversation.Game.CloseMenus();

			var lines = new List<string>
			{
				"Mid|Hey Boss, there's something we don't see every day!",
				"mood: oh|Where do you think that thing leads, Boss?",
				"mood: wink|Can't be much worse than this place, though.",
				"mood: normal|Looks like there's no coming back once we go in. So, ready to blow this joint, Boss?",
				"None|(Entering the portal will end the game)"
			};

			var portal = Engine.Player.Mobile.World.FindEntity(typeof(VoidPortal));

			var lines2 = new List<string>
			{
				$"action: MovePlayer, DestX={portal.X}, DestY={portal.Y + 2}|",
				"pause: 1.0|",
			};
			Conversation.StartConvo(lines2, convo =>
			{
				var foo = new CallbackAction(Engine.Player.Mobile, delegate { StartVoidPortalConvo(lines); });
				foo._IsNext = true;
				ActiveActions.InsertAction(foo);
			});

			Conversation.Skippable = false;
		}

		/// <summary>
		/// Plays the warning lines; the end callback does nothing.
		/// </summary>
		private static void StartVoidPortalConvo(List<string> lines)
		{
			Conversation.Start(lines, convo =>
			{

			});

			Conversation.Skippable = false;
		}

		/// <summary>
		/// Script pieces for the cratefish king that CratefishKing joins together. Surface and
		/// Descend are shared lists; the methods build a new list on each call and read the
		/// player's cratefish counts at that time.
		/// </summary>
		public static class CratefishKingScripts
		{
			/// <summary>
			/// When rewards are already due, the freed count and the reward lines are added;
			/// otherwise the next threshold is named. Descend and Mid's parting line follow in both
			/// cases.
			/// </summary>
			public static List<string> Intro(int cratefish)
			{
				var lines = new List<string>
				{
					"Hail, and well met! I am the cratefish king, ruler of all cratefish.",
					"Mid; mood: oh; flip: true|Hey Boss, there's something you don't sea every day!",
					"CratefishKing; flip: false|For too long my people have been stuffed into crates by the monstruous population of this dungeon.",
					"Stalwart hero, thou must needs aid me. I beseech thee, liberate my subjects from their cratey prisons.",
					"Mid; mood: normal; flip: true|Hey, watch who you call a hero! Besides, why should we help you, pal? We've got bigger fish to fry!",
					"CratefishKing; flip: false|I will bequeath thee riches, panaceas, and artifacts of great power.",
					"Mid; mood: kiss; flip: true|Now that's a whole other kettle of fish! I feel like this could be the beginning of a beautiful friendship.",
				};

				if (Engine.Player.HasCratefishRewards)
				{
					lines.Add($"CratefishKing; flip: false|Thou hast liberated {cratefish} of my people.");
					lines.AddRange(Reward());
				}
				else
					lines.Add($"CratefishKing; flip: false|Find me again, hero, when thou hast freed {Engine.Player.NextCratefishRewardCount} or more of my people.");

				lines.AddRange(Descend);
				lines.AddRange(new List<string>
				{
					"pause: 0.5|",
					"Mid; mood: normal; flip: false|Hey Boss, are they still cratefish once we bust 'em out? Really makes ya think, doesn't it?",
				});

				return lines;
			}

			/// <summary>
			/// Opens a repeat visit; the cratefish value is the count passed in, shown in the
			/// king's line.
			/// </summary>
			public static List<string> Repeat(int cratefish) => new List<string>
			{
				"Hail, defender of cratefish.",
				"Mid; flip: true|Hey Boss, it's our old pal, the big fish in a small pond!",
				"CratefishKing; flip: false|Word of thy deeds precedeth thee. Since last we met thou hast liberated " + cratefish + " of my people."
			};

			/// <summary>
			/// The rewards action line auto-advances, then the king names the next threshold.
			/// </summary>
			public static List<string> Reward() => new List<string>
			{
				"True to my word, I will grant thee a fitting reward.",
				"autoadvance: true; action: CratefishRewardsAction|",
				"Mid; flip: true; mood: wink|Like shooting fish in a barrel.",
				"CratefishKing; flip: false|Find me again, hero, when thou hast freed " + Engine.Player.NextCratefishRewardCount + " or more of my people."
			};

			/// <summary>
			/// Mid speaks alone here, since this script is used without Surface.
			/// </summary>
			public static List<string> NoReward() => new List<string>
			{
				"Mid; flip: true|Hello! Anyone home?",
				"pause: 1.0|",
				"Wow, way to be a cold fish.",
				$"We need to free {Engine.Player.NextCratefishRewardCount} cratefish to get more goodies, so we should go fishing for more crates, Boss!",
			};

			/// <summary>
			/// Fades the current music out, surfaces the king with its entry fanfare, then starts
			/// the cratefish music at full volume at once.
			/// </summary>
			public static List<string> Surface = new List<string>
			{
				"CratefishKing; pause: 1.0; action: FadeMusic, In = false, Duration = 0.66|",
				"pause: 2.0; autoadvance: true; action: KingAnimation, Anim = Surface; action: Sound, Name = sound_king_fanfare_enter|",
				"action: PlayMusic, Name=cratefish; action: FadeMusic, Duration = 0, In = true; autoadvance: true|"
			};

			/// <summary>
			/// Fades the cratefish music out over 1 s, sinks the king with the exit fanfare, then
			/// runs PlayMusic without a Name and fades it in over 0.66 s.
			/// </summary>
			public static List<string> Descend = new List<string>
			{
				"pause: 1.5; action: FadeMusic, Duration = 1.0, In = false; autoadvance: true|",
				"CratefishKing; autoadvance: true; action: KingAnimation, Anim = Descend; action: Sound, Name = sound_king_fanfare_exit|",
				"pause: 1.25|",
				"autoadvance: true; action: PlayMusic; action: FadeMusic, In = true, Duration = 0.66|",
			};
		}
	}
}
