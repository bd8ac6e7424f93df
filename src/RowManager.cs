using UnityEngine;

namespace Crossfire {
	// The enemy grid (6 rows by 12 columns, row index grows down the screen), the enemy tempo and the row flips.
	public class RowManager {
		public const int ROWS = 6;
		public const int COLUMNS = 12;
		public const float CELL_SIZE = 58f;
		public const float FLIP_TIME = 0.5f;
		public const float BOMB_ACCELERATOR = 0.3f;

		public CrossfireGame game;

		public int[,] row_enemy = new int[ROWS, COLUMNS];

		public float accelerator = 1f;
		public float flip_timer = FLIP_TIME;
		public int flip_row;

		public RowManager(CrossfireGame g)
		{
			game = g;

			ClearRows();
		}

		public void ClearRows()
		{
			for (int r = 0; r < ROWS; r++)
			{
				for (int c = 0; c < COLUMNS; c++)
				{
					row_enemy[r, c] = -1;
				}
			}
		}

		public Vector2 CalculatePosition(int row, int column)
		{
			Vector2 p = CrossfireGame.ARENA_CENTER;

			p.x += (column - (COLUMNS - 1) * 0.5f) * CELL_SIZE;
			p.y += (row - (ROWS - 1) * 0.5f) * CELL_SIZE;

			return p;
		}

		// Tempo rises over a wave's first 30 s and drops while the slowdown powerup (time_bomb) lasts.
		// Each FLIP_TIME (scaled by the tempo) the next row gets its RowFlip.
		public void Update()
		{
			float target;

			if (game.time_bomb > 0f)
			{
				game.time_bomb = Mathf.Max(0f, game.time_bomb - CrossfireGame.FRAMETIME_ACTUAL);

				target = BOMB_ACCELERATOR;
			}
			else
			{
				target = 1f + 0.5f * Mathf.Min(1f, game.wave_timer / 30f);
			}

			accelerator = Mathf.MoveTowards(accelerator, target, CrossfireGame.FRAMETIME_ACTUAL);

			flip_timer -= CrossfireGame.FRAMETIME_ACTUAL * accelerator;

			if (flip_timer <= 0f)
			{
				flip_timer += FLIP_TIME;

				game.enemy_manager.RowFlip(flip_row);

				flip_row = (flip_row + 1) % ROWS;
			}
		}
	}
}
