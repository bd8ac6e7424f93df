/*
 * Keeps scores, bests and victory points. AddScore scales points by ScoreMultiplier before adding
 * them to the run and chapter totals. ChapterScoreUpdate records the per-chapter and whole-run
 * bests separately for normal and dark play, then recomputes the composite sums that
 * UpdateAllLeaderboards reports. NewVP and AddToLifetimeScore feed achievement progress through
 * AchieveMax, passing the current value plus the new amount.
 */
using UnityEngine;

namespace Crossfire
{
	// Scores, bests, victory points and the leaderboards' local side.
	public partial class CrossfireGame
	{
		public const int LEADERBOARD_PAGE_SIZE = 10;

		public Stats[] stats;
		public long victory_points;
		public long high_score_normal;
		public long high_score_dark;
		public long score_comp_normal;
		public long score_comp_dark;
		public long remaining_vp_unlocks;
		public long difference_unlocks_vp;
		public int ui_vp;
		public int ach_consecutive_waves;
		public float overlay_victory_pulse;

		public int leaderboard_id;
		public int leaderboard_filter;
		public int leaderboard_page;
		public int leaderboard_last_page;
		public string[] leaderboard_rows = new string[0];

		public void AddScore(long points)
		{
			AddScoreNoBonus(points * ScoreMultiplier());
		}

		public void AddScoreNoBonus(long points)
		{
			score_total += points;
			score_chapter += points;
		}

		// 1X / 2X / 3X by difficulty; dark plays for 3X / 5X
		public int ScoreMultiplier()
		{
			int m = d_score_multiplier[difficulty];
			// Dark play maps m to m × 2 - 1: 2 becomes 3, 3 becomes 5, and 1 stays 1.
			return hyper_mode ? m * 2 - 1 : m;
		}

		public string ConvertToScore(long value)
		{
			// The invariant culture always groups with commas: 1234567 becomes "1,234,567" and 0
			// becomes "0".
			return value.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
		}

		public void NewVP(string label, long amount)
		{
			victory_points += amount;
			overlay_victory_pulse = 1.5f;

			int e = ui_manager[1].CreateUIElement(SCREEN_CENTER - Vector2.up * 90f, 7500, UIElementType.SMALL_POPUP, "+" + ConvertToScore(amount) + " VP - " + label);
			if (e > -1)
			{
				ui_manager[1].ui_element[e].death_timer = 2f;
			}
			// Passing the current value plus the amount makes AchieveMax act as an addition; the
			// achievement's value is tracked apart from victory_points.
			achievements.AchieveMax(CrossfireAchievements.ACH_VICTORY_POINTS, achievements.achieve_value[CrossfireAchievements.ACH_VICTORY_POINTS] + amount);
		}

		// Run end or chapter clear: keep the chapter's best and the best run total
		public void ChapterScoreUpdate(int mode, long chapter_score, bool completed)
		{
			if (hyper_mode)
			{
				// The chapter's best (stats[mode]) and the best run total are tracked separately,
				// once for dark play and once for normal play.
				if (chapter_score > stats[mode].high_score_hyper) stats[mode].high_score_hyper = chapter_score;
				if (score_total > high_score_dark) high_score_dark = score_total;
			}
			else
			{
				if (chapter_score > stats[mode].high_score) stats[mode].high_score = chapter_score;
				if (score_total > high_score_normal) high_score_normal = score_total;
			}
			CompositeScoresUpdate();
		}

		public void CompositeScoresUpdate()
		{
			score_comp_normal = 0;
			score_comp_dark = 0;
			// The composite is the sum of the first six chapters' bests, for example chapter bests
			// of 100 each give 600.
			for (int i = 0; i < 6; i++)
			{
				score_comp_normal += stats[i].high_score;
				score_comp_dark += stats[i].high_score_hyper;
			}
		}

		public void AddToLifetimeScore()
		{
			achievements.AchieveMax(CrossfireAchievements.ACH_LIFETIME_SCORE, achievements.achieve_value[CrossfireAchievements.ACH_LIFETIME_SCORE] + score_total);
		}

		// The boards the leaderboard screen shows: 0 and 1 normal, 8 and 9 dark; the best run, then all chapters combined
		public string LeaderboardName(int id)
		{
			// Id 0 gives "TOTAL SCORE", 1 gives "ALL CHAPTERS", 8 gives "DARK TOTAL SCORE" and 9
			// gives "DARK ALL CHAPTERS". The name also serves as the board id passed to
			// ReportScore.
			string name = (id % 8 == 0) ? "TOTAL SCORE" : "ALL CHAPTERS";
			return (id < 8) ? name : "DARK " + name;
		}

		private long LeaderboardBest(int id)
		{
			bool dark = id >= 8;
			if (id % 8 == 0) return dark ? high_score_dark : high_score_normal;
			return dark ? score_comp_dark : score_comp_normal;
		}

		// Report this profile's bests to the score service
		public void UpdateAllLeaderboards()
		{
			Social.localUser.SetUserName(profile_name);
			int[] boards = { 0, 1, 8, 9 };
			for (int i = 0; i < boards.Length; i++)
			{
				long best = LeaderboardBest(boards[i]);
				// A best of zero is not reported.
				if (best > 0)
				{
					Social.ReportScore(best, LeaderboardName(boards[i]), null);
				}
			}
		}
	}
}
