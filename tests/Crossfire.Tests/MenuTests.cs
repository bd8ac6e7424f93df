/*
 * Drives the menus as a player would, through the Input host hooks and GameHost, and then reads
 * game fields, UI elements and PlayerPrefs. Tap gives a key two frames, for moves inside one
 * screen; GameHost.Press gives 40, for changes of screen. Click moves the mouse and then clicks,
 * in pixels counted from the top. Item and Shows read the UI layers. Several tests boot again over
 * the same data folder to prove that choices were saved. Tests run one at a time because the game,
 * FrameLoop, Input and settings are static and shared.
 */
using UnityEngine;
using Xunit;

namespace Crossfire.Tests
{
	// Profiles, chapter and wave select, story, options, controls, quit and the mouse, driven through the menus.
	public class MenuTests
	{
		// Presses a key within a screen that already takes input, for one frame and one more.
		static void Tap(KeyCode key, int times)
		{
			// It does not wait the 40 frames that GameHost.Press does, so it is only used where no
			// new screen has to settle.
			for (int i = 0; i < times; i++)
			{
				Input.HostPress(key);
				GameHost.Frames(2);
			}
		}

		// From the main menu: open the profiles, move the cursor from SELECT to the slot, pick it, go back down by `down`.
		static void PickSlot(int slot, int down)
		{
			Tap(KeyCode.LeftArrow, 1);
			GameHost.Press(KeyCode.Return);
			// The cursor starts on SELECT, and five presses reach slot 0; slot 1 therefore takes
			// four.
			Tap(KeyCode.UpArrow, 5 - slot);
			Tap(KeyCode.Return, 1);
			// In these tests, 4 down on the empty slot 1 leads to name entry, and 5 down on slot 0
			// selects ACE.
			Tap(KeyCode.DownArrow, down);
			GameHost.Press(KeyCode.Return);
		}

		static void Click(float x, float y)
		{
			// Screen's y counts up from the bottom, so Click(640, 400) puts the mouse at (640,
			// 320) on the 720-pixel screen. The move gets its own frame before the click.
			Input.HostMouse(x, Screen.height - y);
			GameHost.Frames(1);
			Input.HostClick(0);
			GameHost.Frames(40);
		}

		static UIElement Item(CrossfireGame game, int layer, int n)
		{
			// menu_ui maps a menu position to an element index on the given UI layer.
			return game.ui_manager[layer].ui_element[game.menu_ui[n]];
		}

		static bool Shows(CrossfireGame game, int layer, string text)
		{
			foreach (UIElement e in game.ui_manager[layer].ui_element)
			{
				// Only active elements count, and the text must match in full.
				if (e.active && e.display_string == text) return true;
			}
			return false;
		}

		[Fact]
		public void ProfilesAreCreatedSelectedAndDeletedForGood()
		{
			string data = GameHost.NewDataFolder();
			CrossfireGame game = GameHost.NewPlayer(data);
			// This puts a new profile in the empty slot 1, and BOB is then typed as its name.
			PickSlot(1, 4);
			GameHost.Frames(40);
			GameHost.Type("bob");
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_MAIN_MENU, game.game_state);
			Assert.Equal("BOB", game.profile_name);

			// BOB turns the sound effects off; back on ACE, ACE's own setting is applied
			game.option_sfx = false;
			game.game_manager.audio_layer_script.volume_fx = 0f;
			PickSlot(0, 5);
			Assert.Equal("ACE", game.profile_name);
			Assert.Equal(1f, game.game_manager.audio_layer_script.volume_fx);
			// A new boot over the same folder must start on slot 0, the last profile picked.
			game = GameHost.Boot(data);
			Assert.Equal(0, game.profile_current);
			GameHost.Frames(40);

			// DELETE BOB, answer NO: BOB's records stay his own
			game.victory_points = 777;
			PickSlot(1, 5);
			GameHost.Press(KeyCode.Return);
			// The -1 default tells a missing key from a stored 0. The digit prefix is the slot, so
			// BOB's points stay 0 and ACE's 777 remains.
			Assert.Equal(0L, PreviewLabs.PlayerPrefs.GetLong("1VICTORY_POINTS", -1));
			Assert.Equal(777L, PreviewLabs.PlayerPrefs.GetLong("0VICTORY_POINTS", -1));

			Tap(KeyCode.UpArrow, 4);
			Tap(KeyCode.Return, 1);
			Tap(KeyCode.DownArrow, 5);
			GameHost.Press(KeyCode.Return);
			// One UpArrow before confirming takes the other answer than the first pass. The boot
			// after it must find slot 1 empty and ACE still in slot 0.
			Tap(KeyCode.UpArrow, 1);
			GameHost.Press(KeyCode.Return);
			game = GameHost.Boot(data);
			Assert.Equal("", game.profile_names[1]);
			Assert.Equal("ACE", game.profile_names[0]);
		}

		[Fact]
		public void NameEntryTakesLettersAndBackspaceAndNeedsAName()
		{
			// Only Boot is used, so the game waits on the empty name entry.
			CrossfireGame game = GameHost.Boot();
			GameHost.Frames(40);
			Tap(KeyCode.Return, 1);
			Tap(KeyCode.Escape, 1);
			// Neither Return on an empty name nor Escape leaves name entry.
			Assert.Equal(GameState.GS_PROFILE, game.game_state);
			GameHost.Type("wasd");
			Tap(KeyCode.Backspace, 1);
			Assert.Equal("WAS", game.profile_name);
			Assert.Equal(0, game.menu_selection);
			GameHost.Type("-1.z_ 9");
			// The space is dropped, while '-', '.', '_' and digits are kept and letters are
			// upper-cased.
			Assert.Equal("WAS-1.Z_9", game.profile_name);
			GameHost.Type("0123456789");
			// 9 characters plus 10 digits would make 19; the name is cut at 15.
			Assert.Equal(15, game.profile_name.Length);
		}

		[Fact]
		public void ChapterSelectPagesToTheDarkChaptersAndBack()
		{
			CrossfireGame game = GameHost.NewPlayer();
			// A dark-chapter record is set directly before the chapter screen is built.
			game.stats[0].high_wave_hyper = 1;
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_MODE_SELECT, game.game_state);
			Tap(KeyCode.RightArrow, 1);
			GameHost.Frames(40);
			Assert.Equal(6, game.menu_selection);
			// One RightArrow jumps from chapter 0 to item 6. The scroll then needs its 40 frames
			// to pass -1200.
			Assert.True(game.mode_select_scroll < -1200f);
			Vector2 dark = Item(game, 1, 6).position;
			// The item's rest position shifted by the current scroll gives the button's rectangle
			// on screen, and its text is read from there.
			Assert.StartsWith("DARKCHAPTER1", UITests.Text(game, game.RectButtonMode(dark + Vector2.right * game.mode_select_scroll), null));

			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_WAVE_SELECT, game.game_state);
			Assert.True(game.hyper_mode);
			Assert.True(Shows(game, 1, "DARK FIRST CONTACT"));
			GameHost.Press(KeyCode.Escape);
			Tap(KeyCode.LeftArrow, 1);
			GameHost.Frames(40);
			Assert.Equal(0, game.menu_selection);
			// LeftArrow jumps back to item 0, and the scroll returns to near 0.
			Assert.True(game.mode_select_scroll > -100f);
			GameHost.Press(KeyCode.Return);
			Assert.False(game.hyper_mode);
			Assert.True(Shows(game, 1, "FIRST CONTACT"));
		}

		[Fact]
		public void AChapterBoughtEarlyStaysOpenAfterARestart()
		{
			string data = GameHost.NewDataFolder();
			CrossfireGame game = GameHost.NewPlayer(data);
			// The 200 points are set directly; RightArrow and Return then buy chapter 1, which
			// flashes.
			game.victory_points = 200;
			GameHost.Press(KeyCode.Return);
			Tap(KeyCode.RightArrow, 1);
			GameHost.Press(KeyCode.Return);
			Assert.True(Item(game, 1, 1).flash);
			Tap(KeyCode.UpArrow, 1);
			GameHost.Press(KeyCode.Return);
			game = GameHost.Boot(data);
			// The new boot shows that the points were spent and that chapter 1's record was saved.
			Assert.Equal(0L, game.victory_points);
			Assert.Equal(31, game.stats[1].high_wave);
		}

		[Fact]
		public void WaveSelectSetsStartDifficultyAndTheSuperfireStarterOnlyWithVictoryPoints()
		{
			CrossfireGame game = GameHost.NewPlayer();
			// A high wave of 25 opens later waves in the first chapter's wave select.
			game.stats[0].high_wave = 25;
			GameHost.Press(KeyCode.Return);
			GameHost.Press(KeyCode.Return);
			Click(640, 500);
			// The mouse is moved to a corner so that a hover does not steer the later key presses.
			Input.HostMouse(0f, 0f);
			Assert.False(game.super_starter);
			// With no points the starter is not taken, and item 6 stays locked.
			Assert.False(Item(game, 1, 6).unlocked);

			GameHost.Press(KeyCode.Escape);
			game.victory_points = 1000;
			GameHost.Press(KeyCode.Return);
			Tap(KeyCode.UpArrow, 3);
			Tap(KeyCode.RightArrow, 1);
			Tap(KeyCode.Return, 1);
			Tap(KeyCode.DownArrow, 1);
			Tap(KeyCode.Return, 1);
			Assert.True(game.super_starter);
			Tap(KeyCode.UpArrow, 1);
			Tap(KeyCode.LeftArrow, 1);
			Tap(KeyCode.Return, 1);
			Tap(KeyCode.DownArrow, 2);
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_GAMEPLAY, game.game_state);
			Assert.Equal(21, game.wave_num);
			Assert.Equal(0, game.difficulty);
			// All 1000 points are gone, and the ship starts wave 21 with two full segments.
			Assert.Equal(0L, game.victory_points);
			Assert.Equal(2, game.player_manager.player[0].segments_full);
		}

		[Fact]
		public void StartFromTheFirstWaveTellsTheChaptersStoryThenPlays()
		{
			CrossfireGame game = GameHost.NewPlayer();
			GameHost.Press(KeyCode.Return);
			GameHost.Press(KeyCode.Return);
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_STORY, game.game_state);
			Assert.True(Shows(game, 1, game.GetStory1(0)));
			// The continue prompt only appears after the story has run for a while, 120 frames
			// here.
			GameHost.Frames(120);
			Assert.True(Shows(game, 1, "PRESS ANY BUTTON TO CONTINUE"));
			GameHost.Press(KeyCode.Space);
			Assert.Equal(GameState.GS_GAMEPLAY, game.game_state);
			Assert.Equal(1, game.wave_num);
		}

		[Fact]
		public void EveryOptionChangesAndSurvivesARestart()
		{
			string data = GameHost.NewDataFolder();
			CrossfireGame game = GameHost.NewPlayer(data);
			Tap(KeyCode.DownArrow, 3);
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_OPTIONS, game.game_state);
			// Return on each of the seven rows changes that option once, and DownArrow moves to
			// the next row.
			for (int i = 0; i < 7; i++)
			{
				Tap(KeyCode.Return, 1);
				Tap(KeyCode.DownArrow, 1);
			}
			// Auto fire is now on, so the game reports fire pressed with no key held.
			Assert.True(game.PressingFire());
			GameHost.Press(KeyCode.Escape);
			Assert.Equal(GameState.GS_MAIN_MENU, game.game_state);

			// Every changed value must come back after a new boot over the same folder.
			game = GameHost.Boot(data);
			Assert.Equal(0, game.mouse_tilt);
			Assert.True(game.auto_upgrade);
			Assert.Equal(0, QualitySettings.vSyncCount);
			Assert.Equal(0f, game.audio.volume_fx);
			Assert.False(game.audio.music_enabled);
			Assert.True(game.auto_fire);
			Assert.Equal(4, game.mouse_control_type);
			Assert.Equal(3, game.mouse_sensitivity);
		}

		[Fact]
		public void ControlsCycleEachSchemeAndNameItsButtons()
		{
			CrossfireGame game = GameHost.NewPlayer();
			Tap(KeyCode.DownArrow, 3);
			GameHost.Press(KeyCode.Return);
			Tap(KeyCode.UpArrow, 2);
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_CONTROLS, game.game_state);
			// Row 0 cycles through four schemes and the other rows through their MAX counts. After
			// the last one, one more Return wraps back to TYPE 1.
			int[] counts = { 4, CrossfireGame.MAX_KEYBOARD_CONTROLS, CrossfireGame.MAX_GAMEPAD_CONTROLS };
			for (int row = 0; row < 3; row++)
			{
				string first = Item(game, 2, row).display_string2 + Item(game, 2, row).display_string3;
				for (int t = 1; t < counts[row]; t++)
				{
					Tap(KeyCode.Return, 1);
					UIElement e = Item(game, 2, row);
					Assert.EndsWith("TYPE " + (t + 1), e.display_string);
					Assert.NotEqual(first, e.display_string2 + e.display_string3);
					// Each scheme must name buttons other than those of type 1 and leave no button
					// named NONE.
					Assert.DoesNotContain("NONE", e.display_string2 + e.display_string3 + e.display_string4);
				}
				Tap(KeyCode.Return, 1);
				Assert.EndsWith("TYPE 1", Item(game, 2, row).display_string);
				Tap(KeyCode.DownArrow, 1);
			}
			// The keyboard row's fourth string must name the key bound to warp.
			Assert.Contains(game.KeyboardButtonName(game.input_kb_warp), Item(game, 2, 1).display_string4);
		}

		[Fact]
		public void QuitGameAsksAndEndsTheProgramOnYes()
		{
			CrossfireGame game = GameHost.NewPlayer();
			Tap(KeyCode.UpArrow, 1);
			GameHost.Press(KeyCode.Return);
			// The first Return asks for confirmation, and the second takes the answer first
			// offered, which leaves the game running.
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_MAIN_MENU, game.game_state);
			Assert.False(Application.quit_requested);

			Tap(KeyCode.UpArrow, 1);
			GameHost.Press(KeyCode.Return);
			Tap(KeyCode.UpArrow, 1);
			GameHost.Press(KeyCode.Return);
			// After YES, FrameLoop.Run returning false is taken as the program having ended.
			Assert.False(FrameLoop.Run(60));
		}

		[Fact]
		public void AClickSelectsTheItemUnderTheMouseAndNothingElse()
		{
			CrossfireGame game = GameHost.NewPlayer();
			// A click at (100, 700), near the bottom-left, is on no item, so nothing is selected.
			Click(100, 700);
			Assert.Equal(GameState.GS_MAIN_MENU, game.game_state);
			Click(640, 400);
			Assert.Equal(GameState.GS_UNLOCKS, game.game_state);
		}

		[Fact]
		public void ChapterAndWaveRules()
		{
			CrossfireGame game = GameHost.Boot();
			// chapters 1, 2 and the epilogue are reached through the game; the middle chapters' bounds
			int[] waves = { 90, 91, 100, 101 };
			// Each pair of waves straddles a chapter boundary: 90 is in chapter 2 and 91 in 3, 100
			// is in 3 and 101 in 4.
			int[] modes = { 2, 3, 3, 4 };
			for (int i = 0; i < waves.Length; i++)
			{
				Assert.Equal(modes[i], game.GetModeNum(waves[i]));
			}
			// Chapter 3 begins at wave 91, so wave 100 is its tenth.
			Assert.Equal(10, game.GetWaveNumConverted(100));
			Assert.Equal(1, game.GetWaveNumConverted(131));
			Assert.Equal(1, game.GetModeStarts(3));
			game.hyper_mode = true;
			// These checks are made with hyper_mode on.
			Assert.Equal(10, game.GetUpgradePoints(11));
			Assert.StartsWith("DARK ", game.GetWorldName(31));
		}
	}
}
