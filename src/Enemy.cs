/*
 * Models one enemy: Create sets it up from its EnemyType with health, score, colour, orb drops and
 * firing timers, enters it into the row manager's row_enemy grid (a 2x2 block for mega enemies)
 * and plays spawn effects. Each frame Update runs the fade that carries out a flip, keeps locked
 * enemies on their grid cell or moves UFOs, fires through MaybeFire once fully visible, and
 * refreshes colour pulse and rotation. ApplyDamage decides whether a hit gets past shields and
 * calls Destroy when hp reaches zero; Destroy clears the grid, pays score and orbs, and spawns
 * explosions and death shots. Shared game counters such as sound_hit are checked against 1 and
 * then incremented, so only an enemy that finds the counter below 1 plays that cue.
 */
using UnityEngine;

namespace Crossfire {
	/// <summary>
	/// Members such as game, alive, position, rotation, movement and size are used here without
	/// being declared in this class, so they are inherited from EntityBase.
	/// </summary>
	public class Enemy : EntityBase {
		/// <summary>
		/// Index of this enemy. It is written into row_enemy cells, and WarpReact uses such values
		/// to index game.enemy_manager.enemy.
		/// </summary>
		public int enemy_num;

		/// <summary>
		/// Per-type texture value, reused by WarpReact as the particle type for the afterimage left
		/// at the old position.
		/// </summary>
		public int texture_index;
		/// <summary>
		/// Opacity from 0 to 1. MaybeFire is only called above 0.99, so an enemy that is spawning,
		/// flipping or warping cannot shoot.
		/// </summary>
		public float alpha;
		public float c_hue;
		public float c_saturation;
		public float c_value;
		/// <summary>
		/// Phase added to c_hue_pulse in UpdateColor, so each column's hue swings out of step with
		/// its neighbours.
		/// </summary>
		public float c_hue_offset;

		/// <summary>
		/// Amplitude of the hue swing computed in UpdateColor; it is also passed to every
		/// projectile this enemy creates.
		/// </summary>
		public float c_spread = 0.05f;

		public Vector2 scale;

		/// <summary>
		/// Direction of the alpha ramp in Update; false means fading out as part of a flip.
		/// </summary>
		public bool fade_in;
		/// <summary>
		/// Seconds to wait before the fade-out of a flip begins, staggered by column in RowFlip and
		/// FacePosition.
		/// </summary>
		public float flip_delay;
		/// <summary>
		/// Hit flash strength from 0 to 1, raised by damage in ApplyDamage and lowered by 1.5 per
		/// second in Update.
		/// </summary>
		public float flash;

		public float pulse_offset;
		/// <summary>
		/// Value from 0 to 1 recomputed every Update from game.pulse and pulse_offset.
		/// </summary>
		public float pulse_out;

		/// <summary>
		/// Scratch buffer for WarpReact, filled with the indexes of open columns in this enemy's
		/// row. It has slots for column indexes 0 to 11.
		/// </summary>
		public int[] dest_col = { 0,1,2,3,4,5,6,7,8,9,10,11 };
	
		public bool spawn_effects;

		/// <summary>
		/// Has several meanings by type: the side of the next shot for MEGASPINNER and UFO2, a
		/// short or long pause for SPREAD, and for MINE and MEGABLOCKER the flip side of the
		/// killing hit, which sets the angle of their death burst.
		/// </summary>
		public bool alternate = true;

		public bool sprite_flip;

		public float exp_modifier;

		public EnemyType type;
		/// <summary>
		/// Points awarded by Destroy on a non-quick kill; doubled when
		/// game.unlocks.unlock_complete[4] is set.
		/// </summary>
		public int score_value;
		public float hp;
		/// <summary>
		/// Countdown to the next attack in frame-ratio units, decremented in MaybeFire and reloaded
		/// by each type's case.
		/// </summary>
		public float refire;
		/// <summary>
		/// Second timer whose use depends on type: beam seconds for BURNER and MEGABURNER, shots
		/// left in a burst for MEGABOMBER, and a decaying value for MEGABLOCKER that WarpReact sets
		/// to 1.
		/// </summary>
		public float fire_time;
		public int stage;

		/// <summary>
		/// Facing side: Update sets rotation to 0 when true and to PI when false, and shots, beams
		/// and shields key off it.
		/// </summary>
		public bool flipped;
		/// <summary>
		/// True while a flip is in progress; it doubles the fade speed and makes RowFlip ignore
		/// further calls.
		/// </summary>
		public bool flipping;
		/// <summary>
		/// Accumulates frame ratio in RowFlip until a periodic flip is due for MEGABURNER and
		/// BLASTER.
		/// </summary>
		public float flip_counter;

		public bool h_flip;

		/// <summary>
		/// True keeps the enemy pinned to its grid cell; UFOs are unlocked and move by MaybeMove
		/// instead.
		/// </summary>
		public bool locked;

		public bool reflector;
		/// <summary>
		/// With shield set, ApplyDamage blocks non-penetrating hits whose flip_attack matches
		/// flipped.
		/// </summary>
		public bool shield;
		/// <summary>
		/// Counts blocked hits modulo 3, so reflections and shield effects happen only on every
		/// third blocked hit.
		/// </summary>
		public int shield_alt;

		/// <summary>
		/// Orbs dropped on a non-quick kill: one at the position, or several spaced around it.
		/// </summary>
		public int orb_count;

		public bool super;
		/// <summary>
		/// Mega enemies fill a 2x2 block of grid cells and are drawn 29 units down and right of
		/// their top-left cell.
		/// </summary>
		public bool mega;
		/// <summary>
		/// Ramps toward 1 while super is set (not for SUPERVISOR) and back toward 0 otherwise.
		/// </summary>
		public float super_fade;

		/// <summary>
		/// Grid row and column of the enemy, the top-left cell for mega enemies; Destroy only
		/// clears the grid when both are above -1.
		/// </summary>
		public int row;
		public int column;

		public float c_hue_pulse;
		/// <summary>
		/// Current hue shift from UpdateColor, within plus or minus c_spread.
		/// </summary>
		public float c_offset;

		/// <summary>
		/// Separate countdown for MEGASHIELD, whose refire is pinned to zero in MaybeFire.
		/// </summary>
		public float refire2;

		/// <summary>
		/// Y coordinate where the beam currently ends, set by BeamCollidePlayer.
		/// </summary>
		public float beam_hit_pos;

		/// <summary>
		/// Fraction of damage a penetrating hit deals to a super enemy or to a reflector hit on its
		/// shielded side.
		/// </summary>
		public float antishield = 0.5f;

		/// <summary>
		/// MEGAX only shoots after a hit that did not kill it has set this; MaybeFire clears it
		/// after the volley.
		/// </summary>
		public bool retaliate;

		/// <summary>
		/// Leaves the enemy inactive; Create is what makes it alive.
		/// </summary>
		public Enemy(CrossfireGame g)
		{
			game = g;

			alive = false;
		}

		/// <summary>
		/// Sets up the enemy at grid cell (r, c). Shared defaults are assigned first and the switch
		/// then overrides them per type, so a type with no case keeps the defaults, including a
		/// scale of 0.3.
		/// </summary>
		public void Create(Vector2 p, int e_num, EnemyType t, int r, int c)
		{
			enemy_num = e_num;

			entity_num = enemy_num;

			position = p;

			sprite_flip = false;

			alpha = 0.0f;

			type = t;

			direction = Vector2.zero;
			movement = Vector2.zero;
			speed = 0.0f;

			fade_in = true;

			rotation = CrossfireGame.PI;

			flash = 0.0f;

			// Phase as a fraction of a full turn, c divided by COLUMNS. c_hue_offset uses the same
			// fraction shifted back by 0.45 of a turn, so column 0 starts at -0.45 of a turn.
			pulse_offset = ((float)c / RowManager.COLUMNS) * CrossfireGame.TWO_PI;
			c_hue_offset = ((float)c / RowManager.COLUMNS - 0.45f) * CrossfireGame.TWO_PI;
			pulse_out = 0.0f;

			scale.x = 0.3f;
			scale.y = 0.3f;

			max_speed = 9.0f;

			size = 27.0f;

			score_value = 100;

			fire_time = 0.0f;

			locked = true;

			flip_delay = 0.0f;
			flip_counter = 0.0f;

			flipped = false;
			h_flip = false;

			reflector = false;
			shield = false;

			flipping = false;
			alternate = true;

			super = false;
			mega = false;
			super_fade = 0.0f;

			orb_count = 1;

			exp_modifier = 1.0f;

			c_hue_pulse = 0.0f;
			c_hue = 0.0f;
			c_saturation = 0.8f;
			c_value = 0.8f;

			stage = 0;

			alive = true;

			spawn_effects = true;

			row = r;
			column = c;

			switch (type)
			{
				case EnemyType.DRONE:
				{
					texture_index = 29;

					scale.x = 25.0f;
					scale.y = 25.0f;

					c_hue = 0.925f;
					c_saturation = 0.8f;
					c_value = 0.8f;

					c_spread = 0.06f;

					// A random first delay keeps enemies that spawn together from firing on the
					// same frame.
					refire = UnityEngine.Random.Range(50f, 250f);

					score_value = 150;

					hp = 40;

					break;
				}
				case EnemyType.BLASTER:
				{
					texture_index = 27;

					scale.x = 26.0f;
					scale.y = 26.0f;

					c_hue = 0.05f;
					c_saturation = 0.75f;
					c_value = 0.8f;

					c_spread = 0.06f;

					refire = UnityEngine.Random.Range(50f, 200f);

					score_value = 200;

					hp = 75;
					exp_modifier = 1.5f;

					break;
				}
				case EnemyType.WARPER:
				{
					texture_index = 45;

					scale.x = 25.0f;
					scale.y = 25.0f;

					c_hue = 0.85f;
					c_saturation = 0.65f;
					c_value = 1.0f;

					c_spread = 0.07f;

					refire = UnityEngine.Random.Range(50f, 350f);

					score_value = 300;

					hp = 70;
					exp_modifier = 1.25f;

					break;
				}
				case EnemyType.REFLECTOR:
				{
					texture_index = 39;

					scale.x = 26.0f;
					scale.y = 26.0f;

					c_hue = 0.125f;
					c_saturation = 0.75f;
					c_value = 0.85f;

					c_spread = 0.04f;

					refire = 1.0f;

					score_value = 200;

					hp = 100;

					reflector = true;
					shield = true;

					exp_modifier = 1.75f;

					break;
				}
				case EnemyType.BURNER:
				{
					texture_index = 28;

					scale.x = 26.0f;
					scale.y = 26.0f;

					c_hue = 0.075f;
					c_saturation = 0.75f;
					c_value = 0.85f;

					c_spread = 0.06f;

					hp = 60;
					exp_modifier = 1.75f;

					score_value = 300;

					refire = UnityEngine.Random.Range(50f, 100f);
					// First beam lasts one second; after that, MaybeFire picks 1.2 to 1.6 seconds.
					fire_time = 1.0f;

					break;
				}
				case EnemyType.MEGAREFLECTOR:
				{
					texture_index = 34;

					scale.x = 50.0f;
					scale.y = 50.0f;
					size = 54.0f;

					c_hue = 0.1f;
					c_saturation = 0.7f;
					c_value = 0.8f;

					c_spread = 0.04f;

					refire = 1.0f;

					score_value = 2000;

					hp = 550;

					reflector = true;
					shield = true;

					mega = true;

					exp_modifier = 1.75f;

					orb_count = 4;

					break;
				}
				case EnemyType.MEGABURNER:
				{
					texture_index = 32;

					scale.x = 50.0f;
					scale.y = 50.0f;
					size = 54.0f;

					c_hue = 0.975f;
					c_saturation = 0.7f;
					c_value = 0.85f;

					c_spread = 0.04f;

					mega = true;

					hp = 800;
					exp_modifier = 1.5f;

					score_value = 1500;

					orb_count = 4;

					refire = UnityEngine.Random.Range(50f, 150f);
					fire_time = 1.0f;

					break;
				}
				case EnemyType.MEGADRONE:
				{
					texture_index = 33;

					scale.x = 50.0f;
					scale.y = 50.0f;
					size = 54.0f;

					c_hue = 0.05f;
					c_saturation = 0.75f;
					c_value = 0.85f;

					c_spread = 0.04f;

					refire = UnityEngine.Random.Range(50f, 250f);

					exp_modifier = 1.5f;

					score_value = 1200;

					mega = true;

					hp = 750;

					orb_count = 3;

					refire = UnityEngine.Random.Range(50f, 100f);

					break;
				}
				case EnemyType.MEGASHIELD:
				{
					texture_index = 35;

					scale.x = 50.0f;
					scale.y = 50.0f;
					size = 54.0f;

					c_hue = 0.275f;
					c_saturation = 0.7f;
					c_value = 0.75f;

					c_spread = 0.05f;

					mega = true;

					hp = 850;

					score_value = 2000;
					exp_modifier = 1.25f;

					orb_count = 4;

					refire = 1.0f;

					break;
				}
				case EnemyType.SUPERVISOR:
				{
					texture_index = 42;

					scale.x = 25.0f;
					scale.y = 25.0f;

					c_hue = 0.275f;
					c_saturation = 0.75f;
					c_value = 0.8f;

					c_spread = 0.07f;

					hp = 70;
					score_value = 300;
					exp_modifier = 2f;

					refire = 1.0f;

					break;
				}
				case EnemyType.MINE:
				{
					texture_index = 38;

					scale.x = 26.0f;
					scale.y = 26.0f;

					c_hue = 0.135f;
					c_saturation = 0.7f;
					c_value = 0.85f;

					c_spread = 0.04f;

					hp = 75;

					score_value = 250;

					exp_modifier = 2f;

					break;
				}
				case EnemyType.SPREAD:
				{
					texture_index = 41;

					scale.x = 26.0f;
					scale.y = 26.0f;

					c_hue = 0.8f;
					c_saturation = 0.75f;
					c_value = 0.8f;

					c_spread = 0.04f;

					hp = 80;

					score_value = 500;

					exp_modifier = 1.75f;

					refire = UnityEngine.Random.Range(50f, 300f);
					alternate = false;

					break;
				}
				case EnemyType.SPRAY:
				{
					texture_index = 40;

					scale.x = 26.0f;
					scale.y = 26.0f;

					c_hue = 0.035f;
					c_saturation = 0.7f;
					c_value = 0.85f;

					c_spread = 0.06f;

					hp = 110;

					score_value = 200;

					exp_modifier = 1.5f;

					refire = 100.0f;

					alternate = false;

					break;
				}
				case EnemyType.MEGAX:
				{
					texture_index = 37;

					scale.x = 50.0f;
					scale.y = 50.0f;
					size = 54.0f;

					c_hue = 0.1f;
					c_saturation = 0.75f;
					c_value = 0.8f;

					c_spread = 0.04f;

					retaliate = false;

					refire = UnityEngine.Random.Range(20.0f, 40.0f);

					exp_modifier = 1.5f;

					score_value = 1500;

					mega = true;

					hp = 900;

					orb_count = 3;

					break;
				}
				case EnemyType.MEGABLOCKER:
				{
					texture_index = 30;

					scale.x = 50.0f;
					scale.y = 50.0f;
					size = 54.0f;

					c_hue = 0.9f;
					c_saturation = 0.7f;
					c_value = 0.85f;

					c_spread = 0.04f;

					exp_modifier = 1.5f;

					score_value = 1200;

					mega = true;

					hp = 800;

					orb_count = 3;

					refire = 1.0f;

					break;
				}
				case EnemyType.MEGASPINNER:
				{
					texture_index = 36;

					scale.x = 50.0f;
					scale.y = 50.0f;
					size = 54.0f;

					c_hue = 0.7f;
					c_saturation = 0.65f;
					c_value = 1.0f;

					c_spread = 0.04f;

					exp_modifier = 1.5f;

					score_value = 2500;

					mega = true;

					hp = 700;

					orb_count = 4;

					refire = UnityEngine.Random.Range(20f, 40f);

					break;
				}
				case EnemyType.MEGABOMBER:
				{
					texture_index = 31;

					scale.x = 50.0f;
					scale.y = 50.0f;
					size = 54.0f;

					c_hue = 0f;
					c_saturation = 0.7f;
					c_value = 0.9f;

					c_spread = 0.06f;

					refire = UnityEngine.Random.Range(50f, 80f);

					exp_modifier = 1.5f;

					score_value = 1500;

					mega = true;

					hp = 900;

					orb_count = 3;

					fire_time = 0.0f;
					refire = UnityEngine.Random.Range(25f, 50f);
					// These three lines set refire and fire_time in turn, and the last value set
					// is the one that stays.
					fire_time = UnityEngine.Random.Range(6f, 12f);

					break;
				}
				case EnemyType.UFO1:
				{
					texture_index = 43;

					scale.x = 40.0f;
					scale.y = 40.0f;

					c_hue = 0.05f;
					c_saturation = 0.7f;
					c_value = 0.85f;

					c_spread = 0.05f;

					flipped = false;

					// UFO health grows by 5 for each of player 0's upgrade_points; with 10 points
					// it starts at 100, before the multipliers applied after the switch.
					hp = 50 + 5 * game.player_manager.player[0].upgrade_points;

					score_value = 500;

					exp_modifier = 2.5f;

					orb_count = 0;

					size = 30.0f;

					locked = false;

					// A UFO spawned left of screen centre travels right and one spawned right of
					// it travels left, at 7 units per frame ratio or 9.8 in hyper mode.
					if (position.x < CrossfireGame.SCREEN_CENTER.x)
					{
						movement.x = 7f * (game.hyper_mode ? 1.4f : 1.0f);
						flipped = false;
					}
					else
					{
						movement.x = -7f * (game.hyper_mode ? 1.4f : 1.0f);
						flipped = true;
					}

					refire = UnityEngine.Random.Range(10f, 20f);

					break;
				}
				case EnemyType.UFO2:
				{
					texture_index = 44;

					scale.x = 40.0f;
					scale.y = 40.0f;

					c_hue = 0.125f;
					c_saturation = 0.8f;
					c_value = 0.85f;

					c_spread = 0.04f;

					flipped = false;

					hp = 75 + 5 * game.player_manager.player[0].upgrade_points;

					score_value = 500;

					exp_modifier = 2.5f;

					orb_count = 0;

					size = 30.0f;

					locked = false;

					// UFO2 sets flipped the opposite way to UFO1 for the same direction of travel.
					if (position.x < CrossfireGame.SCREEN_CENTER.x)
					{
						movement.x = 6f * (game.hyper_mode ? 1.4f : 1.0f);
						flipped = true;
					}
					else
					{
						movement.x = -6f * (game.hyper_mode ? 1.4f : 1.0f);
						flipped = false;
					}

					refire = UnityEngine.Random.Range(10f, 20f);
					break;
				}
			}

			// Computes c_offset once so the first frame already has a hue shift.
			UpdateColor();

			// UFOs stay out of the grid. A mega enemy claims the cells to its right, below, and
			// below-right, so the caller must leave row + 1 and column + 1 in range.
			if (type != EnemyType.UFO1 && type != EnemyType.UFO2)
			{
				game.row_manager.row_enemy[row, column] = enemy_num;

				if (mega)
				{
					game.row_manager.row_enemy[row + 1, column] = enemy_num;
					game.row_manager.row_enemy[row + 1, column + 1] = enemy_num;
					game.row_manager.row_enemy[row, column + 1] = enemy_num;
				}
			}

			// Both multipliers apply after the switch: a DRONE's 40 becomes 48 in the final wave
			// and is then scaled by the world modifier.
			if (game.FinalWave())
			{
				hp *= 1.2f;
			}

			hp *= game.GetEnemyHPWorldMod();
			
			if (spawn_effects)
			{
				if (mega)
				{
					// Moves the spawn point by the same 29-unit offset Update adds for locked mega
					// enemies, so the effects start at the centre of the 2x2 block.
					position += Vector2.one * 29.0f;

					if (game.sound_mega_spawn < 1)
					{
						game.sound_mega_spawn++;

						game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_SPAWN, position);
					}

					Vector2 streak_scale = Vector2.up * 45.0f;
					streak_scale.x += 4.0f;
					
					Vector2 streak_growth = Vector2.zero;
					streak_growth.x = -0.04f;
					streak_growth.y = -1.0f;

					// Two streak bursts aimed along THREE_HALVES_PI and HALF_PI; slow_frametime
					// lowers the streak count.
					game.particle_manager.CreateParticleStreaks(9, position, 30, 40, game.slow_frametime ? 4 : 6, CrossfireGame.THREE_HALVES_PI, streak_scale, streak_growth, 0.5f, 1.5f, 0.005f, c_hue - 0.08f, c_hue + 0.08f, 0.8f, 1.5f, 1.2f, 1.6f);
					game.particle_manager.CreateParticleStreaks(9, position, 30, 40, game.slow_frametime ? 4 : 6, CrossfireGame.HALF_PI, streak_scale, streak_growth, 0.5f, 1.5f, 0.005f, c_hue - 0.08f, c_hue + 0.08f, 0.8f, 1.5f, 1.2f, 1.6f);
				}
				else
				{
					// The UFO spawn cue is not limited by a counter, unlike the grid-enemy spawn
					// cue.
					if (type == EnemyType.UFO1 || type == EnemyType.UFO2)
					{
						game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_SPAWN_UFO, position);
					}
					else if (game.sound_spawn < 1)
					{
						game.sound_spawn++;

						game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_SPAWN, position);
					}

					Vector2 streak_scale = Vector2.up * 40.0f;
					streak_scale.x += 3.5f;

					Vector2 streak_growth = Vector2.zero;
					streak_growth.x = -0.04f;
					streak_growth.y = -1.0f;

					game.particle_manager.CreateParticleStreaks(9, position, 15, 20, game.slow_frametime ? 2 : 4, CrossfireGame.THREE_HALVES_PI, streak_scale, streak_growth, 0.5f, 1.0f, 0.005f, c_hue - 0.08f, c_hue + 0.08f, 0.8f, 1.5f, 1.5f, 2.0f);
					game.particle_manager.CreateParticleStreaks(9, position, 15, 20, game.slow_frametime ? 2 : 4, CrossfireGame.HALF_PI, streak_scale, streak_growth, 0.5f, 1.0f, 0.005f, c_hue - 0.08f, c_hue + 0.08f, 0.8f, 1.5f, 1.5f, 2.0f);
				}
			}
		}

		/// <summary>
		/// Advances the hue phase by 2 radians per second of FRAMETIME_ACTUAL and wraps it at
		/// TWO_PI. c_offset is its sine times c_spread, so a spread of 0.06 moves the hue between
		/// -0.06 and +0.06.
		/// </summary>
		public void UpdateColor()
		{
			c_hue_pulse += CrossfireGame.FRAMETIME_ACTUAL * 2.0f;
			c_hue_pulse %= CrossfireGame.TWO_PI;

			c_offset = Mathf.Sin(c_hue_pulse + c_hue_offset) * c_spread;
		}

		/// <summary>
		/// Removes the enemy. The alive check makes repeat calls do nothing, so num_enemies drops
		/// once per life. quick skips achievements, score, orbs and death shots and only plays a
		/// small explosion; MaybeMove uses it for UFOs that leave the screen.
		/// </summary>
		public void Destroy(bool quick)
		{
			if (alive)
			{
				alive = false;

				game.enemy_manager.num_enemies--;

				// Grid cells are only cleared for an enemy that has a non-negative row and column;
				// a mega enemy clears all four of its cells.
				if (row > -1 && column > -1)
				{
					game.row_manager.row_enemy[row, column] = -1;

					if (mega)
					{
						game.row_manager.row_enemy[row + 1, column] = -1;
						game.row_manager.row_enemy[row + 1, column + 1] = -1;
						game.row_manager.row_enemy[row, column + 1] = -1;
					}
				}

				if (!quick)
				{
					game.achievements.AchieveAdd(CrossfireAchievements.ACH_KILL);
					game.achievements.AchieveVariety(CrossfireAchievements.ACH_VARIETY_TYPE, (int)type);

					// Kills made while game.time_bomb is positive add to a running count that is
					// reported as a maximum.
					if (game.time_bomb > 0)
					{
						game.ach_slowdown_kills += 1;
						game.achievements.AchieveMax(CrossfireAchievements.ACH_KILLS_SLOWDOWN, game.ach_slowdown_kills);
					}

					// Specific types are checked before the general mega case, so MEGASHIELD and
					// MEGABLOCKER get their own cues. Small enemies share a cue that is limited by
					// a counter.
					if (type == EnemyType.UFO1 || type == EnemyType.UFO2)
					{
						game.audio.PlayCue((int)CROSSFIRE_SOUNDS.BOSS_UFO_DESTROY, position);
					}
					else if (type == EnemyType.SUPERVISOR)
					{
						game.audio.PlayCue((int)CROSSFIRE_SOUNDS.BOSS_SUPERVISOR_KILL, position);
					}
					else if (type == EnemyType.MINE)
					{
						game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_SMALL_EXPLODE_MINE, position);
					}
					else if(type == EnemyType.MEGASHIELD)
					{
						game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_SMALL_EXPLODE_TRIPLE, position);
					}
					else if (type == EnemyType.MEGABLOCKER)
					{
						game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_SMALL_EXPLODE_SPREAD, position);
					}
					else if (mega)
					{
						game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_SMALL_EXPLODE3, position);
					}
					else
					{
						if (game.sound_small_explode < 1)
						{
							game.sound_small_explode++;

							game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_SMALL_EXPLODE1, position);
						}
					}
						
					game.AddScore(score_value * (game.unlocks.unlock_complete[4] ? 2 : 1));

					// Several orbs are spaced evenly on a circle of radius 10 from a random start
					// angle; with orb_count 4 they are 90 degrees apart.
					if (orb_count == 1)
					{
						game.item_manager.CreateItem(position, ItemType.ORB, -1, -1);
					}
					else if (orb_count > 1)
					{
						Vector2 orb_offset = Vector2.zero;
						float orb_base_angle = UnityEngine.Random.Range(0, CrossfireGame.TWO_PI);

						for (int i = 0; i < orb_count; i++)
						{
							orb_offset = 10 * game.AngleToVector(orb_base_angle + i * (CrossfireGame.TWO_PI / orb_count));

							game.item_manager.CreateItem(position + orb_offset, ItemType.ORB, -1, -1);
						}
					}

					// The spark streak starts wide and flat; a scale of 26 gives (41.6, 10.4).
					Vector2 scale_in = scale;
					scale_in.x *= 1.6f;
					scale_in.y *= 0.4f;

					Vector2 scale_out = Vector2.right * 1.6f + Vector2.up * 0.4f;

					game.particle_manager.CreateParticlePulse(ParticleType.SPARK_STREAK, position, Vector2.zero, 0.0f, 0.0f, 0.0f, 0.0f, scale_in, scale_out, c_hue - 0.1f, c_hue + 0.1f, 0.7f, 1.2f, 1.3f);

					if (mega)
					{
						scale_in = Vector2.right * 3.5f + Vector2.up * 50.0f;
						scale_out = Vector2.right * -0.04f + Vector2.up * -0.8f;

						// With rainbow_explode set, colours come from game.NextRainbowCycle()
						// instead of a range around c_hue.
						if (game.rainbow_explode)
						{
							game.particle_manager.CreateRainbowBurst(ParticleType.BLOCK_2, position, EnemyManager.EXP_PARTICLES2, 7.5f, 8.5f, 0.009f, scale_in, scale_out, game.NextRainbowCycle(), 0.8f, 1f, 0.2f, 0.25f);
							game.particle_manager.CreateRainbowBurst(23, position, EnemyManager.EXP_PARTICLES2, 3.0f, 4.5f, 0.0065f, scale_in, scale_out * 0.6f, game.NextRainbowCycle(), 0.9f, 1f, 0.2f, 0.25f);

							game.particle_manager.CreateRainbowDotPulse(ParticleType.CIRCLE_FADE, position, EnemyManager.EXP_PARTICLES2, 0.1f, 2.5f, 0.002f, Vector2.one * 7.0f, -0.035f, -0.05f, game.NextRainbowCycle(), 0.8f, 1f, 0.2f, 0.25f);
							game.particle_manager.CreateRainbowDotPulse(ParticleType.CIRCLE_FADE, position, EnemyManager.EXP_PARTICLES3, 2.0f, 2.5f, 0.005f, Vector2.one * 7.5f, -0.035f, -0.05f, game.NextRainbowCycle(), 0.6f, 1f, 0.2f, 0.25f);
						}
						else
						{
							game.particle_manager.CreatePulseBurst(ParticleType.BLOCK_2, position, EnemyManager.EXP_PARTICLES2, 4.5f, 8.5f, 0.009f, scale_in, scale_out, c_hue - 0.1f, c_hue + 0.1f, 0.8f, 1f, 0.2f, 0.25f);
							game.particle_manager.CreatePulseBurst(23, position, EnemyManager.EXP_PARTICLES2, 2.5f, 4.0f, 0.0065f, scale_in, scale_out * 0.5f, c_hue - 0.1f, c_hue + 0.1f, 0.9f, 1f, 0.2f, 0.25f);

							game.particle_manager.CreateDotPulse(ParticleType.CIRCLE_FADE, position, EnemyManager.EXP_PARTICLES2, 0.1f, 2.5f, 0.002f, Vector2.one * 7, -0.035f, -0.05f, c_hue - 0.1f, c_hue + 0.1f, 0.8f, 1f, 0.2f, 0.25f);
							game.particle_manager.CreateDotPulse(ParticleType.CIRCLE_FADE, position, EnemyManager.EXP_PARTICLES3, 2.0f, 2.5f, 0.005f, Vector2.one * 7.5f, -0.035f, -0.05f, c_hue - 0.1f, c_hue + 0.1f, 0.6f, 1f, 0.2f, 0.25f);
						}

						game.particle_manager.CreateParticleStreaks(ParticleType.BLOCK_2, position, 20f, 25f, EnemyManager.EXP_PARTICLES1, CrossfireGame.HALF_PI, scale_in, scale_out * 0.8f, 3f, 15f, 0.015f, c_hue - 0.1f, c_hue + 0.1f, 0.8f, 0.9f, 0.2f, 0.25f);
						game.particle_manager.CreateParticleStreaks(ParticleType.BLOCK_2, position, 20f, 25f, EnemyManager.EXP_PARTICLES1, CrossfireGame.THREE_HALVES_PI, scale_in, scale_out * 0.8f, 3f, 15f, 0.015f, c_hue - 0.1f, c_hue + 0.1f, 0.8f, 0.9f, 0.2f, 0.25f);
					
						game.particle_manager.CreateParticlePulse(50, position, Vector2.zero, 0.0f, 0.0f, 0.0f, -0.0f, scale * 0.7f, Vector2.one * 0.8f, c_hue - 0.1f, c_hue + 0.1f, 0.85f, 1.2f, 1.2f);
						game.particle_manager.CreateParticlePulse(50, position, Vector2.zero, 0.0f, 0.0f, 0.0f, 0.0f, scale * 0.8f, Vector2.one * 1.2f, c_hue - 0.1f, c_hue + 0.1f, 0.8f, 1.3f, 1.25f);

						// The third pulse is left out under slow_frametime to cut the particle
						// count.
						if (!game.slow_frametime)
						{
							game.particle_manager.CreateParticlePulse(50, position, Vector2.zero, 0.0f, 0.0f, 0.0f, 0.0f, scale * 0.9f, Vector2.one * 1.6f, c_hue - 0.1f, c_hue + 0.1f, 0.75f, 1.4f, 1.3f);
						}

						game.camera.PlayShake(CameraShakeType.ENEMY_DESTROY, 1f);
					}
					else
					{
						Vector2 burst_scale_in = Vector2.right * 3.0f + Vector2.up * 50.0f;
						Vector2 burst_scale_out = Vector2.right * -0.04f + Vector2.up * -1.0f;

						if (game.rainbow_explode)
						{
							game.particle_manager.CreateRainbowBurst(ParticleType.BLOCK_2, position, EnemyManager.EXP_PARTICLES1, 3.0f, 4.5f, 0.006f, burst_scale_in, burst_scale_out * 0.7f, game.NextRainbowCycle(), 0.9f, 0.8f, 0.25f, 0.35f);
							game.particle_manager.CreateRainbowDotPulse(ParticleType.CIRCLE_FADE, position, EnemyManager.EXP_PARTICLES1, 0.5f, 2.5f, 0.005f, Vector2.one * 7.0f, -0.04f, -0.06f, game.NextRainbowCycle(), 0.9f, 0.8f, 0.25f, 0.35f);
						}
						else
						{
							game.particle_manager.CreatePulseBurst(23, position, EnemyManager.EXP_PARTICLES1, 3.0f, 4.5f, 0.006f, burst_scale_in, burst_scale_out * 0.7f, c_hue - 0.1f, c_hue + 0.1f, 0.9f, 0.8f, 0.25f, 0.35f);
							game.particle_manager.CreateDotPulse(ParticleType.CIRCLE_FADE, position, EnemyManager.EXP_PARTICLES1, 0.5f, 2.5f, 0.005f, Vector2.one * 7.0f, -0.04f, -0.06f, c_hue - 0.1f, c_hue + 0.1f, 0.7f, 1f, 0.2f, 0.3f);
						}

						game.particle_manager.CreateParticleStreaks(ParticleType.BLOCK_2, position, 20f, 15f, EnemyManager.EXP_PARTICLES2 / 2, CrossfireGame.HALF_PI, burst_scale_in, burst_scale_out, 3f, 10f, 0.015f, c_hue - 0.1f, c_hue + 0.1f, 0.8f, 0.9f, 0.2f, 0.25f);
						game.particle_manager.CreateParticleStreaks(ParticleType.BLOCK_2, position, 20f, 15f, EnemyManager.EXP_PARTICLES2 / 2, CrossfireGame.THREE_HALVES_PI, burst_scale_in, burst_scale_out, 3f, 10f, 0.015f, c_hue - 0.1f, c_hue + 0.1f, 0.8f, 0.9f, 0.2f, 0.25f);

						game.particle_manager.CreateParticlePulse(49, position, Vector2.zero, 0.0f, 0.0f, 0.0f, 0.0f, scale_in * 0.9f, scale_out, c_hue - 0.1f, c_hue + 0.1f, 0.8f, 1.1f, 1.2f);
						
						if (!game.slow_frametime)
						{
							if (game.rainbow_explode)
							{
								game.particle_manager.CreateRainbowBurst(23, position, EnemyManager.EXP_PARTICLES2 / 2, 5.0f, 7.5f, 0.007f, burst_scale_in, burst_scale_out, game.NextRainbowCycle(), 0.7f, 0.9f, 0.2f, 0.25f);
							}
							else
							{
								game.particle_manager.CreatePulseBurst(23, position, EnemyManager.EXP_PARTICLES2 / 2, 5.0f, 7.5f, 0.007f, burst_scale_in, burst_scale_out, c_hue - 0.1f, c_hue + 0.1f, 0.7f, 0.9f, 0.2f, 0.25f);
							}

							game.particle_manager.CreateParticlePulse(49, position, Vector2.zero, 0.0f, 0.0f, 0.0f, 0.0f, scale_in * 1.2f, scale_out * 1.5f, c_hue - 0.1f, c_hue + 0.1f, 0.85f, 1f, 1f);
						}
					}

					// MINE death fan: 4 + difficulty shots, PI/8 apart, from a random start in [0,
					// PI/4]. At difficulty 1 there are 5 shots, and the start moves by +5PI/8 when
					// alternate is false or by -3PI/8 when it is true. alternate holds the flip
					// side of the killing hit.
					if (type == EnemyType.MINE)
					{
						float start_rot = UnityEngine.Random.Range(0, CrossfireGame.PI / 4);

						if (!alternate)
						{
							start_rot += CrossfireGame.HALF_PI + (3 - game.difficulty) * (Mathf.PI / 4.0f) * 0.25f;
						}
						else
						{
							start_rot -= CrossfireGame.HALF_PI - (3 - game.difficulty) * (Mathf.PI / 4.0f) * 0.25f;
						}

						for (int i = 0; i < (4 + game.difficulty); i++)
						{
							game.projectile_manager.CreateEnemyProjectile(position, start_rot + (i * 0.5f * (CrossfireGame.PI / 4)), true, 3.5f, c_hue, c_spread, c_saturation, -0.05f);
						}
					}
					
					// Same fan as MINE, but each step fires two jittered shots at speeds 3 and 5.
					if (type == EnemyType.MEGABLOCKER)
					{
						float start_rot = UnityEngine.Random.Range(0, CrossfireGame.PI / 4);

						if (!alternate)
						{
							start_rot += CrossfireGame.HALF_PI + (3 - game.difficulty) * (Mathf.PI / 4.0f) * 0.25f;
						}
						else
						{
							start_rot -= CrossfireGame.HALF_PI - (3 - game.difficulty) * (Mathf.PI / 4.0f) * 0.25f;
						}

						for (int i = 0; i < (4 + game.difficulty); i++)
						{
							game.projectile_manager.CreateEnemyProjectile(position, start_rot + (i * 0.5f * (CrossfireGame.PI / 4)) + UnityEngine.Random.Range(-0.2f, 0.2f), true, 3, c_hue, c_spread, c_saturation, -0.05f);
							game.projectile_manager.CreateEnemyProjectile(position, start_rot + (i * 0.5f * (CrossfireGame.PI / 4)) + UnityEngine.Random.Range(-0.2f, 0.2f), true, 5, c_hue, c_spread, c_saturation, -0.1f);
						}
					}
					else if (type == EnemyType.UFO1 || type == EnemyType.UFO2)
					{
						// A UFO killed over the player's area sets ufo_spawn_wave, and spawns a
						// random powerup if none are currently present.
						if (game.InPlayerArea(position.x))
						{
							game.spawn_manager.ufo_spawn_wave = true;

							if (game.item_manager.CurrentPowerups() == 0)
							{
								game.SpawnRandomPowerup(position);
							}
						}
					}
				}
				else
				{
					// Quick removal: a limited cue and a lighter set of particles, with no score
					// or shots.
					if (game.sound_small_explode < 1)
					{
						game.sound_small_explode++;

						game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_SMALL_EXPLODE4, position);
					}

					Vector2 scale_in = scale;
					scale_in.x *= 1.6f;
					scale_in.y *= 0.4f;

					Vector2 scale_out = Vector2.right * 1.6f + Vector2.up * 0.4f;

					game.particle_manager.CreateParticlePulse(ParticleType.SPARK_STREAK, position, Vector2.zero, 0.0f, 0.0f, 0.0f, 0.0f, scale_in, scale_out, c_hue - 0.1f, c_hue + 0.1f, 0.7f, 1.2f, 1.3f);
					
					if (mega)
					{
						game.particle_manager.CreateParticlePulse(50, position, Vector2.zero, 0.0f, 0.0f, 0.0f, -0.0f, scale * 0.7f, Vector2.one * 0.8f, c_hue - 0.1f, c_hue + 0.1f, 0.85f, 1.2f, 1.2f);
						game.particle_manager.CreateParticlePulse(50, position, Vector2.zero, 0.0f, 0.0f, 0.0f, 0.0f, scale * 0.8f, Vector2.one * 1.2f, c_hue - 0.1f, c_hue + 0.1f, 0.8f, 1.3f, 1.25f);
						game.particle_manager.CreateParticlePulse(50, position, Vector2.zero, 0.0f, 0.0f, 0.0f, 0.0f, scale * 0.9f, Vector2.one * 1.6f, c_hue - 0.1f, c_hue + 0.1f, 0.75f, 1.4f, 1.3f);

						game.particle_manager.CreateDotPulse(ParticleType.CIRCLE_FADE, position, EnemyManager.EXP_PARTICLES3, 0.1f, 2.5f, 0.002f, Vector2.one * 7, -0.035f, -0.05f, c_hue - 0.1f, c_hue + 0.1f, 0.8f, 1f, 0.2f, 0.25f);
						game.particle_manager.CreateDotPulse(ParticleType.CIRCLE_FADE, position, EnemyManager.EXP_PARTICLES3, 2.0f, 2.5f, 0.005f, Vector2.one * 7.5f, -0.035f, -0.05f, c_hue - 0.1f, c_hue + 0.1f, 0.6f, 1f, 0.2f, 0.25f);

						game.camera.PlayShake(CameraShakeType.ENEMY_DESTROY, 1f);
					}
					else
					{
						game.particle_manager.CreateParticlePulse(49, position, Vector2.zero, 0.0f, 0.0f, 0.0f, 0.0f, scale_in * 0.9f, scale_out, c_hue - 0.1f, c_hue + 0.1f, 0.8f, 1.1f, 1.2f);
						game.particle_manager.CreateParticlePulse(49, position, Vector2.zero, 0.0f, 0.0f, 0.0f, 0.0f, scale_in * 1.2f, scale_out * 1.5f, c_hue - 0.1f, c_hue + 0.1f, 0.85f, 1f, 1f);
					
						game.particle_manager.CreateDotPulse(ParticleType.CIRCLE_FADE, position, EnemyManager.EXP_PARTICLES2, 0.5f, 2.5f, 0.005f, Vector2.one * 7.0f, -0.04f, -0.06f, c_hue - 0.1f, c_hue + 0.1f, 0.7f, 1f, 0.2f, 0.3f);
					}
				}
			}
		}

		/// <summary>
		/// Runs once per frame. The fade logic carries out flips: fade_in false with a positive
		/// flip_delay waits that many seconds, then plays the flip cue. Alpha then drops by 0.12
		/// per frame ratio (0.06 if not flipping), which takes about 9 frames from 1 at ratio 1. At
		/// zero, flipped toggles and the enemy fades back in.
		/// </summary>
		public void Update()
		{
			if (fade_in)
			{
				if (alpha < 1.0f)
				{
					alpha = Mathf.Min(alpha + (flipping ? 0.12f : 0.06f) * CrossfireGame.FRAMETIME_RATIO, 1.0f);
				}
			}
			else
			{
				if (alpha > 0.0f)
				{
					if (flip_delay <= 0.0f)
					{
						alpha = Mathf.Max(alpha - (flipping ? 0.12f : 0.06f) * CrossfireGame.FRAMETIME_RATIO, 0.0f);

						if (alpha <= 0.0f)
						{
							fade_in = true;

							if (flipping)
							{
								flipped = !flipped;

								flipping = false;

								// After a flip MEGABURNER waits at least 30 refire units before
								// its beam restarts.
								if (type == EnemyType.MEGABURNER && refire < 30)
								{
									refire = 30;
								}
							}
						}
					}
					else if (flip_delay > 0.0f)
					{
						flip_delay = Mathf.Max(flip_delay - CrossfireGame.FRAMETIME_ACTUAL, 0.0f);

						if (flip_delay <= 0.0f)
						{
							if (game.sound_flip < 1)
							{
								game.sound_flip++;

								game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_SUPER_FLIP, position);
							}
						}
					}
				}
			}

			if (locked)
			{
				// Locked enemies copy their cell position every frame, so grid movement carries
				// them along.
				position = game.row_manager.CalculatePosition(row, column);

				if (mega)
				{
					position += Vector2.one * 29.0f;
				}
			}
			else
			{
				MaybeMove();
			}

			if (alpha > 0.99f && alive)
			{
				MaybeFire();
			}

			pulse_out = 0.5f + 0.5f * Mathf.Sin(game.pulse + pulse_offset);

			flash = Mathf.Max(flash - CrossfireGame.FRAMETIME_ACTUAL * 1.5f, 0.0f);

			UpdateColor();

			// Facing comes only from flipped, except MEGASPINNER, which turns 0.002 radians per
			// frame ratio scaled by the row accelerator.
			if (type != EnemyType.MEGASPINNER)
			{
				if (flipped)
				{
					rotation = 0f;
				}
				else
				{
					rotation = CrossfireGame.PI;
				}
			}
			else
			{
				rotation = (rotation + 0.002f * game.row_manager.accelerator * CrossfireGame.FRAMETIME_RATIO) % CrossfireGame.TWO_PI;
			}

			if (super && type != EnemyType.SUPERVISOR)
			{
				// Steps are per frame and not scaled by frame ratio.
				super_fade = Mathf.Min(1.0f, super_fade + 0.08f);
			}
			else
			{
				super_fade = Mathf.Max(0.0f, super_fade - 0.06f);
			}
		}

		/// <summary>
		/// Counts refire down and runs the type's attack when it reaches zero. A locked enemy
		/// counts down by accelerator times frame ratio, times 1.2 in hyper mode: accelerator 2 in
		/// hyper mode takes 2.4 per frame, so 100 lasts about 42 frames. Unlocked UFOs cap the
		/// accelerator at 1. A type with no case here stays at zero.
		/// </summary>
		public void MaybeFire()
		{
			if (locked)
			{
				refire = Mathf.Max(0, refire - (1f * game.row_manager.accelerator * (game.hyper_mode ? 1.5f * 0.80f : 1.0f) * CrossfireGame.FRAMETIME_RATIO));
			}
			else
			{
				refire = Mathf.Max(0, refire - (1f * Mathf.Min(1f, game.row_manager.accelerator) * CrossfireGame.FRAMETIME_RATIO));
			}

			if (refire <= 0.0f)
			{
				switch (type)
				{
					case EnemyType.MEGADRONE:
					{
						// Shots leave from 45 units toward the side the enemy faces.
						Vector2 vertex = Vector2.up * (flipped ? -45f : 45f);
						
						game.projectile_manager.CreateEnemyProjectile(position + vertex, rotation, false, 4.75f, c_hue, c_spread, c_saturation, 0.1f);
						game.projectile_manager.CreateEnemyProjectile(position + vertex, rotation + 0.22f, false, 4.75f, c_hue, c_spread, c_saturation, 0.1f);
						game.projectile_manager.CreateEnemyProjectile(position + vertex, rotation - 0.22f, false, 4.75f, c_hue, c_spread, c_saturation, 0.1f);

						refire = (UnityEngine.Random.Range(80f, 100f));
						break;
					}
					case EnemyType.MEGABOMBER:
					{
						Vector2 vertex = Vector2.up * (flipped ? -15f : 15f);
						
						// One random shot within PI/4 of facing per 15 to 20 refire units;
						// fire_time counts the shots left. When the burst runs out there is a 90
						// to 150 pause and a new burst of 15 to 20.
						game.projectile_manager.CreateEnemyProjectile(position + vertex, rotation + UnityEngine.Random.Range(-CrossfireGame.PI / 4, CrossfireGame.PI / 4), false, 3.5f, c_hue, c_spread, c_saturation, 0.1f);

						refire = (UnityEngine.Random.Range(15f, 20f));
						fire_time = Mathf.Max(0, fire_time - 1f);

						if (fire_time <= 0) {
							fire_time = UnityEngine.Random.Range(15f, 20f);
							refire = (UnityEngine.Random.Range(90f, 150f));
						}

						break;
					}
					case EnemyType.DRONE:
					{
						Vector2 vertex = Vector2.up * (flipped ? -20f : 20f);

						game.projectile_manager.CreateEnemyProjectile(position + vertex, rotation, false, 4.5f, c_hue, c_spread, c_saturation, -0.1f);

						refire = (UnityEngine.Random.Range(200f, 350f));

						break;
					}
					case EnemyType.BLASTER:
					{
						Vector2 vertex = Vector2.up * (flipped ? -20f : 20f);
						// Two shots from 10 units left and right, each turned slightly inward or
						// outward depending on facing.
						float rot_mod = flipped ? -0.04f : 0.04f;

						game.projectile_manager.CreateEnemyProjectile(position + vertex + Vector2.right * 10, rotation - rot_mod, false, 4f, c_hue, c_spread, c_saturation, 0.05f);
						game.projectile_manager.CreateEnemyProjectile(position + vertex - Vector2.right * 10, rotation + rot_mod, false, 4f, c_hue, c_spread, c_saturation, 0.05f);

						refire = (UnityEngine.Random.Range(80f, 120f));

						break;
					}
					case EnemyType.WARPER:
					{
						// Fires forward and backward at the same time, regardless of flipped.
						Vector2 vertex = Vector2.up * 15f;

						game.projectile_manager.CreateEnemyProjectile(position + vertex, rotation, false, 4f, c_hue + 0.1f, c_spread, c_saturation - 0.1f, 0.1f);
						game.projectile_manager.CreateEnemyProjectile(position - vertex, rotation + CrossfireGame.PI, false, 4f, c_hue + 0.1f, c_spread, c_saturation - 0.1f, 0.1f);

						refire = (UnityEngine.Random.Range(300f, 450f));

						break;
					}
					case EnemyType.MEGASPINNER:
					{
						// Shoots alternately from the front and back ends of its spinning axis, 50
						// units out.
						if (alternate)
						{
							Vector2 vertex = game.AngleToVector(rotation) * 50f;

							game.projectile_manager.CreateEnemyProjectile(position + vertex, rotation, false, 6f, c_hue, c_spread, c_saturation, 0.12f);
						}
						else
						{
							Vector2 vertex = game.AngleToVector(rotation) * -50f;

							game.projectile_manager.CreateEnemyProjectile(position + vertex, rotation + CrossfireGame.PI, false, 6f, c_hue, c_spread, c_saturation, 0.12f);
						}

						alternate = !alternate;

						refire = (UnityEngine.Random.Range(15f, 20f));

						break;
					}
					case EnemyType.SPREAD:
					{
						// Four shots at offsets of 0.18, 0.06, -0.06 and -0.18 radians toward the
						// closest player. Create sets alternate to false, so the first volley is
						// followed 20 to 30 units later by a second, then a 325 to 450 pause:
						// volleys come in pairs.
						if (ClosestPlayerUp())
						{
							for (int i = 0; i < 4; i++)
							{
								game.projectile_manager.CreateEnemyProjectile(position + Vector2.up * 10f, rotation + ((1.5f - i) * 0.12f), false, 4.75f, c_hue, c_spread, c_saturation, 0.1f);
							}
						}
						else
						{
							for (int i = 0; i < 4; i++)
							{
								game.projectile_manager.CreateEnemyProjectile(position - Vector2.up * 10f, rotation + CrossfireGame.PI + ((1.5f - i) * 0.12f), false, 4.75f, c_hue, c_spread, c_saturation, 0.1f);
							}
						}

						if (alternate)
						{
							refire = UnityEngine.Random.Range(325f, 450f);
						}
						else
						{
							refire = UnityEngine.Random.Range(20f, 30f);
						}

						alternate = !alternate;

						break;
					}
					case EnemyType.MEGAX:
					{
						// Four diagonal shots from the corners 40 units out, at one shared random
						// speed. Without retaliate, refire stays at zero and the check repeats
						// every frame.
						if (retaliate)
						{
							float shot_speed = UnityEngine.Random.Range(4f, 6.5f);

							game.projectile_manager.CreateEnemyProjectile(position - Vector2.right * 40f + Vector2.up * 40, rotation + CrossfireGame.HALF_PI * 0.5f, false, shot_speed, c_hue, c_spread, c_saturation, 0.1f);
							game.projectile_manager.CreateEnemyProjectile(position - Vector2.one * 40, rotation + CrossfireGame.PI - CrossfireGame.HALF_PI * 0.5f, false, shot_speed, c_hue, c_spread, c_saturation, 0.1f);

							game.projectile_manager.CreateEnemyProjectile(position + Vector2.one * 40, rotation - CrossfireGame.HALF_PI * 0.5f, false, shot_speed, c_hue, c_spread, c_saturation, 0.1f);
							game.projectile_manager.CreateEnemyProjectile(position + Vector2.right * 40f - Vector2.up * 40, rotation + CrossfireGame.PI + CrossfireGame.HALF_PI * 0.5f, false, shot_speed, c_hue, c_spread, c_saturation, 0.1f);

							refire = UnityEngine.Random.Range(15f, 20f);

							retaliate = false;
						}

						break;
					}
					case EnemyType.UFO1:
					{
						// Only shoots while over the player's area, but reloads either way.
						if (game.InPlayerArea(position.x))
						{
							game.projectile_manager.CreateEnemyProjectile(position, rotation, false, 4.5f, c_hue, c_spread, c_saturation, 0.1f);
						}

						refire = UnityEngine.Random.Range(25f, 35f);
						break;
					}
					case EnemyType.UFO2:
					{
						// Alternates firing from 30 units on either side along x.
						Vector2 vertex = Vector2.right * (flipped ? 30f : -30f);

						if (alternate)
						{
							game.projectile_manager.CreateEnemyProjectile(position + vertex, rotation + CrossfireGame.PI, false, 4.5f, c_hue, c_spread, c_saturation, 0.1f);
						}
						else
						{
							game.projectile_manager.CreateEnemyProjectile(position - vertex, rotation + CrossfireGame.PI, false, 4.5f, c_hue, c_spread, c_saturation, 0.1f);
						}

						alternate = !alternate;

						refire = UnityEngine.Random.Range(10f, 15f);
						break;
					}
					case EnemyType.MEGASHIELD:
					{
						// Keeps refire at zero so this case runs every frame; refire2 counts down
						// with the same formula as a locked refire and sets the real rate.
						refire = 0.0f;
						refire2 = Mathf.Max(0, refire2 - (1f * game.row_manager.accelerator * (game.hyper_mode ? 1.5f * 0.80f : 1.0f) * CrossfireGame.FRAMETIME_RATIO));

						if (refire2 <= 0)
						{
							if (ClosestPlayerUp())
							{
								Vector2 vertex = Vector2.up * 50;

								game.projectile_manager.CreateEnemyProjectile(position + vertex, rotation + 0.1f, false, 3.5f, c_hue, c_spread, c_saturation, 0.1f);
								game.projectile_manager.CreateEnemyProjectile(position + vertex, rotation - 0.1f, false, 3.5f, c_hue, c_spread, c_saturation, 0.1f);
							}
							else
							{
								Vector2 vertex = Vector2.up * -50;

								game.projectile_manager.CreateEnemyProjectile(position + vertex, rotation + CrossfireGame.PI + 0.1f, false, 3.5f, c_hue, c_spread, c_saturation, 0.1f);
								game.projectile_manager.CreateEnemyProjectile(position + vertex, rotation + CrossfireGame.PI - 0.1f, false, 3.5f, c_hue, c_spread, c_saturation, 0.1f);
							}

							refire2 = (UnityEngine.Random.Range(150f, 250f));
						}

						break;
					}
					case EnemyType.BURNER:
					{
						// The beam checks for collision each frame. refire is set to 0.1 so the
						// usual decrement brings it back to zero next frame, while fire_time
						// counts real seconds. When it runs out a new duration is drawn and refire
						// gets a long pause.
						BeamCollidePlayer(position, flipped, 25.0f);

						refire = 0.1f;
						fire_time = Mathf.Max(0, fire_time - CrossfireGame.FRAMETIME_ACTUAL);

						if (fire_time <= 0)
						{
							fire_time = UnityEngine.Random.Range(1.2f, 1.6f);
							refire = (UnityEngine.Random.Range(210f, 240f));
						}

						break;
					}
					case EnemyType.MEGABURNER:
					{
						BeamCollidePlayer(position, flipped, 32.0f);

						alternate = !alternate;

						refire = 0.1f;
						fire_time = Mathf.Max(0, fire_time - CrossfireGame.FRAMETIME_ACTUAL);

						if (fire_time <= 0)
						{
							fire_time = UnityEngine.Random.Range(1.8f, 2.5f);
							refire = UnityEngine.Random.Range(150f, 250f);
						}

						break;
					}
					case EnemyType.MEGABLOCKER:
					{
						// Decays at 2 per second; WarpReact sets it back to 1 when a warp is
						// blocked.
						fire_time = Mathf.Max(0f, fire_time - CrossfireGame.FRAMETIME_ACTUAL * 2);

						break;
					}
				}
			}
		}

		/// <summary>
		/// Only UFOs move: horizontally at movement.x scaled by the accelerator (capped at 1). They
		/// are quick-destroyed once x leaves 0 to 1280.
		/// </summary>
		public void MaybeMove()
		{
			switch (type)
			{
				case EnemyType.UFO1:
				case EnemyType.UFO2:
				{
					position.x += movement.x * Mathf.Min(1f, game.row_manager.accelerator) * CrossfireGame.FRAMETIME_RATIO;

					if (position.x < 0.0f || position.x > 1280.0f)
					{
						Destroy(true);
					}

					break;
				}
			}
		}

		/// <summary>
		/// Reaction to player p warping. A WARPER moves to a random open column in its row. A
		/// column is open when its cell is below zero or holds a dead enemy; the WARPER's own cell
		/// holds its live index, so it never picks itself.
		/// </summary>
		public void WarpReact(Player p)
		{
			switch (type)
			{
				case EnemyType.WARPER:
				{
					int open_count = 0;

					int occupant = 0;

					for (int i = 0; i < RowManager.COLUMNS; i++)
					{
						occupant = game.row_manager.row_enemy[row, i];

						if (occupant < 0 || !game.enemy_manager.enemy[occupant].alive)
						{
							dest_col[open_count] = i;

							open_count++;
						}
					}

					// Random.Range with int bounds excludes the upper bound; with no open column
					// the code breaks out before c is used.
					int c = UnityEngine.Random.Range(0, open_count);

					if (open_count == 0)
					{
						break;
					}

					// The grid moves to the new column, but position updates on the next Update,
					// so the afterimage and streaks below appear at the old spot. Halving refire
					// and resetting alpha makes it fade in and fire sooner.
					game.row_manager.row_enemy[row, column] = -1;

					column = dest_col[c];

					game.row_manager.row_enemy[row, column] = enemy_num;

					refire *= 0.5f;

					alpha = 0.0f;

					game.particle_manager.CreateParticlePulse(texture_index, position, Vector2.zero, 0.0f, 0.0f, rotation, 0.0f, scale * 1.13f, Vector2.zero, this.c_hue - 0.1f, this.c_hue + 0.1f, 1f, 0.8f, 3f);

					Vector2 streak_scale = Vector2.up * 35f;
					streak_scale.x += 3.0f;

					Vector2 streak_growth = Vector2.zero;
					streak_growth.x = -0.04f;
					streak_growth.y = -1.0f;

					game.particle_manager.CreateParticleStreaks(9, position, 20, 20, game.slow_frametime ? 2 : 3, CrossfireGame.HALF_PI, streak_scale, streak_growth, 1.5f, 3.5f, 0.005f, c_hue - 0.08f, c_hue + 0.08f, 0.8f, 1.5f, 1.5f, 2.5f);
					game.particle_manager.CreateParticleStreaks(9, position, 20, 20, game.slow_frametime ? 2 : 3, CrossfireGame.THREE_HALVES_PI, streak_scale, streak_growth, 1.5f, 3.5f, 0.005f, c_hue - 0.08f, c_hue + 0.08f, 0.8f, 1.5f, 1.5f, 2.5f);

					streak_scale.y = 45f;

					game.particle_manager.CreateParticleStreaks(9, position, 10, 20, (game.slow_frametime ? 1 : 3), CrossfireGame.HALF_PI, streak_scale, streak_growth, 0f, 0f, 0.005f, c_hue - 0.08f, c_hue + 0.08f, 0.8f, 1.5f, 1.5f, 2.0f);

					if (game.sound_warp < 1)
					{
						game.sound_warp++;
						game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_WARP, position);
					}

					break;
				}
				case EnemyType.MEGABLOCKER:
				{
					// A MEGABLOCKER blocks the warp if the player is within 45 + 3 × difficulty on
					// x (51 at difficulty 2). It reverses the player's flipped and sets
					// warp_blocked, and does this only while the player is not already blocked.
					if (Mathf.Abs(p.position.x - position.x) < (45f + game.difficulty * 3))
					{
						if (!p.warp_blocked)
						{
							p.flipped = !p.flipped;
					
							p.warp_blocked = true;
							p.warp_refire = 20.0f;

							game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_MEGABLOCKER_WARP_BLOCK, p.position);
							game.camera.PlayShake(CameraShakeType.WARP_FAIL, 1);
						}

						fire_time = 1f;
					}

					break;
				}
			}
		}

		/// <summary>
		/// True when the closest player is at a greater y; equal y counts as false.
		/// </summary>
		public bool ClosestPlayerUp()
		{
			if (game.ClosestPlayerPosition(position).y > position.y)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Called from outside; does nothing while a flip is running. Drones turn toward the
		/// closest player. SPRAY fires two jittered shots per call. MEGABURNER and BLASTER add
		/// FRAMETIME_RATIO / max(1, accelerator) per call and flip at 0.75: at accelerator 1 and
		/// ratio 1 the first call flips, at accelerator 2 the second.
		/// </summary>
		public void RowFlip()
		{
			if (!flipping)
			{
				switch (type)
				{
					case EnemyType.REFLECTOR:
					{
						break;
					}
					case EnemyType.BURNER:
					{
						break;
					}
					case EnemyType.MEGADRONE: case EnemyType.MEGAREFLECTOR: case EnemyType.DRONE:
					{
						FaceClosestPlayer();

						break;
					}
					case EnemyType.MEGABURNER: case EnemyType.BLASTER:
					{
						flip_counter += CrossfireGame.FRAMETIME_RATIO * (1.0f / Mathf.Max(1, game.row_manager.accelerator));

						if (flip_counter >= 0.75f)
						{
							flip_counter = 0.0f;
							flipping = true;

							fade_in = false;
							// Mirrors the column: 0 and 11 get no delay, while 5 and 6 wait 0.25
							// seconds.
							flip_delay = 0.05f * (column > 5 ? 11 - column : column);
						}

						break;
					}
					case EnemyType.SPRAY:
					{
						if (ClosestPlayerUp())
						{
							game.projectile_manager.CreateEnemyProjectile(position + Vector2.up * 15f, rotation + UnityEngine.Random.Range(0.1f, 0.5f), true, UnityEngine.Random.Range(2.8f, 3.0f), c_hue, c_spread, c_saturation, -0.07f);
							game.projectile_manager.CreateEnemyProjectile(position + Vector2.up * 15f, rotation + UnityEngine.Random.Range(-0.5f, -0.1f), true, UnityEngine.Random.Range(2.8f, 3.0f), c_hue, c_spread, c_saturation, -0.07f);
						}
						else
						{
							game.projectile_manager.CreateEnemyProjectile(position - Vector2.up * 15f, rotation + CrossfireGame.PI + UnityEngine.Random.Range(0.1f, 0.5f), true, UnityEngine.Random.Range(2.8f, 3.0f), c_hue, c_spread, c_saturation, -0.07f);
							game.projectile_manager.CreateEnemyProjectile(position - Vector2.up * 15f, rotation + CrossfireGame.PI + UnityEngine.Random.Range(-0.5f, -0.1f), true, UnityEngine.Random.Range(2.8f, 3.0f), c_hue, c_spread, c_saturation, -0.07f);
						}

						break;
					}
				}
			}
		}

		/// <summary>
		/// Beam test against player 0 only. It hits when the player is not warping, is on the
		/// beam's side (p.flipped equals up) and is within thick on x. A shield widens the beam and
		/// offset by 20 and prevents damage. The end moves by sqrt(thick - d) × 4: thick 25 and d 9
		/// give 16, so the end sits at 45 + 41 = 86 when up.
		/// </summary>
		public void BeamCollidePlayer(Vector2 pos, bool up, float thick)
		{
			Player p = game.player_manager.player[0];
			
			bool collided = false;

			if (!p.warping && p.flipped == up)
			{
				float offset = 25f;

				if (p.shield_timer > 0)
				{
					thick += 20;
					offset += 20;
				}

				float d = Mathf.Abs(p.position.x - pos.x);
			
				if (d < thick)
				{
					collided = true;

					offset += Mathf.Sqrt(thick - d) * 4;

					beam_hit_pos = (up ? (45f + offset) : (CrossfireGame.ARENA_BOTTOM - offset));

					if (p.shield_timer <= 0)
					{
						p.ApplyDamage();
					}
				}
			}

			if (!collided)
			{
				// With no hit the beam runs to its full length, 45 or ARENA_BOTTOM.
				beam_hit_pos = (up ? 45 : CrossfireGame.ARENA_BOTTOM);
			}
		}

		public void FaceClosestPlayer()
		{
			FacePosition(game.ClosestPlayerPositionX(position));
		}

		/// <summary>
		/// A target below ARENA_CENTER.y needs flipped false, and one above needs true. Only a
		/// mismatch starts a flip, with the same column stagger as RowFlip.
		/// </summary>
		public void FacePosition(Vector2 pos)
		{
			if (pos.y > CrossfireGame.ARENA_CENTER.y)
			{
				if (flipped)
				{
					flipping = true;

					fade_in = false;
					flip_delay = 0.05f * (column > 5 ? 11 - column : column);
				}
			}
			else
			{
				if (!flipped)
				{
					flipping = true;

					fade_in = false;
					flip_delay = 0.05f * (column > 5 ? 11 - column : column);
				}
			}
		}

		/// <summary>
		/// Returns true when damage was applied and false when blocked. Penetrating hits always get
		/// through and clear ach_no_antishield. Others get through only on a non-super enemy that
		/// has no shield or is hit with flip_attack differing from flipped. A penetrating hit on a
		/// super enemy or on a reflector's facing side is scaled by antishield: 20 becomes 10.
		/// </summary>
		public bool ApplyDamage(float dmg, bool flip_attack, Vector2 pos, bool penetrating)
		{
			if (penetrating)
			{
				game.ach_no_antishield = false;
			}

			if (penetrating || (!super && (!shield || flip_attack != flipped)))
			{
				float penetrate_mod = 1f;

				if (penetrating)
				{
					if (super || (reflector && flip_attack == flipped))
					{
						penetrate_mod = antishield;
					}
				}

				hp -= dmg * penetrate_mod;

				// The flash rises by a tenth of the damage, capped at 1: a hit of 4 adds 0.4.
				flash = Mathf.Min(flash + (dmg * 0.1f), 1.0f);

				if (game.sound_hit < 1)
				{
					game.sound_hit++;

					game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_HIT, position);
				}

				if (hp <= 0)
				{
					// Stores the killing hit's side before Destroy, which reads alternate to aim
					// the death fan.
					if (type == EnemyType.MEGABLOCKER || type == EnemyType.MINE)
					{
						alternate = flip_attack;
					}

					if (penetrating)
					{
						game.achievements.AchieveAdd(CrossfireAchievements.ACH_ANTISHIELD_KILL);
					}

					Destroy(false);
				}
				else
				{
					// A MEGAX that survives a hit arms its return volley.
					if (type == EnemyType.MEGAX)
					{
						retaliate = true;
					}
				}

				return true;
			}
			else
			{
				// A blocked hit on a reflector's facing side sends a shot back toward angle 0 or
				// PI with up to 0.2 radians of jitter, and shows a spark. Other blocked hits show
				// a shield spark. Both happen only when shield_alt is 0, so on every third blocked
				// hit.
				if (reflector && flip_attack == flipped)
				{
					if (shield_alt == 0)
					{
						float s_rot = UnityEngine.Random.Range(-0.2f, 0.2f);

						if (!penetrating)
						{
							game.projectile_manager.CreateEnemyProjectile(pos, (flipped ? 0 : CrossfireGame.PI) + s_rot, true, 3f, c_hue, c_spread, c_saturation, 0.025f);
						}

						Vector2 r_scale = Vector2.zero;
						Vector2 r_scale_vel = Vector2.zero;

						r_scale.x = 8.0f;
						r_scale.y = 8.0f;

						r_scale_vel.x = 0.5f;
						r_scale_vel.y = 0.5f;

						game.particle_manager.CreateParticlePulse(46, pos, Vector2.zero, 0.0f, 0.0f, 0.0f, 0.0f, r_scale, r_scale_vel, 0.1f, 0.2f, 0.8f, 0.9f, 1.2f);

						if (game.sound_deflect < 1)
						{
							game.sound_deflect++;

							game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_DEFLECT, position);
						}
					}

					shield_alt = (shield_alt + 1) % 3;
				}
				else
				{
					if (shield_alt == 0)
					{
						Vector2 s_scale = Vector2.zero;
						Vector2 s_scale_vel = Vector2.zero;

						s_scale.x = 8.0f;
						s_scale.y = 8.0f;

						s_scale_vel.x = 0.5f;
						s_scale_vel.y = 0.5f;

						game.particle_manager.CreateParticlePulse(46, pos, Vector2.zero, 0.0f, 0.0f, 0.0f, 0.0f, s_scale, s_scale_vel, 0.3f, 0.45f, 0.75f, 0.9f, 1.2f);

						if (game.sound_shield < 1)
						{
							game.sound_shield++;

							game.audio.PlayCue((int)CROSSFIRE_SOUNDS.ENEMY_SHIELD, position);
						}
					}

					shield_alt = (shield_alt + 1) % 3;
				}

				return false;
			}
		}

		public void CollideWithPlayers()
		{
		}
	}
}
