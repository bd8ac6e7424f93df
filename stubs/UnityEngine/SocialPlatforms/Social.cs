// Stand-in for Unity 4's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms) in front of the game's online
// leaderboard server, which does not exist here: a local score service. Scores reported on this machine are kept in
// leaderboards.txt in Application.persistentDataPath (one line per new score: board, user, value, date) and returned
// ranked, best per user, and paged by range (from is 1-based, as in Unity). Everyone who reported on this machine
// counts as a friend of the local user, so FriendsOnly returns the same scores as Global.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static LocalUser localUser = new LocalUser();

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "leaderboards.txt"); }
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool known = false;
			foreach (Score s in ReadScores())
			{
				if (s.leaderboardID == board && s.userID == localUser.userName && s.value == score) known = true;
			}
			if (!known)
			{
				File.AppendAllText(FilePath, board + "\t" + localUser.userName + "\t" + score + "\t"
					+ DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture) + "\n");
			}
			if (callback != null) callback(true);
		}

		public static Leaderboard CreateLeaderboard()
		{
			return new Leaderboard();
		}

		internal static List<Score> ReadScores()
		{
			List<Score> list = new List<Score>();
			if (!File.Exists(FilePath)) return list;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] f = line.Split('\t');
				long value, ticks;
				if (f.Length < 4 || !long.TryParse(f[2], out value) || !long.TryParse(f[3], out ticks)) continue;
				Score s = new Score();
				s.leaderboardID = f[0];
				s.userID = f[1];
				s.value = value;
				s.date = new DateTime(ticks);
				list.Add(s);
			}
			return list;
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum UserScope { Global, FriendsOnly }

	public struct Range
	{
		public int from;
		public int count;

		public Range(int fromValue, int valueCount)
		{
			from = fromValue;
			count = valueCount;
		}
	}

	public class LocalUser
	{
		public string userName = "PLAYER";

		public void SetUserName(string name)
		{
			userName = name;
		}
	}

	public class Score
	{
		public string leaderboardID;
		public string userID;
		public long value;
		public DateTime date;
		public int rank;
	}

	public class Leaderboard
	{
		public string id = "";
		public UserScope userScope = UserScope.Global;
		public Range range = new Range(1, 10);
		public Score[] scores = new Score[0];
		public Score localUserScore;
		public uint maxRange;

		public void LoadScores(Action<bool> callback)
		{
			// Best score per user on this board, earliest first on a tie
			List<Score> best = new List<Score>();
			foreach (Score s in Social.ReadScores())
			{
				if (s.leaderboardID != id) continue;
				int k = -1;
				for (int i = 0; i < best.Count; i++)
				{
					if (best[i].userID == s.userID) k = i;
				}
				if (k < 0) best.Add(s);
				else if (s.value > best[k].value) best[k] = s;
			}
			best.Sort(CompareRanks);

			localUserScore = null;
			for (int i = 0; i < best.Count; i++)
			{
				best[i].rank = i + 1;
				if (best[i].userID == Social.localUser.userName) localUserScore = best[i];
			}

			List<Score> page = new List<Score>();
			for (int i = Math.Max(range.from, 1) - 1; i < best.Count && page.Count < range.count; i++)
			{
				page.Add(best[i]);
			}
			scores = page.ToArray();
			maxRange = (uint)best.Count;
			if (callback != null) callback(true);
		}

		// Higher scores first; on a tie, the earlier one
		static int CompareRanks(Score a, Score b)
		{
			if (a.value != b.value) return b.value.CompareTo(a.value);
			return a.date.CompareTo(b.date);
		}
	}
}
