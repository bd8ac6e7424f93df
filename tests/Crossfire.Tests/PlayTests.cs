/*
 * Plays wave 1 of a new profile and checks movement, fire, warping, items, enemy volleys, damage,
 * the camera and the enemy grid. StartWave walks the menus and waits for spawning to finish. Clear
 * then leaves a single harmless drone so that the wave stays running. The tests then create
 * enemies, items and enemy bullets directly, step frames with keys held through Input.HostHold,
 * and read the ship, the managers and row_manager's grid. Where the ship must survive, cheat_inv
 * is set.
 */
using UnityEngine;
using Xunit;

namespace Crossfire.Tests
{
	public class PlayTests
	{
		// A new profile through the menus into wave 1, its grid spawned.
		private static CrossfireGame StartWave()
		{
			CrossfireGame game = GameHost.NewPlayer();
			for (int i = 0; i < 4; i++)
			{
				GameHost.Press(KeyCode.Return);
			}
			// This wait has no frame limit; it ends only when done_spawning is set.
			while (!game.done_spawning)
			{
				GameHost.Frames(1);
			}
			return game;
		}

		// Empties the grid but for a far, silent, unkillable drone that keeps the wave running.
		private static void Clear(CrossfireGame game)
		{
			game.enemy_manager.DestroyAll();
			game.projectile_manager.DestroyAll();
			// The drone sits at row 0, column 0. Its hp and refire are set so high that nothing in
			// these tests kills it or sees it shoot.
			Enemy keeper = game.enemy_manager.enemy[game.enemy_manager.CreateEnemy(EnemyType.DRONE, 0, 0)];
			keeper.hp = 1e9f;
			keeper.refire = 1e9f;
		}

		private static void Hold(int frames, params KeyCode[] keys)
		{
			foreach (KeyCode k in keys)
			{
				Input.HostHold(k, frames);
			}
			// Every key gets the same hold, and exactly that many frames are run.
			GameHost.Frames(frames);
		}

		private static int Count(CrossfireGame game, ProjectileType type)
		{
			int n = 0;
			// The whole pool is scanned, dead slots included, so only alive entries of the type
			// are counted.
			foreach (Projectile p in game.projectile_manager.projectile)
			{
				if (p.alive && p.type == type) n++;
			}
			return n;
		}

		[Fact]
		public void MovingAndHoldingFireKillsEnemiesForScoreAndGemsThatTheWarpGathersIntoTheMeter()
		{
			CrossfireGame game = StartWave();
			Player ship = game.player_manager.player[0];
			int enemies = game.enemy_manager.num_enemies;

			Hold(20, KeyCode.LeftArrow);
			Assert.True(ship.position.x < 600f);
			Hold(20, KeyCode.RightArrow);
			// The ship is back near its start before fire is held for 150 frames.
			Hold(150, KeyCode.Space);

			Assert.True(game.enemy_manager.num_enemies < enemies);
			Assert.True(game.score_total > 0);
			int alive = 0;
			foreach (Enemy e in game.enemy_manager.enemy)
			{
				if (e.alive) alive++;
			}
			// The manager's num_enemies must agree with the alive flags in the pool.
			Assert.Equal(alive, game.enemy_manager.num_enemies);

			// gems drift to the far edge; the ship warps there and draws them in
			GameHost.Frames(120);
			int gems = 0;
			foreach (Item it in game.item_manager.item)
			{
				if (it.alive && it.type == ItemType.ORB) gems++;
			}
			Assert.True(gems > 0);
			GameHost.Press(KeyCode.UpArrow);
			Assert.True(ship.flipped);
			// After the warp the ship is flipped and rests against y 45, the top border, offset by
			// its size. The gems it gathers fill the meter.
			Assert.Equal(45f + ship.size, ship.position.y);
			Assert.True(ship.orb_meter > 0f);

			GameHost.Press(KeyCode.UpArrow);
			Assert.False(ship.flipped);
			// A second warp returns it against ARENA_BOTTOM.
			Assert.Equal(CrossfireGame.ARENA_BOTTOM - ship.size, ship.position.y);
		}

		[Fact]
		public void SuperFiresMissilesThatPierceTheGeneratorShieldTheVulcanCannot()
		{
			CrossfireGame game = StartWave();
			Player ship = game.player_manager.player[0];
			Clear(game);
			// The generator sits at row 0, column 5, and the drone at row 3, column 8, with the
			// ship lined up under it.
			Enemy generator = game.enemy_manager.enemy[game.enemy_manager.CreateEnemy(EnemyType.SUPERVISOR, 0, 5)];
			Enemy drone = game.enemy_manager.enemy[game.enemy_manager.CreateEnemy(EnemyType.DRONE, 3, 8)];
			ship.position.x = drone.position.x;
			game.cheat_inv = true;

			Hold(60, KeyCode.Space);
			Assert.True(drone.super);
			// After a second of vulcan fire the drone is shielded and its hp still reads 40.
			Assert.Equal(40f, drone.hp);

			GameHost.Frames(30);
			game.tutorial_superfire = true;
			// Superfire is allowed directly, and one full segment is enough for it; LeftShift then
			// triggers it.
			ship.segments_full = 1;
			Hold(1, KeyCode.LeftShift);
			Hold(20, KeyCode.Space);
			Assert.Equal(0, ship.segments_full);
			Assert.True(Count(game, ProjectileType.PLAYER_MISSILE) > 5);
			// While the missiles fly the ship fires no vulcan, and the 40 frames after them are
			// enough to kill the shielded drone.
			Assert.Equal(0, Count(game, ProjectileType.PLAYER_VULCAN));
			GameHost.Frames(40);
			Assert.False(drone.alive);

			// with the generator gone the others lose the shield
			generator.Destroy(false);
			Enemy other = game.enemy_manager.enemy[game.enemy_manager.CreateEnemy(EnemyType.DRONE, 3, 8)];
			// Two frames are given for a drone made after the generator's death to settle its
			// shield flag.
			GameHost.Frames(2);
			Assert.False(other.super);
		}

		[Theory]
		[InlineData(EnemyType.DRONE, 1, false)]
		[InlineData(EnemyType.BLASTER, 2, false)]
		[InlineData(EnemyType.WARPER, 2, false)]
		[InlineData(EnemyType.SPREAD, 4, false)]
		[InlineData(EnemyType.SPRAY, 2, true)]
		[InlineData(EnemyType.MEGADRONE, 3, false)]
		[InlineData(EnemyType.MEGASHIELD, 2, false)]
		public void EachEnemyTypeShootsItsOwnVolley(EnemyType type, int volley, bool reduced)
		{
			CrossfireGame game = StartWave();
			Clear(game);
			game.cheat_inv = true;
			// With Clear's drone kept silent, every bullet counted comes from this enemy.
			game.enemy_manager.CreateEnemy(type, 2, 5);

			int frames = 0;
			while (game.projectile_manager.num_projectiles == 0 && frames < 500)
			{
				GameHost.Frames(1);
				frames++;
			}

			// The count is taken on the first frame any bullet exists, so it is one whole volley.
			// Only SPRAY fires ENEMY_REDUCED bullets, and all of its volley is of that kind.
			Assert.Equal(volley, game.projectile_manager.num_projectiles);
			Assert.Equal(reduced ? volley : 0, Count(game, ProjectileType.ENEMY_REDUCED));
		}

		[Fact]
		public void EnemyBulletsFlyAFifthFasterInTheDarkChapters()
		{
			CrossfireGame game = StartWave();
			Clear(game);
			game.cheat_inv = true;
			game.hyper_mode = true;
			game.enemy_manager.CreateEnemy(EnemyType.DRONE, 2, 5);
			for (int frames = 0; game.projectile_manager.num_projectiles == 0 && frames < 500; frames++)
			{
				GameHost.Frames(1);
			}

			Assert.Equal(1, game.projectile_manager.num_projectiles);
			foreach (Projectile p in game.projectile_manager.projectile)
			{
				// The expected speed is the normal formula times 1.2, checked to three decimal
				// places.
				if (p.alive) Assert.Equal(4.5f * game.d_enemy_shots[game.difficulty] * 1.2f, p.speed, 3);
			}
		}

		[Fact]
		public void PowerupsTakenByWarpingThroughThemSlowShieldAndFillTheMeter()
		{
			CrossfireGame game = StartWave();
			Player ship = game.player_manager.player[0];
			Clear(game);
			float x = ship.position.x;

			// The item is placed mid-screen in the ship's column, so the warp carries the ship
			// through it.
			game.item_manager.CreateItem(new Vector2(x, 360f), ItemType.POWERUP_BOMB, -1, -1);
			GameHost.Press(KeyCode.UpArrow);
			GameHost.Frames(60);
			// A second after the pickup the bomb timer is above 7 and the rows move at
			// BOMB_ACCELERATOR.
			Assert.True(game.time_bomb > 7f);
			Assert.Equal(RowManager.BOMB_ACCELERATOR, game.row_manager.accelerator);
			GameHost.Frames(600);
			// 600 more frames are 10 s at the fixed 1/60 s step, enough for the bomb timer to
			// reach exactly 0 and the accelerator to exceed 1.
			Assert.Equal(0f, game.time_bomb);
			Assert.True(game.row_manager.accelerator > 1f);

			game.tutorial_superfire = true;
			game.item_manager.CreateItem(new Vector2(x, 360f), ItemType.POWERUP_ORB, -1, -1);
			GameHost.Press(KeyCode.UpArrow);
			// The orb power-up fills every segment.
			Assert.Equal(ship.super_segments, ship.segments_full);

			game.item_manager.CreateItem(new Vector2(x, 360f), ItemType.POWERUP_SHIELD, -1, -1);
			GameHost.Press(KeyCode.UpArrow);
			Assert.True(ship.shield_timer > 9f);
			int health = ship.health;
			// one shot straight at the ship, one passing 40 px beside it: the bubble clears both
			game.projectile_manager.CreateEnemyProjectile(ship.position + Vector2.up * 120f, 0f, false, 2f, 0f, 0f, 1f, 0f);
			game.projectile_manager.CreateEnemyProjectile(ship.position + new Vector2(40f, 120f), 0f, false, 2f, 0f, 0f, 1f, 0f);
			GameHost.Frames(60);
			Assert.Equal(health, ship.health);
			// Neither bullet hurts the ship, and the shield removes both.
			Assert.Equal(0, game.projectile_manager.num_projectiles);
		}

		[Fact]
		public void HitsLowerHealthUntilTheShipDiesAndTheGameOverMenuFollows()
		{
			CrossfireGame game = StartWave();
			Player ship = game.player_manager.player[0];
			Clear(game);
			int health = ship.health;

			while (ship.alive)
			{
				// The next shot is only fired once the flash from the previous hit has run out, so
				// that every shot must cost exactly one health.
				while (ship.damage_flash > 0f)
				{
					GameHost.Frames(1);
				}
				// The bullet starts 40 px below the ship with an angle of PI and has 20 frames to
				// reach it.
				game.projectile_manager.CreateEnemyProjectile(ship.position + Vector2.up * -40f, CrossfireGame.PI, false, 4f, 0f, 0f, 1f, 0f);
				GameHost.Frames(20);
				health--;
				Assert.Equal(health, ship.health);
			}

			Assert.Equal(0, health);
			GameHost.Frames(120);
			// Two seconds after the death the game is in sub_state 7 and layer 2 shows GAME OVER.
			Assert.Equal(7, game.sub_state);
			bool game_over = false;
			foreach (UIElement e in game.ui_manager[2].ui_element)
			{
				if (e.active && e.display_string == "GAME OVER") game_over = true;
			}
			Assert.True(game_over);
		}

		[Fact]
		public void AHitShakesTheMainCameraOffTheCentreUntilTheShakeFades()
		{
			CrossfireGame game = StartWave();
			Player ship = game.player_manager.player[0];
			Clear(game);
			while (ship.damage_flash > 0f)
			{
				GameHost.Frames(1);
			}
			// The camera starts exactly at the origin once no flash is running.
			Assert.Equal(Vector3.zero, Camera.main.transform.position);

			int health = ship.health;
			game.projectile_manager.CreateEnemyProjectile(ship.position + Vector2.up * -40f, CrossfireGame.PI, false, 4f, 0f, 0f, 1f, 0f);
			// Up to 60 frames are stepped until the hit lands, then one more lets the shake move
			// the camera.
			for (int i = 0; i < 60 && ship.health == health; i++)
			{
				GameHost.Frames(1);
			}
			GameHost.Frames(1);
			Vector3 view = Camera.main.transform.position;
			Assert.True(view.x != 0f || view.y != 0f);
			GameHost.Frames(60);
			// A second later the shake has faded completely and the camera is back at exactly
			// zero.
			Assert.Equal(Vector3.zero, Camera.main.transform.position);
		}

		[Fact]
		public void AWarperLeapsOnlyToFreeCellsAndADeadMegasCellsAreFreedForReuse()
		{
			CrossfireGame game = StartWave();
			Clear(game);
			game.cheat_inv = true;

			// a mega's slot reused elsewhere leaves none of its four cells pointing at the newcomer
			int mega = game.enemy_manager.CreateEnemy(EnemyType.MEGADRONE, 4, 0);
			game.enemy_manager.enemy[mega].Destroy(true);
			int reused = game.enemy_manager.CreateEnemy(EnemyType.DRONE, 0, 6);
			// The next enemy made takes the freed pool index, and -1 in row_enemy marks an empty
			// cell.
			Assert.Equal(mega, reused);
			Assert.Equal(-1, game.row_manager.row_enemy[5, 1]);
			Assert.Equal(-1, game.row_manager.row_enemy[4, 1]);

			// a full row gives the warper nowhere to go: it stays
			int warper = game.enemy_manager.CreateEnemy(EnemyType.WARPER, 2, 4);
			// This fills every cell of row 2 except the warper's own column 4.
			for (int c = 0; c < RowManager.COLUMNS; c++)
			{
				if (c != 4) game.enemy_manager.CreateEnemy(EnemyType.DRONE, 2, c);
			}
			// The test waits through the ship's warp and its 40 frames for a leap.
			GameHost.Press(KeyCode.UpArrow);
			Assert.Equal(4, game.enemy_manager.enemy[warper].column);
			Assert.Equal(warper, game.row_manager.row_enemy[2, 4]);

			// with one cell free it leaps there
			game.enemy_manager.enemy[game.row_manager.row_enemy[2, 9]].Destroy(true);
			GameHost.Press(KeyCode.UpArrow);
			Assert.Equal(9, game.enemy_manager.enemy[warper].column);
			// The warper's old cell must be cleared when it moves.
			Assert.Equal(-1, game.row_manager.row_enemy[2, 4]);
		}
	}
}
