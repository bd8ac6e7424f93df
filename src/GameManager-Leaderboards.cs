/*
 * Fetches one page of a leaderboard through Unity's Social API and turns it into text rows on the
 * game. LeaderboardRetrive builds the request, and LeaderboardLoaded is its callback. In "around
 * you" mode the first reply is used only to learn the player's rank, and a second, re-centred
 * request is sent. The fields keep the mode, page and first rank between the call and the reply.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Crossfire
{
	public partial class GameManager
	{
		private Leaderboard leaderboard;
		/// <summary>
		/// Cleared on the first callback that knows the local rank, so the re-sent request formats
		/// rows instead of looping.
		/// </summary>
		private bool leaderboard_around;
		private int leaderboard_page;
		private int leaderboard_first;

		// Loads one page of board id; filter 0 global, 1 around you, 2 friends. Rows and last page are set when the
		// scores arrive.
		public void LeaderboardRetrive(int id, int filter, int page)
		{
			leaderboard = Social.CreateLeaderboard();
			leaderboard.id = game.LeaderboardName(id);
			leaderboard.userScope = (filter == 2) ? UserScope.FriendsOnly : UserScope.Global;
			// Range starts at rank page × size + 1. With a page size of 10, page 0 starts at rank
			// 1 and page 2 at rank 21.
			leaderboard.range = new Range(page * CrossfireGame.LEADERBOARD_PAGE_SIZE + 1, CrossfireGame.LEADERBOARD_PAGE_SIZE);
			leaderboard_around = (filter == 1);
			leaderboard_page = page;
			leaderboard_first = 1;
			leaderboard.LoadScores(LeaderboardLoaded);
		}

		private void LeaderboardLoaded(bool success)
		{
			// Around you: once the player's rank is known, page from just above it
			if (success && leaderboard_around && leaderboard.localUserScore != null)
			{
				leaderboard_around = false;
				// With a page size of 10 and the player at rank 57, first is 52, so page 1
				// requests ranks 62 onward. Near the top the Max keeps first at 1 or more.
				leaderboard_first = Mathf.Max(1, leaderboard.localUserScore.rank - CrossfireGame.LEADERBOARD_PAGE_SIZE / 2);
				leaderboard.range = new Range(leaderboard_first + leaderboard_page * CrossfireGame.LEADERBOARD_PAGE_SIZE, CrossfireGame.LEADERBOARD_PAGE_SIZE);
				leaderboard.LoadScores(LeaderboardLoaded);
				return;
			}

			// A failed load gives zero rows rather than a null array.
			Score[] scores = success ? leaderboard.scores : new Score[0];
			string[] rows = new string[scores.Length];
			for (int i = 0; i < scores.Length; i++)
			{
				rows[i] = scores[i].rank + ". " + scores[i].userID + " - " + game.ConvertToScore(scores[i].value);
			}
			game.leaderboard_rows = rows;
			// With maxRange 95, first 1 and a page size of 10, (95 − 1) / 10 gives 9 as the last
			// page. Max stops the result going below 0.
			game.leaderboard_last_page = Mathf.Max(0, ((int)leaderboard.maxRange - leaderboard_first) / CrossfireGame.LEADERBOARD_PAGE_SIZE);
		}
	}
}
