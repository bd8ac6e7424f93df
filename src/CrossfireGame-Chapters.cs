/*
 * Maps wave numbers to chapters and back, and holds the per-difficulty tables, the story text and
 * the layout and timing constants that other parts read. start_waves is the one table the wave
 * helpers share: GetModeNum finds a wave's chapter from it, and GetWaveNumConverted, GetWorldName2
 * and the story getters build on that index. The upgrade point count combines the wave,
 * hyper_mode, the points bought this run and one unlock flag.
 */
using UnityEngine;

namespace Crossfire
{
    // Chapters, waves, difficulty, story text, and the layout and timing constants the menu screens read.
    public partial class CrossfireGame
    {
        // Frame timing: dt is capped at FRAMETIME_MINIMUM; FRAMETIME_RATIO = dt / FRAMETIME_IDEAL.
        public const float FRAMETIME_IDEAL = 1f / 60f;
        public const float FRAMETIME_MINIMUM = 0.025f;
        public const float FRAMETIME_TOO_SLOW = 0.022f;
        /// <summary>
        /// Static, so every game instance shares it; at the cap, 0.025 / (1/60) gives 1.5.
        /// </summary>
        public static float FRAMETIME_RATIO = 1f;
        public bool slow_frametime;

        // Chapter select: 3 x 2 chapters per page, two pages (normal, dark)
        public const float MS_OFFSET_X = 440f;
        public const float MS_OFFSET_Y = 75f;
        public const float MS_SMALL_Y_OFFSET = 5f;
        public const float MS_PAGE_WIDTH = 1280f;
        /// <summary>
        /// Grid slot of each of the six chapter cells: the first three share row -1 and the last
        /// three row 1, with columns -1, 0 and 1 in each row.
        /// </summary>
        public float[] mode_offsets_x = { -1f, 0f, 1f, -1f, 0f, 1f };
        public float[] mode_offsets_y = { -1f, -1f, -1f, 1f, 1f, 1f };
        /// <summary>
        /// DrawUILayer adds this to the x of every layer-1 element except SCREEN_TITLE and
        /// SELECT_BACKDROP while on GS_MODE_SELECT, so it slides a whole page of cells.
        /// </summary>
        public float mode_select_scroll;
        public float mode_select_destination;

        // Wave select, upgrade shop, GET MORE screen, starfield
        public const float WS_STEP_WIDTH = 320f;
        public const float US_BUTTON_SIZE = 22f;
        public const float US_LEFT_COLUMN = 380f;
        public const float US_RIGHT_COLUMN = 960f;
        public const float US_COLUMN_SPACING = 45f;
        public const float US_ROW_TOP = 150f;
        public const float US_ROW_SPACING = 100f;
        public const float BUYVP_OFFSET1 = 260f;
        public const float BUYVP_OFFSET2 = 520f;
        public const float STAR_RANGE_X = 1500f;
        public const float STAR_RANGE_Y = 400f;

        // Chapters: mode 0..4 are chapters 1..5, mode 5 the epilogue
        public int[] start_waves = { 1, 31, 61, 91, 101, 131 };
        public int WAVE_STARTS = 3;
        public int mode_start;
        public int wave_start;
        public int start_wave = 1;
        public bool next_chapter;
        public bool new_upgrades = true;
        public bool super_starter;
        public int starter_ui;
        public int unlock_selection;
        public bool upgrade_screen_unlocked;
        public bool dark_coming_soon;

        // Difficulty 0..2 (-1 until a chapter is picked), and what it changes
        public int difficulty = (int)Difficulty.D_NORMAL;
        public string[] d_name = { "EASY", "NORMAL", "HARDEST" };
        /// <summary>
        /// Every table here is indexed by difficulty, so difficulty has to be 0..2 whenever they
        /// are read.
        /// </summary>
        public int[] d_score_multiplier = { 1, 2, 3 };
        public int[] d_player_health = { 5, 4, 3 };
        public float[] d_player_flash = { 180f, 120f, 90f };
        public float[] d_orb_value = { 0.06f, 0.05f, 0.04f };
        public float[] d_enemy_shots = { 0.8f, 1f, 1.2f };
        public float[] d_damage = { 1f, 1.15f, 1.3f };

        // Ending
        public bool show_skip;
        public float time_delay_total;

        // Written at start-up, otherwise unused
        public Random random;
        public bool[] alternating;
        public int bloom_settings;
        public bool trial_mode;
        public bool new_game_plus;
        public bool score_attack;
        public bool half_speed;
        public float menu_camera_offset;
        public float achieve_timer;

        public string[] world_names = { "FIRST CONTACT", "THE SWARM", "DEEP SPACE", "THE GATE", "THE CORE", "AFTERMATH" };

        /// <summary>
        /// Four lines per mode, 24 in all; GetStory1..4 read index mode * 4 through mode * 4 + 3,
        /// so mode 2 uses entries 8 to 11.
        /// </summary>
        public string[] story_strings = {
            "A SIGNAL FROM THE EDGE OF THE SYSTEM",
            "THE OUTPOSTS HAVE GONE SILENT",
            "ONE SHIP IS LEFT TO ANSWER",
            "HOLD THE LINE ON BOTH SIDES",

            "THE INVADERS KEEP COMING",
            "THEIR GENERATORS SHIELD THE FLEET",
            "BREAK THE SHIELDS, BREAK THE SWARM",
            "PUSH ON TOWARD THEIR HOME",

            "FAR FROM HOME THE STARS GROW DIM",
            "THE ENEMY GROWS FASTER AND BOLDER",
            "EVERY WARP IS A GAMBLE NOW",
            "THEIR HOMEWORLD IS IN SIGHT",

            "TEN WAVES GUARD THE GATE",
            "NO RETREAT, NO SECOND CHANCE",
            "THE GATE OPENS ONLY FOR THE BOLD",
            "BEYOND IT LIES THE CORE",

            "THE HEART OF THE INVASION BEATS HERE",
            "ALL THEIR POWER STANDS IN THE WAY",
            "STRIKE THE CORE AND END THE WAR",
            "THE WHOLE SYSTEM IS WATCHING",

            "THE CORE IS SILENT, BUT NOT ALL IS WON",
            "THE LAST OF THEM GATHER IN THE DARK",
            "ONE MORE FLIGHT TO CLEAR THE SKY",
            "THEN AT LAST THE STARS CAN REST" };

        public string[] end_strings = {
            "THE CORE FALLS AND THE INVASION ENDS",
            "THE OUTPOSTS LIGHT UP ONE BY ONE",
            "THE PILOT TURNS THE SHIP FOR HOME",
            "BUT A FEW SIGNALS STILL CALL FROM THE DARK" };

        public int GetModeNum()
        {
            return GetModeNum(wave_num);
        }

        public int GetModeNum(int wave)
        {
            // Wave 95: 131 and 101 are too high and 91 is not, so it returns 3. Any wave below 31,
            // including 0 or a negative one, falls through to 0.
            for (int i = 5; i > 0; i--)
            {
                if (wave >= start_waves[i]) return i;
            }
            return 0;
        }

        public int GetStartWave(int mode)
        {
            // No range check: mode must be 0..5.
            return start_waves[mode];
        }

        // Number of wave starts (1, 11, 21) a chapter offers; chapter 4 has only ten waves.
        public int GetModeStarts(int mode)
        {
            // Mode 3 runs waves 91..100 only, so it offers just the first start.
            return (mode == 3) ? 1 : 3;
        }

        public long GetModeUnlockCost(int mode)
        {
            // Mode 0 costs 100 and mode 5 costs 600.
            return (mode + 1) * 100;
        }

        // Wave number within its chapter, from 1
        public int GetWaveNumConverted(int wave)
        {
            // Wave 95 gives 95 - 91 + 1 = 5.
            return wave - GetStartWave(GetModeNum(wave)) + 1;
        }

        public string GetWaveNumName(int wave)
        {
            return GetWaveNumConverted(wave).ToString();
        }

        public string GetWorldName(int wave)
        {
            return GetWorldName2(wave, hyper_mode);
        }

        public string GetWorldName2(int wave, bool dark)
        {
            return (dark ? "DARK " : "") + world_names[GetModeNum(wave)];
        }

        public int GetUpgradePoints()
        {
            return GetUpgradePoints(wave_num);
        }

        // Points a ship has at a wave: +3 on each upgrade wave (1, 6, 11, ...), in dark +5 every ten waves
        // (1, 11, ...); plus the temporary points bought this run and the permanent unlock.
        public int GetUpgradePoints(int wave)
        {
            // Wave 12 gives 3 * (11 / 5 + 1) = 9 normally and 5 * (11 / 10 + 1) = 10 in
            // hyper_mode; integer division keeps the count flat between upgrade waves.
            int points = hyper_mode ? 5 * ((wave - 1) / 10 + 1) : 3 * ((wave - 1) / 5 + 1);
            return points + temp_upgrade_value * 5 + (unlocks.unlock_complete[7] ? 5 : 0);
        }

        public string GetStory1(int mode)
        {
            return story_strings[mode * 4];
        }

        public string GetStory2(int mode)
        {
            return story_strings[mode * 4 + 1];
        }

        public string GetStory3(int mode)
        {
            return story_strings[mode * 4 + 2];
        }

        public string GetStory4(int mode)
        {
            return story_strings[mode * 4 + 3];
        }

        public string GetEndStory(int i)
        {
            return end_strings[i];
        }

        public bool RandomBool()
        {
            // The int overload of Random.Range excludes its upper bound, so the draw is 0 or 1 and
            // true comes up half the time.
            return Random.Range(0, 2) == 1;
        }
    }
}
