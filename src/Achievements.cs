using UnityEngine;

namespace Crossfire
{
	// The 19 achievements: progress values, completion flags and the variety sets, saved by SaveStats.
	public class Achievements
	{
		private CrossfireGame game;

		public string[] achieve_name = {
			"WARP DRIVE", "ORB COLLECTOR", "POWER SAMPLER", "DESTROYER", "KNOW YOUR ENEMY",
			"TIME BANDIT", "SHIELD BREAKER", "CLEAN HANDS", "UNTOUCHABLE", "MARATHON",
			"VETERAN", "CROSSFIRE HERO", "INTO THE DARK", "ACE", "PERSISTENCE",
			"HIGH SCORER", "LIFER", "VICTORIOUS", "COLLECTOR" };
		public string[] achieve_desc = {
			"WARP 500 TIMES", "COLLECT 2,500 ORBS", "COLLECT EVERY KIND OF POWERUP",
			"DESTROY 10,000 ENEMIES", "DESTROY EVERY TYPE OF ENEMY", "DESTROY 30 ENEMIES IN ONE SLOWDOWN",
			"DESTROY 250 ENEMIES WITH ANTISHIELD SHOTS", "CLEAR 10 WAVES IN A ROW WITHOUT ANTISHIELD SHOTS",
			"CLEAR 10 WAVES IN A ROW WITHOUT A HIT", "CLEAR 30 WAVES WITHOUT DYING", "CLEAR 500 WAVES",
			"BEAT EVERY CHAPTER", "BEAT EVERY DARK CHAPTER", "BEAT ALL 12 CHAPTERS ON THE HARDEST DIFFICULTY",
			"FINISH 25 GAMES", "SCORE 1,000,000 IN ONE GAME", "SCORE 10,000,000 IN TOTAL",
			"EARN 1,000 VICTORY POINTS", "BUY EVERY UNLOCK" };
		public long[] achieve_target = {
			500, 2500, 3, 10000, 19,
			30, 250, 10, 10, 30,
			500, 6, 6, 12, 25,
			1000000, 10000000, 1000, 10 };

		public long[] achieve_value = new long[CrossfireAchievements.NUM_ACHIEVEMENTS];
		public bool[] achieve_complete = new bool[CrossfireAchievements.NUM_ACHIEVEMENTS];
		public int achievement_count;
		public bool[] achieve_popup = new bool[CrossfireAchievements.NUM_ACHIEVEMENTS];

		// Variety sets: powerup kinds, enemy types, chapters beaten normal / dark, chapters beaten on the hardest (i + 6 dark)
		public bool[] items_collected = new bool[3];
		public bool[] enemy_type_killed = new bool[19];
		public bool[] normal_defeated = new bool[6];
		public bool[] dark_defeated = new bool[6];
		public bool[] ace_defeated = new bool[12];

		public Achievements(CrossfireGame g)
		{
			game = g;
		}

		public void AchieveAdd(int id)
		{
			achieve_value[id]++;
			CheckComplete(id);
		}

		public void AchieveMax(int id, long value)
		{
			if (value > achieve_value[id])
			{
				achieve_value[id] = value;
			}
			CheckComplete(id);
		}

		// Marks one member of the id's set and keeps the count of those found; an id without a set counts each call.
		public void AchieveVariety(int id, int index = 0)
		{
			bool[] set;
			switch (id)
			{
				case CrossfireAchievements.ACH_VARIETY_POWERUP: set = items_collected; break;
				case CrossfireAchievements.ACH_VARIETY_TYPE: set = enemy_type_killed; break;
				case CrossfireAchievements.ACH_VARIETY_NORMAL: set = normal_defeated; break;
				case CrossfireAchievements.ACH_VARIETY_DARK: set = dark_defeated; break;
				case CrossfireAchievements.ACH_VARIETY_ACE: set = ace_defeated; break;
				default:
					AchieveAdd(id);
					return;
			}

			set[index] = true;
			int found = 0;
			for (int i = 0; i < set.Length; i++)
			{
				if (set[i]) found++;
			}
			AchieveMax(id, found);
		}

		public int GetAchievementCount()
		{
			int count = 0;
			for (int i = 0; i < CrossfireAchievements.NUM_ACHIEVEMENTS; i++)
			{
				if (achieve_complete[i]) count++;
			}
			return count;
		}

		private void CheckComplete(int id)
		{
			if (achieve_complete[id] || achieve_value[id] < achieve_target[id])
			{
				return;
			}

			achieve_complete[id] = true;
			achieve_popup[id] = true;
		}

		// After the frame's update (GameManager.Update), so a popup outlives a run end that clears the screens.
		// Popups that arrive while another is showing sit above it.
		public void ShowPopups()
		{
			float y = game.achieve_timer > 0 ? 255f : 300f;
			for (int id = 0; id < CrossfireAchievements.NUM_ACHIEVEMENTS; id++)
			{
				if (!achieve_popup[id]) continue;
				achieve_popup[id] = false;
				int e = game.ui_manager[2].CreateUIElement(CrossfireGame.SCREEN_CENTER + Vector2.up * y, 9000, UIElementType.SMALL_POPUP, "ACHIEVEMENT - " + achieve_name[id]);
				if (e > -1)
				{
					game.ui_manager[2].ui_element[e].death_timer = 3f;
				}
				game.achieve_timer = 3f;
				y -= 45f;
			}
		}
	}
}
