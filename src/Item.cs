/*
 * Holds one pickup: an orb that drifts vertically away from the nearest player and then fades, or
 * one of three powerups that can be pinned to a row and column grid position. Create reinitialises
 * the instance's fields and applies per-type values. Update advances fade-in, movement, colour and
 * size wobble each frame. CollideWithPlayers pulls orbs toward player 0 and calls Destroy with the
 * player index, which grants rewards and effects. Destroy(-1) removes the item without reward, and
 * every Destroy call lowers the item manager's num_items count.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

namespace Crossfire {
public class Item : EntityBase {
	/// <summary>
	/// Base scale of every powerup; the wobble oscillates around it, and it is also the upward
	/// offset from a locked grid position.
	/// </summary>
	public const float POWERUP_SIZE = 28;

	public int item_num;
	public int texture_index;
	public float alpha;
	public Color color;
	public Vector2 scale;
	public float pulse_out;
	public float fade_speed;
	/// <summary>
	/// counter counts seconds since an orb reached the border; timer is the wobble phase in
	/// radians, wrapped at 2π; spark_timer accumulates seconds between trail dots.
	/// </summary>
	public float counter, timer, spark_timer;
	public ItemType type;
	/// <summary>
	/// Once an orb is attracted, closeness grows each frame and its square is the blend weight
	/// toward the player; next_closeness_spark is the closeness at which the next spark burst
	/// fires.
	/// </summary>
	public float closeness, next_closeness_spark;
	/// <summary>
	/// flipped true makes an orb move toward smaller y; hit_border stops movement once an edge is
	/// reached.
	/// </summary>
	public bool flipped, hit_border;
	public bool fade_die;
	public float hue_min, hue_max;

	/// <summary>
	/// -1 means no player; once set, the collision check treats the item as in range whatever the
	/// distance.
	/// </summary>
	public int attract_player = -1;

	/// <summary>
	/// A locked item snaps to its grid cell every frame, and its pickup radius is halved because
	/// the squared test is scaled by 0.25.
	/// </summary>
	public bool locked;
	public int row, column;

	// initialization ///////////////////////////////////////////////////////////////////
	public Item(CrossfireGame g) {
		game = g;
	}

	// destroy //////////////////////////////////////////////////////////////////////////
	public void Destroy(int p) {
		// A non-negative p means player p collected the item, so rewards and effects apply only
		// here.
		if(p > -1) {
			switch(type) {
				case ItemType.ORB:
					game.achievements.AchieveAdd(1);
					alive = false;
					game.player_manager.player[p].AddPower(game.d_orb_value[game.difficulty]);
					// Orb score is 50, or 100 once unlock_complete[4] is set.
					game.AddScore(50 * (game.unlocks.unlock_complete[4] ? 2 : 1));

					game.particle_manager.CreateDotPulse(25, position, 10, 0.5f, 1.1f, 0.005f, Vector2.one * 7, -0.07f, -0.09f, hue_min, hue_max, 0.7f, 1, 0.1f, 0.125f);
					game.particle_manager.CreateDotPulse(25, position, 4, 0.2f, 0.6f, 0.006f, Vector2.one * 9, -0.07f, -0.09f, hue_min, hue_max, 0.7f, 1, 0.1f, 0.125f);
					break;

				case ItemType.POWERUP_BOMB:
				case ItemType.POWERUP_ORB:
				case ItemType.POWERUP_SHIELD:
					game.achievements.AchieveVariety(CrossfireAchievements.ACH_VARIETY_POWERUP, (int)type - 1);
					alive = false;

					game.particle_manager.CreateParticlePulse(texture_index, position, Vector2.zero, 0, 0, 0, 0, scale * 0.9f, Vector2.one * 0.5f, hue_min, hue_max, 0.75f, 0.8f, 1f);
					game.particle_manager.CreateParticlePulse(15, position, Vector2.zero, 0, 0, 0, 0, scale, Vector2.one * 0.8f, hue_min, hue_max, 0.75f, 1f, 1.2f);
					game.particle_manager.CreateDotPulse(ParticleType.CIRCLE_FADE, position, 40, 0.5f, 3f, 0.005f, Vector2.one * 7.5f, -0.05f, -0.07f, hue_min, hue_max, 0.7f, 1f, 0.2f, 0.25f);

					if (type == ItemType.POWERUP_ORB) {
						game.player_manager.player[p].AddMaxPower();
						game.player_manager.player[p].meter_flash = 1;
						game.audio.PlayCue(23, position);
						float particle_seed_dist = 8;
						float particle_seed_speed = 0.2f;
						game.particle_manager.CreateParticlePulse(ParticleType.SPARK_IMPACT, position + Vector2.right * particle_seed_dist, Vector2.right, particle_seed_speed, 0.003f, 0, 0, Vector2.one * 12, Vector2.one * 0.2f, hue_min, hue_max, 0.7f, 1.1f, Random.Range(0.6f, 0.7f));
						game.particle_manager.CreateParticlePulse(ParticleType.SPARK_IMPACT, position + Vector2.right * -particle_seed_dist, -Vector2.right, particle_seed_speed, 0.003f, 0, 0, Vector2.one * 12, Vector2.one * 0.2f, hue_min, hue_max, 0.7f, 1.1f, Random.Range(0.6f, 0.7f));
						game.particle_manager.CreateParticlePulse(ParticleType.SPARK_IMPACT, position + Vector2.up * particle_seed_dist, Vector2.up, particle_seed_speed, 0.003f, 0, 0, Vector2.one * 12, Vector2.one * 0.2f, hue_min, hue_max, 0.7f, 1.1f, Random.Range(0.6f, 0.7f));
						game.particle_manager.CreateParticlePulse(ParticleType.SPARK_IMPACT, position + Vector2.up * -particle_seed_dist, -Vector2.up, particle_seed_speed, 0.003f, 0, 0, Vector2.one * 12, Vector2.one * 0.2f, hue_min, hue_max, 0.7f, 1.1f, Random.Range(0.6f, 0.7f));

						game.particle_manager.CreateDotPulse(25, position, 60, 0.5f, 3f, 0.002f, Vector2.one * 10, -0.06f, -0.08f, hue_min, hue_max, 0.7f, 1f, 0.1f, 0.125f);
						game.particle_manager.CreateDotPulse(25, position, 20, 0.25f, 1f, 0.002f, Vector2.one * 12, -0.06f, -0.08f, hue_min, hue_max, 0.7f, 1f, 0.1f, 0.125f);
					} else if (type == ItemType.POWERUP_BOMB) {
						// Sets the game's time_bomb to 10 and resets the slowdown-kill counter for
						// the achievement.
						game.time_bomb = 10;
						game.ach_slowdown_kills = 0;
						game.audio.PlayCue(22, position);

						float particle_seed_speed = 0.1f;
						float particle_seed_friction = 0.003f;
						Vector2 burst_scale = Vector2.right * 4 + Vector2.up * 14;
						Vector2 burst_growth = Vector2.right * 0.05f + Vector2.up * 0.8f;

						// side shots
						game.particle_manager.CreateParticlePulse(9, position + Vector2.right * 4, Vector2.right, particle_seed_speed * 1, particle_seed_friction, 0, 0, burst_scale, burst_growth, hue_min, hue_max, 0.7f, 0.8f, 0.4f);
						game.particle_manager.CreateParticlePulse(9, position + Vector2.right * 12, Vector2.right, particle_seed_speed * 1, particle_seed_friction, 0, 0, burst_scale, burst_growth, hue_min, hue_max, 0.7f, 0.8f, 0.4f);
						game.particle_manager.CreateParticlePulse(9, position + Vector2.right * -4, -Vector2.right, particle_seed_speed * 1, particle_seed_friction, 0, 0, burst_scale, burst_growth, hue_min, hue_max, 0.7f, 0.8f, 0.4f);
						game.particle_manager.CreateParticlePulse(9, position + Vector2.right * -12, -Vector2.right, particle_seed_speed * 1, particle_seed_friction, 0, 0, burst_scale, burst_growth, hue_min, hue_max, 0.7f, 0.8f, 0.4f);

						burst_scale.x = 4;
						burst_scale.y = 45;
						burst_growth.x = -0.02f;
						burst_growth.y = -0.2f;

						// sparks/pulses
						game.particle_manager.CreatePulseBurst(ParticleType.BLOCK_2, position, 40, 3.5f, 4.5f, 0.009f, burst_scale, burst_growth, hue_min, hue_max, 0.7f, 1f, 0.1f, 0.125f);
						game.particle_manager.CreatePulseBurst(ParticleType.BLOCK_2, position, 40, 1.5f, 4f, 0.008f, burst_scale, burst_growth * 0.8f, hue_min, hue_max, 0.7f, 1f, 0.1f, 0.125f);
					} else {
						// shield powerup
						game.player_manager.player[p].StartShieldTimer();
						game.audio.PlayCue(27, position);

						game.particle_manager.CreateGradientPulseOffset(9, position, 60, 20, 35, 3, 4.5f, 0.008f, Vector2.up * 30 + Vector2.right * 4, Vector2.up * -0.3f + Vector2.right * -0.04f, 1.5f, hue_min, hue_max, 0.8f, 1, 0.2f);
						game.particle_manager.CreateParticlePulse(46, position, Vector2.zero, 0, 0, 0, 0, scale * 0.4f, Vector2.one * 0.5f, hue_min, hue_max, 0.7f, 1f, 1f);
					}
					break;
			}
		} else {
			// Removal without a collector: the item is only marked dead, with no reward, sound or
			// particles.
			switch(type) {
				case ItemType.ORB:
					alive = false;
					break;

				case ItemType.POWERUP_BOMB:
				case ItemType.POWERUP_ORB:
				case ItemType.POWERUP_SHIELD:
					alive = false;
					break;
			}
		}

		// Runs for every call regardless of type, so Destroy must be called once per live item to
		// keep the count matching.
		game.item_manager.num_items --;
	}

	// create ///////////////////////////////////////////////////////////////////////////
	public void Create(Vector2 pos, int i_num, ItemType it, int r, int c) {
		position = pos;
		item_num = i_num;
		entity_num = item_num;

		// Defaults applied before the per-type switch; any type not handled there keeps these
		// values.
		size = 10;
		scale.x = scale.y = 0.3f;
		alpha = 0;
		color = game.C_white;
		counter = 0;
		timer = 0;
		spark_timer = 0;
		type = it;
		rotation = 0;
		alive = true;
		closeness = 0;
		next_closeness_spark = 0;
		hit_border = false;
		fade_die = false;
		fade_speed = 2;
		pulse_out = 0;
		locked = false;
		row = r;
		column = c;
		attract_player = -1;
		hue_min = hue_max = 0.5f;
		texture_index = 0;

		// per-type values
		switch(type) {
			case ItemType.ORB:
				texture_index = 25;

				scale.x = scale.y = 13;
				size = 6;
				fade_speed = 10;
				hue_min = 0.55f;
				hue_max = 0.9f;

				// Starts the wobble phase from x, so orbs at different x start at different
				// phases: x = 320 gives 0.32, and x = 700 gives 0.7 % 0.5 = 0.2.
				timer = (pos.x * 0.001f) % 0.5f;

				// Sets flipped so the orb travels away from the nearest player.
				AvoidClosestPlayer();
				break;

			case ItemType.POWERUP_BOMB:
				texture_index = 14;

				scale.x = scale.y = POWERUP_SIZE;
				size = 22;
				hue_min = 0.35f;
				hue_max = 0.65f;

				timer = 0;
				fade_speed = 7;
				break;

			case ItemType.POWERUP_ORB:
				texture_index = 16;

				scale.x = scale.y = POWERUP_SIZE;
				hue_min = 0.55f;
				hue_max = 0.9f;
				
				size = 22;
				timer = 0;
				fade_speed = 7;
				break;

			case ItemType.POWERUP_SHIELD:
				texture_index = 17;

				scale.x = scale.y = POWERUP_SIZE;
				hue_min = 0.1f;
				hue_max = 0.25f;
				
				size = 22;
				timer = 0;
				fade_speed = 7;
				break;
		}

		// spawn particle
		if(type != ItemType.ORB) {
			game.particle_manager.CreateParticlePulse(15, position, Vector2.zero, 0, 0, 0, 0, scale, Vector2.one * 0.4f, hue_min, hue_max, 0.9f, 1f, 1.2f);
		}
	}

	// face away from closest player position
	public void AvoidClosestPlayer() {
		FacePosition(game.ClosestPlayerPosition(position));
	}

	// face toward or away from position
	public void FacePosition(Vector2 pos) {
		// A target below the item (larger y) sets flipped, which Update turns into upward motion,
		// away from it.
		if(pos.y > position.y) flipped = true;
		else flipped = false;
	}

	// update ///////////////////////////////////////////////////////////////////////////
	public void Update() {
		// Fades in until fully opaque, unless already fading out; with fade_speed 10 this takes
		// 0.1 s of actual frame time.
		if(!fade_die && alpha < 1) {
			alpha = Mathf.Min(1, alpha + CrossfireGame.FRAMETIME_ACTUAL * fade_speed);
		}
		
		float scale_wobble;

		switch(type) {
			case ItemType.ORB:
				// move
				if(!hit_border) {
					if(flipped) {
						// Speed is per reference frame, so scaling by FRAMETIME_RATIO keeps the
						// pace steady at other frame rates.
						position.y -= (game.hyper_mode ? 2.2f : 1.8f) * CrossfireGame.FRAMETIME_RATIO;
					} else {
						position.y += (game.hyper_mode ? 2.2f : 1.8f) * CrossfireGame.FRAMETIME_RATIO;
					}

					// Clamps to the 55–665 band, forces full opacity and restarts counter for the
					// linger period.
					if(position.y < 55) {
						hit_border = true;
						position.y = 55;
						alpha = 1;
						counter = 0;
					} else if(position.y > 665) {
						hit_border = true;
						position.y = 665;
						alpha = 1;
						counter = 0;
					}
				} else {
					counter += CrossfireGame.FRAMETIME_ACTUAL;

					// After 5 seconds at the border, alpha drops by 1 per second, so the orb lasts
					// about one more second before Destroy(-1).
					if(counter > 5) {
						fade_die = true;
						alpha = Mathf.Max(0, alpha - CrossfireGame.FRAMETIME_ACTUAL * 1);

						if(alpha <= 0) Destroy(-1);
					}
				}

				// color
				if(game.rainbow_super) {
					// Hue follows the shared cycle offset by x: a cycle of 0.8 at x = 250 gives
					// (0.8 + 0.5) % 1 = 0.3.
					hue_min = hue_max = (game.rainbow_super_cycle + position.x / 500f) % 1;
					color = HSBColor.ConvertToColor(hue_min, 0.9f, 1);
				} else {
					// A new random hue each frame within the range makes the colour shimmer.
					color = HSBColor.ConvertToColor(Random.Range(hue_min, hue_max), 0.9f, 1);
				}

				// sparks
				spark_timer += CrossfireGame.FRAMETIME_ACTUAL;
				// Emits one trail dot each time more than 0.12 s has accumulated.
				if(spark_timer > 0.12f) {
					game.particle_manager.CreateDotPulse(25, position, 1, 0.2f, 0.5f, 0.008f, Vector2.one * 8, -0.07f, -0.09f, hue_min, hue_max, 0.7f, 1, 0.1f, 0.125f);
					spark_timer = 0;
				}

				// wavy movement
				timer = (timer + 0.1f * CrossfireGame.FRAMETIME_RATIO) % (Mathf.PI * 2);
				// The sine keeps the orb scale between 11.5 and 14.5.
				scale_wobble = Mathf.Sin(timer) * 1.5f;
				scale.x = scale.y = 13 + scale_wobble;
				break;

			case ItemType.POWERUP_BOMB:
			case ItemType.POWERUP_ORB:
			case ItemType.POWERUP_SHIELD:
				// rainbow super
				if(type == ItemType.POWERUP_ORB && game.rainbow_super) {
					// The powerup orb's hue moves through the cycle at twice the plain orb's rate.
					hue_min = hue_max = (game.rainbow_super_cycle * 2 + position.x / 500f) % 1;
					color = HSBColor.ConvertToColor(hue_min, 0.9f, 1);
				} else {
					// color
					color = HSBColor.ConvertToColor(Random.Range(hue_min, hue_max), 0.75f, 1);
				}

				timer = (timer + 0.08f * CrossfireGame.FRAMETIME_RATIO) % (Mathf.PI * 2);
				scale_wobble = Mathf.Sin(timer) * 2f;
				// Powerup scale oscillates between 26 and 30.
				scale.x = scale.y = POWERUP_SIZE + scale_wobble;
				break;
		}

		// move to locked position
		if(locked) {
			// Recomputed every frame, so it overrides any other position change while locked.
			position = game.row_manager.CalculatePosition(row, column) + Vector2.up * POWERUP_SIZE;
		}
	}

	// collide with players /////////////////////////////////////////////////////////////
	public void CollideWithPlayers() {
		Vector2 dis = Vector2.zero;
		float dist_sq;

		float locked_size_ratio = locked ? 0.25f : 1f;

		// Only player index 0 is tested.
		for(int p = 0; p < 1; p ++) {
			if(game.player_manager.player[p].alive && game.player_manager.player[p].alpha > 0) {
				dis = game.player_manager.player[p].position - position;
				dist_sq = dis.sqrMagnitude;
				// In range when the squared distance is under the squared size sum times the
				// player's attraction factor, or when this player already attracted the item.
				if(dist_sq < (size + game.player_manager.player[p].size) * (size + game.player_manager.player[p].size) * game.player_manager.player[p].attraction || attract_player == p) {
					// Pickup needs contact within the plain size sum, which shrinks to half for
					// locked items.
					if(dist_sq < (size + game.player_manager.player[p].size) * (size + game.player_manager.player[p].size) * locked_size_ratio) {
						// destroy item
						if(!fade_die || type == ItemType.ORB) Destroy(p);
					} else {
						// attract
						if(type == ItemType.ORB) {
							if(attract_player == p) {
								// move towards player
								closeness += 0.03f * CrossfireGame.FRAMETIME_RATIO;
								// The blend weight is closeness²: at a frame ratio of 1, five
								// frames give closeness 0.15 and a weight of 0.0225, and at
								// closeness 1 the orb reaches the player.
								position = position * (1 - closeness * closeness) + game.player_manager.player[p].position * closeness * closeness;

								// Sparks are skipped in slow frametime; otherwise each burst has
								// (int)(closeness × 2.5) + 1 dots, and the threshold steps by
								// 0.025 / PARTICLES_FRACTION.
								if(!game.slow_frametime && closeness > next_closeness_spark) {
									next_closeness_spark += 0.025f / ParticleManager.PARTICLES_FRACTION;
									game.particle_manager.CreateDotPulse(25, position, (int)(closeness * 2.5f) + 1, 0.4f, 0.7f, 0.006f, Vector2.one * 8, -0.07f, -0.09f, hue_min, hue_max, 0.7f, 1, 0.1f, 0.125f);
								}
							} else if(attract_player == -1) {
								// The first frame in range only records the player, and the pull
								// starts on the next call.
								attract_player = p;
							}
						}
					}
				}
			}
		}
	}
}
}
