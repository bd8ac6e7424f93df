/*
 * Runs a fresh profile into wave 1 and steers the wave flow by hand. Empty waits for spawning,
 * sets wave_num and destroys the grid so the game handles that wave's clear, and Clear then waits
 * for the next wave to start. Die lands one hit on a ship left with one health, and Shows and
 * Total read popups and the ship's upgrade points. cheat_inv stays on except inside Die and the
 * single hit in the perfect-bonus test.
 */
using UnityEngine;
using Xunit;

namespace Crossfire.Tests
{
	// The wave flow: clears, tutorials, the shop, bonus and final waves, death, pause, the ending. The grid is
	// emptied by hand, and wave_num set to jump ahead.
	public class WaveTests
	{
		// A new profile through the menus into wave 1 (chapter 1, normal); shots don't hurt the ship.
		static CrossfireGame StartWave1(bool tutorials)
		{
			CrossfireGame game = GameHost.NewPlayer();
			Keys(KeyCode.Return, KeyCode.Return, KeyCode.Return, KeyCode.Return);
			game.cheat_inv = true;
			// With tutorials false, used_warp and a used_warp2 of 3 keep the dash tutorial from
			// pausing wave 2, while the upgrade tutorial at wave 6 still shows, as OpenShopAtWave6
			// expects.
			game.used_warp = !tutorials;
			game.used_warp2 = tutorials ? 0 : 3;
			return game;
		}

		static void Keys(params KeyCode[] keys)
		{
			foreach (KeyCode k in keys)
			{
				GameHost.Press(k);
			}
		}

		static void Spawned(CrossfireGame game)
		{
			// Steps one frame at a time until done_spawning is set, and fails if 600 frames are
			// not enough.
			for (int i = 0; i < 600 && !game.done_spawning; i++)
			{
				GameHost.Frames(1);
			}
			Assert.True(game.done_spawning);
		}

		static void Empty(CrossfireGame game, int wave)
		{
			Spawned(game);
			// wave_num is set before the enemies go, so the game treats the clear as that wave's,
			// and two frames let it see the empty grid.
			game.wave_num = wave;
			game.enemy_manager.DestroyAll();
			GameHost.Frames(2);
		}

		// Clears the grid as the wave before `next` and waits until `next` starts.
		static void Clear(CrossfireGame game, int next)
		{
			Empty(game, next - 1);
			// 123 frames span the gap from a clear to the next wave's start, as the first test
			// shows with wave 2.
			GameHost.Frames(123);
		}

		static void Die(CrossfireGame game)
		{
			Player ship = game.player_manager.player[0];
			// cheat_inv is off only around the one ApplyDamage call, made with one health and both
			// timers at zero, so the hit ends the ship while later frames stay immune. The 200
			// frames bring up the GAME OVER prompt.
			game.cheat_inv = false;
			ship.health = 1;
			ship.damage_flash = 0;
			ship.shield_timer = 0;
			ship.ApplyDamage();
			game.cheat_inv = true;
			GameHost.Frames(200);
		}

		static bool Shows(CrossfireGame game, int layer, string text, string text2)
		{
			foreach (UIElement e in game.ui_manager[layer].ui_element)
			{
				// A null text2 accepts any display_string2.
				if (e.active && e.display_string == text && (text2 == null || e.display_string2 == text2)) return true;
			}
			return false;
		}

		static int Total(Player ship)
		{
			// Spent plus unspent points: buying, removing or autofilling leaves it unchanged, so
			// the +3 checks see only newly granted points.
			return ship.UpgradeSpent() + ship.upgrade_points;
		}

		[Fact]
		public void AClearedWaveBanksItsSpeedAndPerfectBonusesButAHitLosesThePerfectOne()
		{
			CrossfireGame game = StartWave1(false);
			Empty(game, game.wave_num);
			// The speed bonus and the 5,000 perfect bonus show at the clear but reach score_total
			// only once wave 2 begins.
			long speed = game.time_bonus;
			Assert.True(speed > 0);
			Assert.True(Shows(game, 1, "SPEED BONUS", game.ConvertToScore(speed)));
			Assert.True(Shows(game, 1, "PERFECT BONUS", "5,000"));
			long score = game.score_total;
			GameHost.Frames(123);
			Assert.Equal(2, game.wave_num);
			Assert.Equal(score + speed + 5000, game.score_total);

			game.cheat_inv = false;
			// One hit during wave 2 drops that wave's perfect bonus to 0, and two clears leave 20
			// VP.
			game.player_manager.player[0].ApplyDamage();
			game.cheat_inv = true;
			Empty(game, game.wave_num);
			Assert.True(Shows(game, 1, "PERFECT BONUS", "0"));
			Assert.Equal(20, game.victory_points);
		}

		[Fact]
		public void ATutorialPausesTheWaveUntilAKeyHalfASecondLater()
		{
			CrossfireGame game = StartWave1(true);
			Clear(game, 2);
			Assert.True(game.paused);
			Assert.Equal((int)TutorialScreens.TD_DASH, game.tutorial_screen_type);
			// A press right away does not close the tutorial, which is still up 30 frames later;
			// only the next press removes it and unpauses.
			Input.HostPress(KeyCode.Return);
			GameHost.Frames(30);
			Assert.True(game.ui_manager[2].TypeExists(UIElementType.TUTORIAL));
			GameHost.Press(KeyCode.Return);
			Assert.False(game.paused);
			Assert.False(game.ui_manager[2].TypeExists(UIElementType.TUTORIAL));
		}

		// Wave 6: the upgrade tutorial, then the shop with 3 new points.
		static CrossfireGame OpenShopAtWave6()
		{
			CrossfireGame game = StartWave1(false);
			int total = Total(game.player_manager.player[0]);
			Clear(game, 6);
			Assert.Equal((int)TutorialScreens.TD_UPGRADE, game.tutorial_screen_type);
			GameHost.Frames(30);
			GameHost.Press(KeyCode.Return);
			GameHost.Frames(30);
			Assert.True(game.pause_shop);
			Assert.Equal(total + 3, Total(game.player_manager.player[0]));
			return game;
		}

		[Fact]
		public void TheShopRemovesAndBuysLevelsAutofillsAndDoneRepairsTheShip()
		{
			CrossfireGame game = OpenShopAtWave6();
			Player ship = game.player_manager.player[0];
			// Return on the second row takes its level off and returns 2 points (3 to 5); the next
			// Return buys it back for the same 2.
			Keys(KeyCode.DownArrow, KeyCode.Return);
			Assert.Equal(0, ship.upgrade[1]);
			Assert.Equal(5, ship.upgrade_points);
			Keys(KeyCode.Return);
			Assert.Equal(1, ship.upgrade[1]);
			Assert.Equal(3, ship.upgrade_points);

			// more than 5 points left: DONE asks; BACK returns to the shop, whose AUTOFILL spends them
			ship.upgrade_points += 10;
			Keys(KeyCode.Escape);
			Assert.True(Shows(game, 2, "MORE THAN 5 UPGRADE POINTS REMAINING", null));
			Keys(KeyCode.Escape);
			GameHost.Frames(30);
			// After the 30 frames, five Downs reach AUTOFILL. It leaves at most 5 points and the
			// total stays 16, the 6 held before plus the 10 added.
			Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			Assert.True(ship.upgrade_points <= 5);
			Assert.Equal(16, Total(ship));

			// With 5 or fewer points DONE closes at once, unpauses, refills health to GetHealthMax
			// and puts sub_state back to 3.
			ship.health = 1;
			Keys(KeyCode.Escape);
			Assert.False(game.paused);
			Assert.Equal(ship.GetHealthMax(), ship.health);
			Assert.Equal(3, game.sub_state);
		}

		[Fact]
		public void GetMoreSellsTemporaryPointsAndThePermanentUnlockForVictoryPoints()
		{
			CrossfireGame game = OpenShopAtWave6();
			Player ship = game.player_manager.player[0];
			game.victory_points = 150;
			// Up and three Returns buy temporary points: 100 VP go (150 to 50), temp_upgrade_value
			// becomes 1, and points rise from 3 to 8.
			Keys(KeyCode.UpArrow, KeyCode.Return, KeyCode.Return, KeyCode.Return);
			Assert.Equal(50, game.victory_points);
			Assert.Equal(1, game.temp_upgrade_value);
			Assert.Equal(8, ship.upgrade_points);

			// +10 now costs 200 more
			Keys(KeyCode.Return);
			Assert.True(Shows(game, 2, "NOT ENOUGH VICTORY POINTS TO UNLOCK", null));
			// This Return dismisses the refusal.
			Keys(KeyCode.Return);

			game.victory_points = 1000;
			// Unlock 7 is charged at its unlock_vp price and adds 5 more points at once, 8 to 13.
			Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.Return);
			Assert.True(game.unlocks.unlock_complete[7]);
			Assert.Equal(1000 - game.unlocks.unlock_vp[7], game.victory_points);
			Assert.Equal(13, ship.upgrade_points);

			// back in the shop DONE asks, and its AUTOFILL spends the points and closes the shop
			Keys(KeyCode.Escape);
			GameHost.Frames(30);
			// With 13 points DONE warns, and Return on the warning autofills and closes the shop.
			Keys(KeyCode.Escape, KeyCode.Return);
			Assert.False(game.pause_shop);
			Assert.True(ship.upgrade_points <= 5);
		}

		[Fact]
		public void ABonusWaveIsAnnouncedAndDropsTwentyOrbsWhenCleared()
		{
			CrossfireGame game = StartWave1(false);
			// Wave 10 is a bonus wave. Its clear pays 20 VP, and 20 frames later orb_drop_count is
			// 0 with at least 20 ORB items alive.
			Clear(game, 10);
			Assert.True(Shows(game, 1, "BONUS WAVE!", null));
			Empty(game, game.wave_num);
			Assert.True(Shows(game, 1, "+20 VP - BONUS WAVE COMPLETE", null));
			GameHost.Frames(20);
			int orbs = 0;
			foreach (Item it in game.item_manager.item)
			{
				if (it.alive && it.type == ItemType.ORB) orbs++;
			}
			Assert.Equal(0, game.orb_drop_count);
			Assert.True(orbs >= 20);
		}

		[Fact]
		public void TheFinalWaveEndsTheChapterWithCongratsThenTheNextStoryAndWave31KeepingTheShip()
		{
			CrossfireGame game = StartWave1(false);
			Player ship = game.player_manager.player[0];
			Clear(game, 30);
			Assert.True(Shows(game, 1, "FINAL WAVE!", "FIRST CONTACT"));
			int total = Total(ship);
			// Clearing wave 30 ends the chapter in sub_state 9 with a CONGRATS element and a
			// 100,000 completion bonus, which score_total still holds at wave 31.
			Clear(game, 31);
			Assert.Equal(9, game.sub_state);
			Assert.True(game.ui_manager[1].TypeExists(UIElementType.CONGRATS));
			Assert.True(Shows(game, 1, "100,000", "COMPLETION BONUS"));

			GameHost.Frames(60);
			Keys(KeyCode.Return);
			Assert.Equal(GameState.GS_STORY, game.game_state);
			// The story shown is GetStory1(1); the 60 and 120 frame waits come before each Return.
			Assert.True(Shows(game, 1, game.GetStory1(1), null));
			GameHost.Frames(120);
			Keys(KeyCode.Return);
			Assert.Equal(31, game.wave_num);
			Assert.True(game.score_total >= 100000);
			// the chapter's first wave is an upgrade wave: 3 more points on the ship it had
			Assert.Equal(total + 3, Total(ship));
		}

		[Fact]
		public void DeathOffersContinueReconfigureAndQuit()
		{
			CrossfireGame game = StartWave1(false);
			game.upgrade_screen_unlocked = true;	// as after wave 6
			Player ship = game.player_manager.player[0];
			Clear(game, 12);
			Die(game);
			Assert.True(Shows(game, 2, "GAME OVER", null));
			// The levels are copied so they can be compared after CONTINUE.
			int[] upgrades = (int[])ship.upgrade.Clone();

			// CONTINUE: back to wave 11, score reset, the ship's upgrades and points kept, no shop
			Keys(KeyCode.Return);
			Assert.Equal(11, game.wave_num);
			Assert.Equal(3, game.sub_state);
			Assert.Equal(0, game.score_total);
			Assert.Equal(upgrades, ship.upgrade);
			Assert.Equal(9, Total(ship));

			Die(game);
			// RECONFIGURE also restarts at wave 11, but with the shop open; after 30 frames,
			// Escape and Return leave it and unpause.
			Keys(KeyCode.DownArrow, KeyCode.Return);
			Assert.Equal(11, game.wave_num);
			Assert.True(game.pause_shop);
			GameHost.Frames(30);
			Keys(KeyCode.Escape, KeyCode.Return);
			Assert.False(game.paused);

			Die(game);
			// The third option, QUIT, ends the run on the main menu.
			Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			Assert.Equal(GameState.GS_MAIN_MENU, game.game_state);
		}

		[Fact]
		public void ThePauseMenuResumesAndComesBackFromOptionsAndUnlocks()
		{
			CrossfireGame game = StartWave1(false);
			Keys(KeyCode.P);
			Assert.True(Shows(game, 2, "PAUSED", "FIRST CONTACT - WAVE 1"));
			// Return resumes play from the pause menu, and options or unlocks opened from it go
			// back with Escape to paused gameplay in sub_state 3.
			Keys(KeyCode.Return);
			Assert.False(game.paused);

			Keys(KeyCode.P, KeyCode.DownArrow, KeyCode.Return);
			Assert.Equal(GameState.GS_OPTIONS, game.game_state);
			Keys(KeyCode.Escape);
			Assert.Equal(3, game.sub_state);
			Assert.True(Shows(game, 2, "PAUSED", null));

			Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			Assert.Equal(GameState.GS_UNLOCKS, game.game_state);
			Keys(KeyCode.Escape);
			Assert.Equal(GameState.GS_GAMEPLAY, game.game_state);
			Assert.True(Shows(game, 2, "PAUSED", null));
		}

		[Fact]
		public void AfterWave130TheEndingPlaysAndLeadsIntoTheEpilogue()
		{
			CrossfireGame game = StartWave1(false);
			Clear(game, 130);
			// Clearing wave 130 sets sub_state 6, the ending.
			Clear(game, 131);
			Assert.Equal(6, game.sub_state);
			GameHost.Frames(120);
			Keys(KeyCode.Return);
			Assert.Equal(GameState.GS_ENDING, game.game_state);
			// Return is held through 1,100 frames of the ending, after which the game is in
			// GS_STORY at wave 131 showing GetStory1(5).
			Input.HostHold(KeyCode.Return, 1100);
			GameHost.Frames(1100);
			Assert.Equal(GameState.GS_STORY, game.game_state);
			Assert.Equal(131, game.wave_num);
			Assert.True(Shows(game, 1, game.GetStory1(5), null));
		}

		[Fact]
		public void AutoUpgradeSpendsTheUpgradeWavesNewPoints()
		{
			CrossfireGame game = StartWave1(false);
			// With auto_upgrade the wave-6 points are spent without pausing: the total rises by 3
			// and the spent part rises too.
			game.auto_upgrade = true;
			Player ship = game.player_manager.player[0];
			int spent = ship.UpgradeSpent();
			Clear(game, 6);
			Assert.True(Shows(game, 1, "AUTO-UPGRADED!", null));
			Assert.False(game.paused);
			Assert.Equal(spent + 3, Total(ship));
			Assert.True(ship.UpgradeSpent() > spent);
		}

		[Fact]
		public void WavesFillTheGridWithoutOverlapDronesFirstAGeneratorByWave7AndMegasOnFinalWaves()
		{
			CrossfireGame game = StartWave1(false);
			int[] waves = { 1, 7, 30, 130 };
			for (int w = 0; w < waves.Length; w++)
			{
				// Later waves are reached with Clear, and Spawned waits for the wave's grid to be
				// complete before it is read.
				if (w > 0) Clear(game, waves[w]);
				Spawned(game);
				bool[,] cell = new bool[RowManager.ROWS, RowManager.COLUMNS];
				int generators = 0, megas = 0, drones = 0;
				foreach (Enemy e in game.enemy_manager.enemy)
				{
					if (!e.alive || e.row < 0) continue;
					// Enemies with a negative row are outside the grid and skipped. A mega fills
					// 2x2 cells from its row and column, and a cell taken twice fails the test.
					int size = e.mega ? 2 : 1;
					for (int r = e.row; r < e.row + size; r++)
					{
						for (int c = e.column; c < e.column + size; c++)
						{
							Assert.False(cell[r, c]);
							cell[r, c] = true;
						}
					}
					if (e.type == EnemyType.SUPERVISOR) generators++;
					if (e.mega) megas++;
					if (e.type == EnemyType.DRONE) drones++;
				}
				Assert.True(game.enemy_manager.num_enemies > 0);
				// Wave 1 is all DRONE, wave 7 has exactly one SUPERVISOR, and waves 30 and 130
				// have at least two megas.
				if (w == 0) Assert.Equal(game.enemy_manager.num_enemies, drones);
				if (w == 1) Assert.Equal(1, generators);
				if (w > 1) Assert.True(megas >= 2);
			}
		}
	}
}
