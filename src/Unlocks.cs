/*
 * Keeps ten unlocks as parallel arrays sharing one index: name, description, VP cost, bought flag
 * and coming-soon flag. NewUnlock runs after a purchase. It shows a popup, applies the effects
 * that act at once (indices 0 and 7), reports the bought count to achievements and saves stats.
 */
using UnityEngine;

namespace Crossfire
{
	// The 10 permanent unlocks bought with victory points.
	public class Unlocks
	{
		private CrossfireGame game;

		public string[] unlock_name = {
			"DARK CHAPTERS", "HARDEST DIFFICULTY", "MUSIC PLAYER", "PERFECT VP", "DOUBLE SCORE",
			"ORB SHOWER", "WARP WIPE", "UPGRADE POINTS", "TRIPLE SHOT", "MISSILE FAN" };
		public string[] unlock_desc = {
			"PLAY THE DARK CHAPTERS, STARTING WITH CHAPTER 1",
			"PLAY ON THE HARDEST DIFFICULTY",
			"LISTEN TO THE SOUNDTRACK FROM THE MAIN MENU",
			"+5 VICTORY POINTS FOR EACH PERFECT WAVE",
			"DOUBLE POINTS FOR ENEMIES AND ORBS",
			"10 ORBS DROP AFTER EVERY WAVE",
			"WARPING WIPES OUT ENEMIES AND SHOTS IN ITS PATH",
			"+5 PERMANENT UPGRADE POINTS",
			"FIRE AN EXTRA SHOT",
			"SUPERFIRE LAUNCHES A FAN OF 21 MISSILES" };
		/// <summary>
		/// The cost for the same index, e.g. index 1 costs 300.
		/// </summary>
		public long[] unlock_vp = { 1500, 300, 50, 150, 1000, 200, 500, 750, 1200, 2000 };
		public bool[] unlock_complete = new bool[10];
		/// <summary>
		/// Only index 0 is flagged.
		/// </summary>
		public bool[] unlock_coming_soon = { true, false, false, false, false, false, false, false, false, false };

		public Unlocks(CrossfireGame g)
		{
			game = g;
		}

		// Called once unlock i is bought (VP already taken, unlock_complete set): announce, apply, save.
		public void NewUnlock(int i)
		{
			// Shown on UI layer 1 at depth 9000, 230 units above the screen centre. If that pool
			// is full, e is -1 and only the popup is skipped.
			int e = game.ui_manager[1].CreateUIElement(CrossfireGame.SCREEN_CENTER + Vector2.up * 230f, 9000, UIElementType.SMALL_POPUP, "UNLOCKED - " + unlock_name[i]);
			if (e > -1)
			{
				// UIManager removes it after 2.5 s. Its alpha is capped at death_timer × 4, so it
				// fades over the last 0.25 s.
				game.ui_manager[1].ui_element[e].death_timer = 2.5f;
			}

			switch (i)
			{
				case 0:
					// Dark chapter 1
					if (game.stats[0].high_wave_hyper < game.start_waves[0])
					{
						game.stats[0].high_wave_hyper = game.start_waves[0];
					}
					break;
				case 7:
					// Only player 0 gets the points, and only while alive; otherwise this call
					// grants nothing.
					if (game.player_manager.player[0].alive)
					{
						game.player_manager.player[0].upgrade_points += 5;
					}
					break;
			}

			// Counts every completed flag; with 3 bought, AchieveMax is given 3.
			int bought = 0;
			for (int j = 0; j < unlock_complete.Length; j++)
			{
				if (unlock_complete[j]) bought++;
			}
			game.achievements.AchieveMax(CrossfireAchievements.ACH_UNLOCKS, bought);

			// Saved last, after the stats and player changes above.
			game.SaveStats();
		}
	}
}
