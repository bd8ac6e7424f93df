/*
 * Gives names to achievement ids, which index the Achievements arrays; those tables list
 * NUM_ACHIEVEMENTS entries in this id order.
 */
using UnityEngine;

namespace Crossfire
{
	// Achievement ids, as passed to Achievements.AchieveAdd / AchieveMax / AchieveVariety.
	public static class CrossfireAchievements
	{
		public const int ACH_VARIETY_POWERUP = 2;
		public const int ACH_KILL = 3;
		public const int ACH_VARIETY_TYPE = 4;
		public const int ACH_KILLS_SLOWDOWN = 5;
		public const int ACH_ANTISHIELD_KILL = 6;
		/// <summary>
		/// Ids 2, 4, 11, 12 and 13 are the ones AchieveVariety maps to a set of flags.
		/// </summary>
		public const int ACH_VARIETY_NORMAL = 11;
		public const int ACH_VARIETY_DARK = 12;
		public const int ACH_VARIETY_ACE = 13;
		public const int ACH_LIFETIME_SCORE = 16;
		public const int ACH_VICTORY_POINTS = 17;
		public const int ACH_UNLOCKS = 18;
		public const int NUM_ACHIEVEMENTS = 19;
	}
}
