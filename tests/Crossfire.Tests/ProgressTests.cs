/*
 * Drives a fresh profile through the menus and runs with GameHost key presses, then checks the
 * game's progress fields: bests, victory points, unlocks, achievement values and leaderboard rows.
 * Tests that need saved data pass a NewDataFolder path to NewPlayer and later Boot a new game on
 * the same folder, so an assert that passes after the reboot shows the value was written and read
 * back. StartChapter1 and QuitRun replay fixed key sequences, so they assume the main menu and
 * running play as their starting points. Count finds popups by exact text on one UI layer, so a
 * test can demand exactly one.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Crossfire.Tests
{
	// Scores and bests, victory points, unlocks, achievements and the leaderboards, through the menus and a run.
	public class ProgressTests
	{
		// Main menu -> chapter 1, normal difficulty -> story -> play.
		static void StartChapter1()
		{
			GameHost.Press(KeyCode.Return);
			GameHost.Press(KeyCode.Return);
			GameHost.Press(KeyCode.Return);
			GameHost.Press(KeyCode.Return);
		}

		// Pause -> QUIT -> YES: the run ends and the game goes back to the main menu.
		static void QuitRun()
		{
			GameHost.Press(KeyCode.P);
			GameHost.Press(KeyCode.UpArrow);
			GameHost.Press(KeyCode.Return);
			GameHost.Press(KeyCode.UpArrow);
			GameHost.Press(KeyCode.Return);
		}

		/// <summary>
		/// Only active elements count, so a destroyed popup sitting in its pool slot is skipped;
		/// the text must match display_string exactly.
		/// </summary>
		static int Count(CrossfireGame game, int layer, string text)
		{
			int n = 0;
			foreach (UIElement e in game.ui_manager[layer].ui_element)
			{
				if (e.active && e.display_string == text) n++;
			}
			return n;
		}

		[Fact]
		public void ARunsScoreBecomesTheBestOnChapterSelectAndStaysAfterARestart()
		{
			string data = GameHost.NewDataFolder();
			CrossfireGame game = GameHost.NewPlayer(data);
			StartChapter1();
			Assert.Equal(GameState.GS_GAMEPLAY, game.game_state);
			// The bests after the reboot read 2,000 for the 1,000 added here, so the run's score
			// reaches them doubled.
			game.AddScore(1000);
			QuitRun();
			Assert.Equal(GameState.GS_MAIN_MENU, game.game_state);

			// A new game on the same folder; everything read below had to be saved when the run
			// was quit.
			game = GameHost.Boot(data);
			GameHost.Frames(40);
			// After 40 frames, Return on the main menu opens chapter select, GS_MODE_SELECT.
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_MODE_SELECT, game.game_state);
			Assert.Equal(2000, game.high_score_normal);
			Assert.Equal(2000, game.score_comp_normal);
			// The first menu entry's third string shows the normal best with a thousands
			// separator.
			Assert.Equal("2,000", game.ui_manager[1].ui_element[game.menu_ui[0]].display_string3);
			Assert.Equal(2000, game.achievements.achieve_value[CrossfireAchievements.ACH_LIFETIME_SCORE]);
		}

		[Fact]
		public void ClearingAWaveEarnsVictoryPoints()
		{
			CrossfireGame game = GameHost.NewPlayer();
			StartChapter1();
			GameHost.Frames(60);
			// Destroying every enemy after 60 frames lets the game register the cleared wave
			// within two frames, reaching sub_state 4 with one +10 VP popup.
			game.enemy_manager.DestroyAll();
			GameHost.Frames(2);
			Assert.Equal(4, game.sub_state);
			Assert.Equal(10, game.victory_points);
			Assert.Equal(1, Count(game, 1, "+10 VP - WAVE COMPLETE"));
		}

		[Fact]
		public void VictoryPointsBuyAnUnlockThatIsSavedButNotADearOne()
		{
			string data = GameHost.NewDataFolder();
			CrossfireGame game = GameHost.NewPlayer(data);
			// With 60 VP the music player at index 2 is affordable, costing 50 (60 down to 10),
			// while double score at 1,000 is not.
			game.victory_points = 60;
			GameHost.Press(KeyCode.DownArrow);
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_UNLOCKS, game.game_state);
			GameHost.Press(KeyCode.DownArrow);
			GameHost.Press(KeyCode.DownArrow);
			GameHost.Press(KeyCode.Return);
			GameHost.Press(KeyCode.Return);
			Assert.True(game.unlocks.unlock_complete[2]);
			Assert.Equal(10, game.victory_points);
			Assert.Equal(1, Count(game, 1, "UNLOCKED - MUSIC PLAYER"));

			// Up from the first item wraps to BACK, then DOUBLE SCORE (1,000)
			GameHost.Press(KeyCode.UpArrow);
			GameHost.Press(KeyCode.UpArrow);
			GameHost.Press(KeyCode.Return);
			// The refusal appears on layer 2, unlike the layer-1 unlocked popup, and nothing is
			// bought.
			Assert.Equal(1, Count(game, 2, "NOT ENOUGH VICTORY POINTS TO UNLOCK"));
			Assert.False(game.unlocks.unlock_complete[4]);

			// Rebooting on the folder shows that both the unlock and the 10 VP left over were
			// saved.
			game = GameHost.Boot(data);
			Assert.True(game.unlocks.unlock_complete[2]);
			Assert.Equal(10, game.victory_points);
		}

		[Fact]
		public void AnAchievementCompletedAtARunsEndShowsOnceAndIsKept()
		{
			string data = GameHost.NewDataFolder();
			CrossfireGame game = GameHost.NewPlayer(data);
			// With the value set to 24 by hand, the run started and quit here adds one, taking it
			// to 25 and completing achievement 14.
			game.achievements.achieve_value[14] = 24;
			StartChapter1();
			QuitRun();
			Assert.True(game.achievements.achieve_complete[14]);
			Assert.Equal(1, Count(game, 2, "ACHIEVEMENT - PERSISTENCE"));
			// A further AchieveAdd after completion raises no second popup, and after the reboot
			// the value still reads 25 with one achievement complete.
			game.achievements.AchieveAdd(14);
			GameHost.Frames(2);
			Assert.Equal(1, Count(game, 2, "ACHIEVEMENT - PERSISTENCE"));

			game = GameHost.Boot(data);
			Assert.Equal(1, game.achievements.GetAchievementCount());
			Assert.Equal(25, game.achievements.achieve_value[14]);
		}

		[Fact]
		public void TheLeaderboardShowsTheRunsScoreAndItsArrowsChangePageFilterAndBoard()
		{
			string data = GameHost.NewDataFolder();
			// Builds 24 tab-separated TOTAL SCORE rows of board, name, score and i, with scores
			// falling by 4,000 from 100,000 (P10 has 60,000, P19 24,000, P23 8,000), so the run's
			// 2,000 under ACE ranks 25th.
			string others = "";
			for (int i = 0; i < 24; i++)
			{
				others += "TOTAL SCORE\tP" + i.ToString("00") + "\t" + (100000 - i * 4000) + "\t" + i + "\n";
			}
			File.WriteAllText(Path.Combine(data, "leaderboards.txt"), others);
			CrossfireGame game = GameHost.NewPlayer(data);
			StartChapter1();
			game.AddScore(1000);
			QuitRun();
			// From the main menu, Return opens chapter select, then Down and Return pick its
			// leaderboards entry.
			GameHost.Press(KeyCode.Return);
			GameHost.Press(KeyCode.DownArrow);
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_LEADERBOARDS, game.game_state);
			Assert.Equal("1. P00 - 100,000", game.leaderboard_rows[0]);
			// The next page starts at 11th, so a page holds ten rows, and 25 rows fill pages 0 to
			// 2.
			Assert.Equal(CrossfireGame.LEADERBOARD_PAGE_SIZE, game.leaderboard_rows.Length);
			Assert.Equal(2, game.leaderboard_last_page);

			// From BACK: up to DOWN (next page), then the filter arrow, then the board arrow
			GameHost.Press(KeyCode.UpArrow);
			GameHost.Press(KeyCode.UpArrow);
			GameHost.Press(KeyCode.Return);
			Assert.Equal("11. P10 - 60,000", game.leaderboard_rows[0]);

			// BACK to chapter select and in again: the board opens on its first page
			GameHost.Press(KeyCode.DownArrow);
			GameHost.Press(KeyCode.DownArrow);
			GameHost.Press(KeyCode.Return);
			GameHost.Press(KeyCode.DownArrow);
			GameHost.Press(KeyCode.Return);
			Assert.Equal("1. P00 - 100,000", game.leaderboard_rows[0]);
			GameHost.Press(KeyCode.UpArrow);
			GameHost.Press(KeyCode.UpArrow);
			GameHost.Press(KeyCode.UpArrow);
			GameHost.Press(KeyCode.Return);
			// Filter 1 starts the page at 20th, five places above the player's 25th, which puts
			// the player at row 5.
			Assert.Equal(1, game.leaderboard_filter);
			Assert.Equal("20. P19 - 24,000", game.leaderboard_rows[0]);
			Assert.Equal("25. ACE - 2,000", game.leaderboard_rows[5]);
			GameHost.Press(KeyCode.UpArrow);
			GameHost.Press(KeyCode.Return);
			// Board 1 holds only the run's own score; the next press lands on board 8, which has
			// no rows.
			Assert.Equal(1, game.leaderboard_id);
			Assert.Equal(new string[] { "1. ACE - 2,000" }, game.leaderboard_rows);
			GameHost.Press(KeyCode.Return);
			Assert.Equal(8, game.leaderboard_id);
			Assert.Empty(game.leaderboard_rows);
		}

		[Fact]
		public void ScoresCountTheDifficultyAndTheDarkChapters()
		{
			CrossfireGame game = GameHost.Boot();
			// Multipliers by difficulty index 0 to 2 are 1, 2, 3 normally and 1, 3, 5 in
			// hyper_mode, so the lowest difficulty gains nothing from the dark chapters.
			int[] normal = { 1, 2, 3 };
			int[] dark = { 1, 3, 5 };
			for (int d = 0; d < 3; d++)
			{
				game.difficulty = d;
				game.hyper_mode = false;
				Assert.Equal(normal[d], game.ScoreMultiplier());
				game.hyper_mode = true;
				Assert.Equal(dark[d], game.ScoreMultiplier());
			}
		}

		[Fact]
		public void BestsOnlyRiseAndDarkRunsKeepTheirOwnAndBuyingTheDarkChaptersOpensDarkChapter1()
		{
			CrossfireGame game = GameHost.Boot();
			game.hyper_mode = false;
			game.score_total = 900;
			// Chapter bests only rise, so chapter 1 keeps 800 over 400. high_score_normal takes
			// score_total and stays 900 after 500, and score_comp_normal matches the chapter bests
			// added up, 800 + 300 = 1100.
			game.ChapterScoreUpdate(1, 800, true);
			game.score_total = 500;
			game.ChapterScoreUpdate(1, 400, false);
			game.ChapterScoreUpdate(0, 300, false);
			Assert.Equal(800, game.stats[1].high_score);
			Assert.Equal(900, game.high_score_normal);
			Assert.Equal(1100, game.score_comp_normal);

			game.unlocks.unlock_complete[0] = true;
			// Unlock 0 sets chapter 0's dark best wave to its start wave, which opens dark chapter
			// 1. Chapter 1 stays at 0, and ACH_UNLOCKS counts the unlock once.
			game.unlocks.NewUnlock(0);
			Assert.Equal(game.start_waves[0], game.stats[0].high_wave_hyper);
			Assert.Equal(0, game.stats[1].high_wave_hyper);
			Assert.Equal(1, game.achievements.achieve_value[CrossfireAchievements.ACH_UNLOCKS]);

			game.hyper_mode = true;
			// In hyper_mode only the dark fields move: chapter 2's hyper best becomes 700, the
			// dark best takes 500 from score_total, and the normal chapter best stays 0.
			game.ChapterScoreUpdate(2, 700, false);
			Assert.Equal(700, game.stats[2].high_score_hyper);
			Assert.Equal(500, game.high_score_dark);
			Assert.Equal(0, game.stats[2].high_score);
		}

		[Fact]
		public void AVarietyCountsEachKindOnceAndOtherIdsCountEachCall()
		{
			Achievements a = GameHost.Boot().achievements;
			// Variety ids count distinct kinds: kind 1 given twice counts once, and kinds 0 and 2
			// bring the count to three, which completes it. Id 14 counts every call whatever the
			// kind, and AchieveMax keeps the larger value, 50 over 20.
			a.AchieveVariety(CrossfireAchievements.ACH_VARIETY_POWERUP, 1);
			a.AchieveVariety(CrossfireAchievements.ACH_VARIETY_POWERUP, 1);
			Assert.Equal(1, a.achieve_value[CrossfireAchievements.ACH_VARIETY_POWERUP]);
			a.AchieveVariety(CrossfireAchievements.ACH_VARIETY_POWERUP, 0);
			a.AchieveVariety(CrossfireAchievements.ACH_VARIETY_POWERUP, 2);
			Assert.True(a.achieve_complete[CrossfireAchievements.ACH_VARIETY_POWERUP]);
			a.AchieveVariety(14);
			a.AchieveVariety(14, 0);
			Assert.Equal(2, a.achieve_value[14]);
			a.AchieveMax(CrossfireGame.U_BASE, 50);
			a.AchieveMax(CrossfireGame.U_BASE, 20);
			Assert.Equal(50, a.achieve_value[CrossfireGame.U_BASE]);
		}
	}
}
