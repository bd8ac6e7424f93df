using UnityEngine;

namespace Crossfire {
	/// <summary>
	/// Fixed pool of MAX_ENEMIES enemies, all built once and reused; a slot is in use while alive
	/// is true.
	/// </summary>
	public class EnemyManager {
		public const int MAX_ENEMIES = 96;

		// explosion particle counts, small to large
		public const int EXP_PARTICLES1 = 15;
		public const int EXP_PARTICLES2 = 30;
		public const int EXP_PARTICLES3 = 50;

		public const float WARP_WIPE_DAMAGE = 60f;

		public CrossfireGame game;

		public Enemy[] enemy = new Enemy[MAX_ENEMIES];
		public int num_enemies;

		// alive enemies in draw order (megas first), filled by SortEnemies
		public int[] enemy_sorter = new int[MAX_ENEMIES];
		public int num_sorted;

		public EnemyManager(CrossfireGame g)
		{
			game = g;

			for (int i = 0; i < MAX_ENEMIES; i++)
			{
				enemy[i] = new Enemy(g);
			}
		}

		// A grid enemy at (row, column); a mega takes (row..row+1, column..column+1), so row <= 4 and column <= 10.
		public int CreateEnemy(EnemyType type, int row, int column)
		{
			return CreateEnemy(type, game.row_manager.CalculatePosition(row, column), row, column);
		}

		// Any enemy; UFOs use row = column = -1 and start at pos (x < 640 flies right).
		public int CreateEnemy(EnemyType type, Vector2 pos, int row, int column)
		{
			// First free slot wins, so a new enemy takes the lowest dead index.
			for (int i = 0; i < MAX_ENEMIES; i++)
			{
				if (!enemy[i].alive)
				{
					enemy[i].Create(pos, i, type, row, column);

					num_enemies++;

					return i;
				}
			}

			// Every slot is alive, so no enemy is made and num_enemies is unchanged.
			return -1;
		}

		public bool IsGenerator(EnemyType type)
		{
			return type == EnemyType.SUPERVISOR || type == EnemyType.MEGASHIELD;
		}

		public void Update()
		{
			bool generator_alive = false;

			// This is a full pass before any update, so every enemy sees the same generator state
			// whatever its slot.
			for (int i = 0; i < MAX_ENEMIES; i++)
			{
				if (enemy[i].alive && IsGenerator(enemy[i].type))
				{
					generator_alive = true;
				}
			}

			for (int i = 0; i < MAX_ENEMIES; i++)
			{
				if (enemy[i].alive)
				{
					// a living generator shields the other grid enemies
					enemy[i].super = generator_alive && enemy[i].locked && !IsGenerator(enemy[i].type);

					enemy[i].Update();

					// Update can kill the enemy, so collision only runs for one that is still
					// alive.
					if (enemy[i].alive)
					{
						enemy[i].CollideWithPlayers();
					}
				}
			}
		}

		public void RowFlip(int row)
		{
			for (int i = 0; i < MAX_ENEMIES; i++)
			{
				// One still at alpha 0 (spawned this frame) would start a fade-out that never runs, and stay unseen.
				if (enemy[i].alive && enemy[i].locked && enemy[i].row == row && enemy[i].alpha > 0.0f)
				{
					enemy[i].RowFlip();
				}
			}
		}

		public void PlayerWarp(Player p)
		{
			for (int i = 0; i < MAX_ENEMIES; i++)
			{
				if (enemy[i].alive)
				{
					enemy[i].WarpReact(p);
				}
			}
		}

		// Unlock 6: the landing wipe hits every enemy in a full-height column, from behind its shield.
		public void WarpWipe(float x, float half_width)
		{
			for (int i = 0; i < MAX_ENEMIES; i++)
			{
				// Only x is tested, so an enemy at any height inside the band is hit.
				if (enemy[i].alive && Mathf.Abs(enemy[i].position.x - x) < half_width + enemy[i].size)
				{
					enemy[i].ApplyDamage(WARP_WIPE_DAMAGE, !enemy[i].flipped, enemy[i].position, false);
				}
			}
		}

		public void DestroyRange(float lt, float rt)
		{
			for (int i = 0; i < MAX_ENEMIES; i++)
			{
				if (enemy[i].alive && enemy[i].position.x >= lt && enemy[i].position.x <= rt)
				{
					enemy[i].Destroy(true);
				}
			}
		}

		public void DestroyAll()
		{
			for (int i = 0; i < MAX_ENEMIES; i++)
			{
				// Slots are cleared directly instead of through Destroy.
				enemy[i].alive = false;
			}

			num_enemies = 0;
			num_sorted = 0;

			game.row_manager.ClearRows();
		}

		public void SortEnemies()
		{
			num_sorted = 0;

			// Pass 0 takes megas and pass 1 the rest, so each alive slot is listed once and
			// num_sorted never exceeds MAX_ENEMIES.
			for (int pass = 0; pass < 2; pass++)
			{
				for (int i = 0; i < MAX_ENEMIES; i++)
				{
					if (enemy[i].alive && enemy[i].mega == (pass == 0))
					{
						enemy_sorter[num_sorted] = i;
						num_sorted++;
					}
				}
			}
		}
	}
}
