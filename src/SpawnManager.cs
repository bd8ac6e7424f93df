using UnityEngine;

namespace Crossfire {
	public class SpawnManager {
		public const int ROWS = 6;
		public const int COLUMNS = 12;
		public const float SPAWN_INTERVAL = 0.03f;

		// Small enemies and the wave each first comes in (all of them within chapter 1)
		static readonly EnemyType[] SMALL_TYPES = { EnemyType.DRONE, EnemyType.BLASTER, EnemyType.REFLECTOR, EnemyType.WARPER, EnemyType.BURNER, EnemyType.MINE, EnemyType.SPREAD, EnemyType.SPRAY };
		/// <summary>
		/// This runs parallel to SMALL_TYPES and must stay ascending, since the pool count stops at
		/// the first later wave. It starts at 1, so wave must be at least 1 or small_pool - 1 goes
		/// negative.
		/// </summary>
		static readonly int[] SMALL_WAVES = { 1, 3, 4, 5, 9, 12, 16, 19 };

		// Megas (2x2 cells) and the wave each first comes in
		static readonly EnemyType[] MEGA_TYPES = { EnemyType.MEGADRONE, EnemyType.MEGAREFLECTOR, EnemyType.MEGABURNER, EnemyType.MEGASHIELD, EnemyType.MEGAX, EnemyType.MEGABLOCKER, EnemyType.MEGASPINNER, EnemyType.MEGABOMBER };
		/// <summary>
		/// This runs parallel to MEGA_TYPES and must stay ascending for the same reason.
		/// </summary>
		static readonly int[] MEGA_WAVES = { 20, 30, 38, 45, 55, 65, 75, 95 };

		// Mega spots (top-left cell), spot 0 is the centre, then mirrored pairs
		static readonly int[] MEGA_ROW = { 2, 2, 2, 0, 0, 4, 4 };
		/// <summary>
		/// Rows 0..4 and columns up to 9 keep each 2x2 mega inside the 6x12 grid.
		/// </summary>
		static readonly int[] MEGA_COL = { 5, 1, 9, 3, 7, 3, 7 };

		// Columns from the centre outward, the order the grid warps in
		static readonly int[] COLUMN_ORDER = { 5, 6, 4, 7, 3, 8, 2, 9, 1, 10, 0, 11 };

		public CrossfireGame game;

		public bool ufo_spawn_wave;
		public bool ufo_pending;
		public float ufo_timer;
		public int ufo_count;

		/// <summary>
		/// -1 is an empty cell, -2 is one of the three cells a mega covers beside its top-left, and
		/// 0 or more is an EnemyType.
		/// </summary>
		public int[,] plan = new int[ROWS, COLUMNS];
		/// <summary>
		/// 72 entries is enough, because each grid cell is queued at most once.
		/// </summary>
		public EnemyType[] queue_type = new EnemyType[ROWS * COLUMNS];
		public int[] queue_row = new int[ROWS * COLUMNS];
		public int[] queue_column = new int[ROWS * COLUMNS];
		public int queue_count;
		public int queue_next;
		public float spawn_timer;

		public SpawnManager(CrossfireGame g)
		{
			game = g;
			Reset();
		}

		public void Reset()
		{
			queue_count = 0;
			queue_next = 0;
			spawn_timer = 0f;
			ResetUFO(true);
		}

		public void ResetUFO(bool new_game)
		{
			ufo_spawn_wave = false;
			ufo_pending = false;
			ufo_timer = 0f;

			if (new_game) {
				ufo_count = 0;
			}
		}

		public float GetEnemyHPWorldMod()
		{
			return 1f + 0.15f * game.GetModeNum(game.wave_num) + (game.hyper_mode ? 0.25f : 0f);
		}

		public void SpawnNextWave(int wave)
		{
			game.done_spawning = false;
			ResetUFO(false);
			queue_count = 0;
			queue_next = 0;
			spawn_timer = 0f;

			for (int r = 0; r < ROWS; r++) {
				for (int c = 0; c < COLUMNS; c++) {
					plan[r, c] = -1;
				}
			}

			int chapter = game.GetModeNum(wave);
			// Rows grow with level, for example level 13 gives 2 + 13 / 6 = 4 rows.
			int level = game.GetWaveNumConverted(wave) + 6 * chapter;
			// Swarm waves are 13, 23, 33 and so on.
			bool swarm = wave > 10 && wave % 10 == 3;
			bool bonus = game.BonusWave(wave);

			int rows = Mathf.Min(ROWS, 2 + level / 6);
			// Gives 8, 10 or 12 columns, centred below at c0 = 2, 1 or 0.
			int cols = 8 + 2 * (wave % 3);
			int pattern = (wave / 2) % 3;	// 0 block, 1 checker, 2 split down the middle
			int megas = 0;
			int generators = 0;

			if (swarm) {
				rows = ROWS;
				cols = COLUMNS;
				pattern = 0;
			} else if (bonus) {
				rows = ROWS;
				cols = COLUMNS;
				pattern = 1;
			} else {
				if (pattern == 1) {
					rows = Mathf.Min(ROWS, rows + 2);
				}
				if (game.FinalWave(wave)) {
					// This is capped at 7, the number of mega spots.
					megas = Mathf.Min(7, 2 + chapter);
				} else if (wave >= MEGA_WAVES[0]) {
					megas = Mathf.Min(4, level / 12);
				}
				// Generators come on waves 7, 11, 15, 19 and so on, with two from wave 60.
				if (wave == 7 || (wave > 7 && wave % 4 == 3)) {
					generators = wave < 60 ? 1 : 2;
				}
			}

			// Megas first, mirrored pairs share a type; on a final wave the newest comes first
			int mega_pool = 0;
			while (mega_pool < MEGA_TYPES.Length && MEGA_WAVES[mega_pool] <= wave) {
				mega_pool++;
			}
			// An even count skips centre spot 0, so megas fill mirrored pairs. For example, 3
			// megas use spots 0..2 and 4 use spots 1..4. The highest spot stays at or below 6.
			int start = megas % 2 == 0 ? 1 : 0;
			EnemyType mega_type = EnemyType.MEGADRONE;
			for (int m = 0; m < megas; m++) {
				int s = start + m;
				// A type is picked at spot 0 and at each odd spot, so spots s and s+1 share it.
				if (s == 0 || s % 2 == 1) {
					if (m == 0 && game.FinalWave(wave)) {
						mega_type = MEGA_TYPES[mega_pool - 1];
					} else {
						mega_type = MEGA_TYPES[Random.Range(0, mega_pool)];
					}
				}
				int mr = MEGA_ROW[s];
				int mc = MEGA_COL[s];
				plan[mr, mc] = (int)mega_type;
				plan[mr + 1, mc] = -2;
				plan[mr, mc + 1] = -2;
				plan[mr + 1, mc + 1] = -2;
			}

			// One small type per mirrored row pair; the centre pair shows off the newest type
			int small_pool = 0;
			while (small_pool < SMALL_TYPES.Length && SMALL_WAVES[small_pool] <= wave) {
				small_pool++;
			}
			EnemyType[] pair_type = new EnemyType[3];
			for (int p = 0; p < 3; p++) {
				if (swarm || bonus) {
					pair_type[p] = EnemyType.DRONE;
				} else if (p == 2 && wave - SMALL_WAVES[small_pool - 1] < 3) {
					pair_type[p] = SMALL_TYPES[small_pool - 1];
				} else {
					pair_type[p] = SMALL_TYPES[Random.Range(0, small_pool)];
				}
			}

			int r0 = (ROWS - rows) / 2;
			int c0 = (COLUMNS - cols) / 2;
			for (int r = r0; r < r0 + rows; r++) {
				for (int c = c0; c < c0 + cols; c++) {
					// Cells already taken by a mega are skipped.
					if (plan[r, c] != -1) {
						continue;
					}
					if (pattern == 1 && (r + c) % 2 == 1) {
						continue;
					}
					if (pattern == 2 && (c == 5 || c == 6)) {
						continue;
					}
					// Rows 0 and 5 take pair 0, 1 and 4 take pair 1, and 2 and 3 take pair 2.
					plan[r, c] = (int)pair_type[Mathf.Min(r, ROWS - 1 - r)];
				}
			}

			// A generator shields the rest, so it must stay open to fire from one side: a MEGASHIELD in the
			// middle rows gets its columns cleared above, a SUPERVISOR sits in the formation's top (then bottom) row
			for (int m = 0; m < megas; m++) {
				int s = start + m;
				if (MEGA_ROW[s] == 2 && plan[2, MEGA_COL[s]] == (int)EnemyType.MEGASHIELD) {
					for (int r = 0; r < 2; r++) {
						plan[r, MEGA_COL[s]] = -1;
						plan[r, MEGA_COL[s] + 1] = -1;
					}
				}
			}
			for (int i = 0; i < generators; i++) {
				int gr = i == 0 ? r0 : r0 + rows - 1;
				int gc = i == 0 ? 5 : 6;
				if (plan[gr, gc] == -2 || IsMegaCell(gr, gc) || (gr < 2 && plan[2, gc] == (int)EnemyType.MEGASHIELD)) {
					// The fallback is column 0 for the first generator and column 11 for the
					// second.
					gc = i * 11;
				}
				plan[gr, gc] = (int)EnemyType.SUPERVISOR;
			}

			// The queue is filled column by column in COLUMN_ORDER, top row first, so the grid
			// fills outward from the centre.
			for (int i = 0; i < COLUMNS; i++) {
				int c = COLUMN_ORDER[i];
				for (int r = 0; r < ROWS; r++) {
					if (plan[r, c] >= 0) {
						queue_type[queue_count] = (EnemyType)plan[r, c];
						queue_row[queue_count] = r;
						queue_column[queue_count] = c;
						queue_count++;
					}
				}
			}

			// A UFO crosses now and then
			ufo_pending = wave >= 8 && !swarm && (bonus || wave % 3 == 2);
			ufo_timer = Random.Range(4f, 10f);
		}

		public bool IsMegaCell(int r, int c)
		{
			return r < ROWS - 1 && c < COLUMNS - 1 && plan[r + 1, c + 1] == -2;
		}

		public void Update()
		{
			if (game.sub_state != 3) {
				return;
			}

			if (game.done_spawning == false) {
				spawn_timer += CrossfireGame.FRAMETIME_ACTUAL;
				// Leftover time carries over, so one slow frame of 0.1 s spawns 3 enemies.
				while (spawn_timer >= SPAWN_INTERVAL && queue_next < queue_count) {
					spawn_timer -= SPAWN_INTERVAL;
					game.enemy_manager.CreateEnemy(queue_type[queue_next], queue_row[queue_next], queue_column[queue_next]);
					queue_next++;
				}
				// An empty queue marks spawning done on the first update.
				if (queue_next >= queue_count) {
					game.done_spawning = true;
				}
				return;
			}

			// The UFO countdown only runs once spawning is done and enemies remain.
			if (ufo_pending && ufo_spawn_wave == false && game.enemy_manager.num_enemies > 0) {
				ufo_timer -= CrossfireGame.FRAMETIME_ACTUAL;
				if (ufo_timer <= 0f) {
					SpawnUFO();
				}
			}
		}

		public void SpawnUFO()
		{
			ufo_pending = false;

			// From the left it fires down, so it crosses below the grid; from the right, above
			bool left = ufo_count % 2 == 0;
			// This is halfway between the bottom row's distance from centre and 315 px. For
			// example, a bottom row 200 px out gives (200 + 315) / 2 = 257.5.
			float gap = (Mathf.Abs(game.row_manager.CalculatePosition(ROWS - 1, 0).y - CrossfireGame.ARENA_CENTER.y) + 315f) * 0.5f;
			Vector2 p = CrossfireGame.ARENA_CENTER;
			p.x = left ? 0f : 1280f;
			p.y += left ? gap : -gap;

			EnemyType t = (game.wave_num >= 40 && Random.value < 0.5f) ? EnemyType.UFO2 : EnemyType.UFO1;
			game.enemy_manager.CreateEnemy(t, p, -1, -1);
			ufo_count++;
		}
	}
}
