/*
 * Holds the game state for wave progress, the bonuses kept between waves, tutorial prompts, and
 * the pause menu with its upgrade shop. These are plain public fields with starting values and no
 * logic, so any code of the game reads and writes them directly.
 */
using UnityEngine;

namespace Crossfire {
	public partial class CrossfireGame {
		public const int MAX_UPGRADES = 10;

		// Wave flow
		public int wave_num = 1;
		public bool done_spawning;
		public float dead_acc = -1f;
		public float wave_timer;
		public int old_sub_state;

		// Wave bonuses, banked between waves
		public long time_bonus;
		public long hit_bonus;
		public long score_bonus;
		public int orb_drop_count;

		// Tutorials
		public bool tutorial_screen;
		public bool tutorial_force;
		public bool tutorial_superfire;
		public int tutorial_screen_type;
		public bool wave7_hint;
		public int double_tap_count;
		public int swipe_count;

		// Pause menu and upgrade shop
		public int pause_state;
		public float pause_timer;
		public bool pause_shop;
		public bool pause_hide;
		public bool re_upgrade = true;
		public int upgrade_select;
		public int upgrade_column;
		/// <summary>
		/// Allocated once with MAX_UPGRADES × 5 = 50 rectangles.
		/// </summary>
		public Rect[] upgrade_rect = new Rect[MAX_UPGRADES * 5];
		public int ui_player_shop;
		public int ui_subheader;
		public int ui_bonus_up1;
		public int ui_bonus_up2;
		public int ui_bonus_up3;
	}
}
