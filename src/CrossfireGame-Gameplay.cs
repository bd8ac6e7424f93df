/*
 * Runs in-game play as a per-frame state machine keyed on sub_state: setup (0/1), the pre-wave
 * upgrade step (8), wave spawn (2), live wave (3), wave-clear tally (4), the death sweep (5), the
 * death menu (7), chapter victory (9) and the final ending (6). While unpaused, the current
 * state's step runs first, then every manager, the three UI layers, particles and the background
 * update in a fixed order. While paused, control goes to a tutorial screen, the upgrade shop or
 * the pause menu. Progress lives in fields shared across the partial class, such as wave_num,
 * state_timer, the score fields and the tutorial flags.
 */
using UnityEngine;

namespace Crossfire {
	public partial class CrossfireGame {
		
		/// <summary>
		/// Advances one frame. Timers grow by FRAMETIME_ACTUAL per call, so the thresholds in
		/// seconds below assume one call per frame.
		/// </summary>
		public void GameplayUpdate ()
		{
			Vector2 vec;
			// Cases 3, 6 and 9 position popups with this default screen-centre value; only the
			// wave-clear block reassigns vec later in the frame.
			vec = SCREEN_CENTER;
			
			if (paused == false) {
				// Normal Operation
				
				state_timer += FRAMETIME_ACTUAL;
				
				switch (sub_state) {
				// States 0 and 1 share the one-time game setup. Setup always ends in state 8, so
				// it runs once per start.
				case 0://new
				case 1:
					// Games are always started at a title or reset to it, so we can do all the pre-state housekeeping here
					if (Debug.isDebugBuild) {Debug.Log ("GAMEPLAY: Game Starting");}
					
					// Populate Players
					player_manager.CreatePlayers(ARENA_CENTER);
					
					// start_wave takes wave_num as loaded, before the quantization further down
					// changes it.
					start_wave = wave_num;
					
					// Score init
					score_total = saved_score;
					
					// dead_acc is reset here and set to the row accelerator only when the player
					// dies in state 3.
					dead_acc = -1f;
					// next_chapter is set by state 9 when a chapter is won. Continuing keeps the
					// stored meter, grants upgrade points (5 in hyper, 3 otherwise) and zeroes the
					// chapter score; a fresh game resets the score instead.
					if (next_chapter == false) {
						ResetScore();
					} else {
						player_manager.RestoreMeter();
						player_manager.AddUpgradePoints(hyper_mode ? 5 : 3);	// the chapter's first wave is an upgrade wave
						next_chapter = false;
						score_chapter = 0;
					}
					
					// A normal run starting below wave 11 with a best wave below 11 re-arms every
					// tutorial. Wave 11 or later, or hyper mode, marks the swarm tutorial seen and
					// drops forced tutorials. A normal run below wave 11 with a best wave of 11 or
					// more matches neither branch, so the flags keep their earlier values.
					if (hyper_mode == false && wave_num < 11 && stats[0].high_wave < 11) {
						double_tap_count = 0;
						swipe_count = 0;
						used_warp = false;
						tutorial_superfire = false;
						used_warp2 = 0;
						used_super = 0;
						wave7_hint = false;
						tutorial_force = true;
					} else if (wave_num >= 11 || hyper_mode == true) {
						used_super = 1;
						tutorial_force = false;
					}
					
					time_bomb = 0;
					state_timer = 0;
					spawn_manager.ResetUFO(true);
					
					// Quantize wave number just in case the player messed up our local storage...
					if (hyper_mode == false) {
						// Snaps to the first wave of the group. Normal wave 7 gives ((6)/5)*5+1 =
						// 6, and hyper wave 17 gives (16/10)*10+1 = 11. Wave 0 gives (-1/5) = 0
						// under C# truncation, so it becomes 1.
						if ((wave_num % 5) != 1) {
							wave_num = ((wave_num - 1) / 5) * 5 + 1;
						}
					} else {
						if ((wave_num % 10) !=1 ) {
							wave_num = ((wave_num - 1) / 10) * 10 + 1;
						}
					}
					
					if (StoryWave() == true) {
						ach_no_antishield = true;
					}
					
					// Spends 1000 victory points to start with two full super segments and skips
					// the superfire tutorial. super_starter is cleared either way, so the request
					// lasts for one start only.
					if (super_starter == true && victory_points >= 1000) {
						victory_points -= 1000;
						player_manager.player[0].segments_full = 2;
						tutorial_superfire = true;
						overlay_victory_pulse = 1f;
						used_super = 1;
						tutorial_force = false;
					}
					super_starter = false;
					
					sub_state = 8;
					
					PlayGameplayMusic();
	
					break;
				// State 8 runs before the first wave spawns. With the shop unlocked, no
				// auto-upgrade and no forced tutorial, it opens the shop on an upgrade wave;
				// otherwise it auto-fills upgrades. re_upgrade is set true after the check, so a
				// false value set elsewhere skips the shop for this pass only.
				case 8:
					// Wave Pause Time (for play testing)
					if (upgrade_screen_unlocked == true && auto_upgrade == false && tutorial_force == false) {
						if (re_upgrade == true && UpgradeWave(wave_num) == true) {
							// Invoke Shop Screen Wind-Up...
							pause_state = 0;
							pause_shop = true;
							paused = true;
						}
					}  else {
						UpgradeFill(player_manager.player[0]);
						player_manager.SetHealth(); // bug fix
						
						// Until the shop is unlocked, forced tutorials stay on, so the upgrade
						// tutorial in state 4 will fire.
						if (upgrade_screen_unlocked == false) {
							tutorial_force = true;
						}
					}
					re_upgrade = true;
					
					// Destroy all background
					ui_manager[0].DestroyAll();
					
					// Background
					ui_manager[0].CreateUIElement(ARENA_CENTER, 1000, UIElementType.BACKGROUND_UI);
					
					sub_state = 2;
					break;
				// Starts a wave. wave_timer and hit_count feed the speed and perfect bonuses in
				// state 3. saved_score is what setup restores into score_total, so a restart
				// resumes from this wave's opening score.
				case 2:
					if (Debug.isDebugBuild) {Debug.Log ("GAMEPLAY: Wave Spawning");}
					wave_timer = 0;
					hit_count = 0;
					
					saved_score = score_total;
					
					spawn_manager.SpawnNextWave(wave_num);
					
					sub_state = 3;
					
					if (UpgradeWave(wave_num) == true) {
						player_manager.RespawnPlayers(ARENA_CENTER);
					}
					
					// New Wave Pop-Up
					
					ui_manager[1].DestroyType(UIElementType.ROUND_BONUS);
					ui_manager[1].DestroyType(UIElementType.BIG_POPUP);
					
					vec = SCREEN_CENTER + Vector2.up * BORDERS_THICK;
					
					// Only one banner shows, and the bonus banner wins over the final banner. A
					// negative index from CreateUIElement means no element was made, so the result
					// is checked before use.
					if (BonusWave() == true) {
						int newElement = ui_manager[1].CreateUIElement(vec, 4000, UIElementType.MEDIUM_POPUP, "BONUS WAVE!");
					
						if (newElement > -1) {
							ui_manager[1].ui_element[newElement].death_timer = 2f;
							ui_manager[1].ui_element[newElement].flash = true;
						}
					} else if (FinalWave() == true) {
						int newElement = ui_manager[1].CreateUIElement(vec, 4000, UIElementType.MEDIUM_POPUP, "FINAL WAVE!");
						
						if (newElement > -1) {
							ui_manager[1].ui_element[newElement].display_string2 = GetWorldName(wave_num);	
							ui_manager[1].ui_element[newElement].death_timer = 2f;
							ui_manager[1].ui_element[newElement].flash = true;
						}
					}
					
					UnlockWaveStart();
					
					break;
				// State 3 is the live wave. The one-off tutorials below are each guarded by a
				// flag. Every tutorial pauses the game and sets tutorial_screen, which hands
				// control to the paused branch until it is dismissed.
				case 3: 
					wave_timer += FRAMETIME_ACTUAL;
					
					if (wave_num == 2) {
						// Q: "Why not use wave start to pop this?"
						// A: It doesn't get a chance to display because the text is covered up by other stuff. Bad timing.
						if (used_warp == false) {
							// used_warp is set even when tutorials are not forced, so the dash
							// screen is considered only once.
							used_warp = true;
							
							if (tutorial_force == true) {
								// Pop - Dash Tutorial Screen
								int newElement = ui_manager[2].CreateUIElement(SCREEN_CENTER, 9000, UIElementType.TUTORIAL);
								ui_manager[2].ui_element[newElement].special2 = (int)TutorialScreens.TD_DASH;
								tutorial_screen_type = (int)TutorialScreens.TD_DASH;
								paused = true;
								tutorial_screen = true;
								pause_timer = 0;
							}
						}
					} else if (wave_num == 5) {
						if (used_warp2 < 3) {
							used_warp2 = 3;
							
							// Pop - Dash Tutorial Screen
							int newElement = ui_manager[2].CreateUIElement(SCREEN_CENTER, 9000, UIElementType.TUTORIAL);
							ui_manager[2].ui_element[newElement].special2 = (int)TutorialScreens.TD_DASH2;
							tutorial_screen_type = (int)TutorialScreens.TD_DASH2;
							paused = true;
							tutorial_screen = true;
							pause_timer = 0;
						}
					} else if (wave_num == 7) {
						// On wave 7, after 20 s and only for players whose best wave is below 8,
						// this counts living enemies with the super flag. If any exist, the hint
						// shows for 5 s; if none exist, the hint is marked done without showing.
						if (wave_timer > 20f && wave7_hint == false && stats[0].high_wave < 8) {
							int num_shields = 0;
							for (int e = 0; e < EnemyManager.MAX_ENEMIES; e++) {
								if (enemy_manager.enemy[e].alive == false) {
									continue;
								}
								if (enemy_manager.enemy[e].super == true) {
									num_shields++;
								}
							}
							if (num_shields > 0) {
								wave7_hint = true;
								int newElement = ui_manager[1].CreateUIElement(vec, 4000, UIElementType.MEDIUM_POPUP, "DESTROY THE GENERATOR");
					
								if (newElement > -1) {
									ui_manager[1].ui_element[newElement].death_timer = 5f;
									ui_manager[1].ui_element[newElement].flash = true;
									ui_manager[1].ui_element[newElement].display_string2 = "SHIELDED ENEMIES";
								}
							} else {
								// no need if generator's not alive
								wave7_hint = true;
							}
						}
					} else if (wave_num == 13) {
						// Setup sets used_super to 1 for hyper runs and runs starting at wave 11
						// or later, which suppresses this swarm screen.
						if (used_super < 1) {
							int newElement = ui_manager[2].CreateUIElement(SCREEN_CENTER, 9000, UIElementType.TUTORIAL);
							ui_manager[2].ui_element[newElement].special2 = (int)TutorialScreens.TD_SWARM;
							tutorial_screen_type = (int)TutorialScreens.TD_SWARM;
							paused = true;
							tutorial_screen = true;
							pause_timer = 0;
							used_super = 1;
						}
					}
					
					// The superfire screen appears the first time player 0 has a full segment, in
					// any wave.
					if (tutorial_superfire == false) {
						if (player_manager.player[0].segments_full > 0) {
							int newElement = ui_manager[2].CreateUIElement(SCREEN_CENTER, 9000, UIElementType.TUTORIAL);
							ui_manager[2].ui_element[newElement].special2 = (int)TutorialScreens.TD_SUPERFIRE;
							tutorial_screen_type = (int)TutorialScreens.TD_SUPERFIRE;
							paused = true;
							tutorial_screen = true;
							tutorial_superfire = true;
							pause_timer = 0;
						}						
					}
					
					// A wave is clear only once spawning has finished and no enemies remain. Hyper
					// mode starts the 2 s clear timer at 0.25, which shortens the wait.
					if (done_spawning == true && enemy_manager.num_enemies == 0) {
						// All Clear!
						audio.PlayCue(0, SCREEN_CENTER);
						state_timer = 0;
						sub_state = 4;
						
						if (hyper_mode == true) {
							state_timer = 0.25f;
						}
						
						// The victory-point award is 5 for a wave, 10 for a bonus wave and 20 for
						// a final wave, plus 5 for a no-hit wave once unlock 3 is complete. For
						// example, a perfect final wave gives 25 times ScoreMultiplier().
						int vp_amt = 5; // wave complete
						string vp_sz = "WAVE COMPLETE";
						
						if (BonusWave(wave_num)) {
							vp_amt = 10;	// bonus
							vp_sz = "BONUS WAVE COMPLETE";
						} else if (FinalWave(wave_num)) {
							vp_amt = 20;	// final
							vp_sz = "CHAPTER COMPLETE";
						}
						
						if (unlocks.unlock_complete[3] == true && hit_count == 0) {
							vp_amt += 5;	// perfect
							vp_sz = "PERFECT " + vp_sz;
						}
						
						NewVP (vp_sz, vp_amt * ScoreMultiplier());
						
						// Log we're doing the base achievement, then log the current no-shield streak
						achievements.AchieveAdd(10);
						// The no-antishield streak counts cleared waves that ended with the flag
						// still true. The flag is re-armed for the next wave.
						if (ach_no_antishield == true) {
							ach_no_antishield_count++;
							
							achievements.AchieveMax(7, ach_no_antishield_count);
						} else {
							ach_no_antishield_count = 0;
						}
						
						ach_no_antishield = true;
						
						ach_consecutive_waves++;
						achievements.AchieveMax(9, ach_consecutive_waves);
						
						vec = SCREEN_CENTER;
						
						// The cast binds before the multiply. wave_timer 12.4 gives (int)17.6 =
						// 17, so 4250 times the multiplier. Times of 30 s or more give 0.
						time_bonus = Mathf.Max(0, (int)(30f - wave_timer)*250) * ScoreMultiplier();
					
						ui_time_bonus = ui_manager[1].CreateUIElement(vec + Vector2.up*140f, 7500, UIElementType.ROUND_BONUS);
						if (ui_time_bonus > -1) {
							ui_manager[1].ui_element[ui_time_bonus].display_string = "SPEED BONUS";
							ui_manager[1].ui_element[ui_time_bonus].display_string2 = ConvertToScore(time_bonus);
						}
						
						hit_bonus = 0;
					
						// A no-hit wave earns 2500 times the multiplier and extends the no-hit
						// streak; any hit resets the streak.
						if (hit_count == 0) {
							hit_bonus = 2500 * ScoreMultiplier();
							ach_nohit_waves++;
							achievements.AchieveMax(8, ach_nohit_waves);
						} else {
							hit_bonus = 0 * ScoreMultiplier();
							ach_nohit_waves = 0;
						}
						
						// The bonus is held here and banked by state 4 after its 2 s wait, not
						// now.
						score_bonus = hit_bonus + time_bonus;
						
						ui_hit_bonus = ui_manager[1].CreateUIElement(vec + Vector2.up*200f, 7500, UIElementType.ROUND_BONUS);
						if (ui_hit_bonus > -1) {
							ui_manager[1].ui_element[ui_hit_bonus].display_string = "PERFECT BONUS";
							ui_manager[1].ui_element[ui_hit_bonus].display_string2 = ConvertToScore(hit_bonus);
						}
						
						// Wave complete!
						if (FinalWave() == true) {
							ui_wave_popup = ui_manager[1].CreateUIElement(vec, 7500, UIElementType.BIG_POPUP);
							if (ui_wave_popup > -1) {
								ui_manager[1].ui_element[ui_wave_popup].display_string = GetWorldName(wave_num);
								ui_manager[1].ui_element[ui_wave_popup].display_string2 = "COMPLETE";
							}
						} else {
							// For a normal clear, the popup names the next wave. It is tagged
							// UPGRADE! when that wave is an upgrade wave, or BONUS POWERUP! when
							// it is a powerup wave and no powerups are present.
							ui_wave_popup = ui_manager[1].CreateUIElement(vec, 7500, UIElementType.BIG_POPUP);
							if (ui_wave_popup > -1) {
								ui_manager[1].ui_element[ui_wave_popup].display_string = "WAVE " + GetWaveNumName(wave_num + 1);
								ui_manager[1].ui_element[ui_wave_popup].display_string3 = GetWorldName(wave_num);
								if (UpgradeWave(wave_num + 1) == true) {
									ui_manager[1].ui_element[ui_wave_popup].display_string2 = "UPGRADE!";
								} else if (PowerupWave(wave_num + 1) == true && item_manager.CurrentPowerups() == 0) {
									ui_manager[1].ui_element[ui_wave_popup].display_string2 = "BONUS POWERUP!";
								}
							}
						}
						
						// if the current wave is a bonus, then orb drops
						if (BonusWave() == true) {
							// State 4 drops orbs one per frame. A final wave leaves orb_drop_count
							// unchanged.
							orb_drop_count = 20;
						} else if (FinalWave() == false) {
							orb_drop_count = unlocks.unlock_complete[5] == true ? 10 : 0;
						}
					}
					
					// Death is checked after the all-clear, so a death in the same frame overrides
					// the move to state 4.
					if (player_manager.Killed() == true) {
						// Oh no, you died!
						state_timer = 0;
						sub_state = 5;	
						
						// Attempt to not cut off our bullets for a second...
						dead_acc = row_manager.accelerator;
						
						brightness_overload = 1.5f; // slow game down
					}
					
					break;
				case 4: 
					if (orb_drop_count > 0) {
						DropOrb();
						orb_drop_count--;
					}

					// After 2 s, enemy projectiles are cleared, the held bonus is banked and the
					// wave advances. FinalWave(wave_num - 1) then tests the wave just cleared.
					if (state_timer >= 2f) {	// We wait 2 seconds before going to the next wave
						
						projectile_manager.DestroyEnemyAll();
						
						AddScoreNoBonus(score_bonus);
						score_bonus = 0;
						
						wave_num = wave_num + 1;
						
						if (FinalWave(wave_num - 1) == true) {
							// Victory!
							if (hyper_mode == true) {
								achievements.AchieveVariety(CrossfireAchievements.ACH_VARIETY_DARK, GetModeNum(wave_num - 1));
							} else {
								achievements.AchieveVariety(CrossfireAchievements.ACH_VARIETY_NORMAL, GetModeNum(wave_num - 1));
							}
							
							if (difficulty == (int)Difficulty.D_HARDEST) {
								// The ace variety index is the mode number, offset by 6 in hyper
								// mode.
								achievements.AchieveVariety(CrossfireAchievements.ACH_VARIETY_ACE, GetModeNum(wave_num - 1) + (hyper_mode == true ? 6 : 0));
							}
							
							// Steps back to the cleared final wave so the names and mode lookups
							// below refer to the chapter just won.
							wave_num--;
							border_fade_out = true;
							
							ui_manager[1].DestroyAll();
							ui_manager[0].DestroyAll();
							
							int newel = ui_manager[1].CreateUIElement(SCREEN_CENTER - Vector2.up * 140, 7500, UIElementType.CONGRATS, GetWorldName(wave_num));
							if (newel > -1) {
								ui_manager[1].ui_element[newel].alpha = 1f;
							}
							
							// Chapter Completion Score Bonus
							AddScore(50000);
							ChapterScoreUpdate(GetModeNum(wave_num - 1), score_chapter, true);
							
							achievements.AchieveMax(U_BASE, score_total);
							achievements.AchieveVariety(14);//u - reset
							
							newel = ui_manager[1].CreateUIElement(SCREEN_CENTER + Vector2.up * 20, 7000, UIElementType.BIG_POPUP, ConvertToScore(score_total));
							ui_manager[1].ui_element[newel].display_string3 = "TOTAL SCORE";
							ui_manager[1].ui_element[newel].display_string2 = "BEST - " + ConvertToScore(hyper_mode == false ? high_score_normal : high_score_dark);
							
							newel = ui_manager[1].CreateUIElement(SCREEN_CENTER + Vector2.up * 150, 7000, UIElementType.MEDIUM_POPUP, ConvertToScore(50000 * d_score_multiplier[difficulty]));
							ui_manager[1].ui_element[newel].display_string2 = "COMPLETION BONUS";
							
							newel = ui_manager[1].CreateUIElement(SCREEN_CENTER + Vector2.up * 240, 7000, UIElementType.MEDIUM_POPUP, ConvertToScore(score_chapter));
							ui_manager[1].ui_element[newel].display_string2 = GetWorldName(wave_num) + " SCORE";
							
							ui_manager[1].ui_element[newel].display_string3 = "BEST - " + ConvertToScore((hyper_mode == false ? stats[GetModeNum(wave_num)].high_score : stats[GetModeNum(wave_num)].high_score_hyper));
							
							// Mode number 4 leads to the ending state 6 with the meter stored,
							// starting the timer at -1 for an extra second before the prompt.
							// Other modes go to the victory state 9.
							if (GetModeNum(wave_num - 1) != 4) {
								sub_state = 9;
								state_timer = 0;
								GameplayEnd(false);
							} else {
								brightness_overload = 1.5f;
								state_timer = -1;
								player_manager.StoreMeter();
								sub_state = 6;		// end before death
								GameplayEnd(false);
							}
							
							saved_score = score_total;
						} else {
							// For a non-final wave, this returns to spawning. Upgrade waves grant
							// 5 points in hyper or 3 otherwise, then either auto-upgrade or open
							// the shop. Only hyper also spawns a powerup on powerup waves when
							// none are present.
							sub_state = 2;	// spawn an entire new round. Only enters this block if the game isn't over
							
							if (hyper_mode == true) {
								if (UpgradeWave(wave_num) == true) {
									player_manager.AddUpgradePoints(5);
									if (auto_upgrade == true) {
										UpgradeFill(player_manager.player[0]);
										player_manager.SetHealth(); // ?? bug fix
										int newElement = ui_manager[1].CreateUIElement(SCREEN_CENTER, 7000, UIElementType.MEDIUM_POPUP, "AUTO-UPGRADED!");
										ui_manager[1].ui_element[newElement].display_string3 = "SHIP REPAIRED";
										ui_manager[1].ui_element[newElement].death_timer = 2.5f;
									} else {
										// Invoke Shop Screen Wind-Up...
										pause_state = 0;
										pause_shop = true;
										paused = true;
									}
								} else if (PowerupWave(wave_num) == true && item_manager.CurrentPowerups() == 0) {
									audio.PlayCue(1, SCREEN_CENTER );
									SpawnRandomPowerup(ARENA_CENTER);
								}
							} else {
								if (UpgradeWave(wave_num) == true) {
									player_manager.AddUpgradePoints(3);
									if (auto_upgrade == true) {
										UpgradeFill(player_manager.player[0]);
										player_manager.SetHealth(); // ?? bug fix
										int newElement = ui_manager[1].CreateUIElement(SCREEN_CENTER, 7000, UIElementType.MEDIUM_POPUP, "AUTO-UPGRADED!");
										ui_manager[1].ui_element[newElement].display_string3 = "SHIP REPAIRED";
										ui_manager[1].ui_element[newElement].death_timer = 2.5f;
									} else {
										// Invoke Shop Screen Wind-Up...
										pause_state = 0;
										pause_shop = true;
										paused = true;
									}
								}
							}
							
							ui_manager[1].DestroyType(UIElementType.ROUND_BONUS);
							ui_manager[1].DestroyType(UIElementType.BIG_POPUP);
							// The first upgrade wave, or any upgrade wave while tutorials are
							// forced, unlocks the shop. Unless auto-upgrade is on, it shows the
							// upgrade tutorial, and dismissing that opens the shop straight away.
							if (UpgradeWave(wave_num) == true) {
								if (upgrade_screen_unlocked == false || tutorial_force == true) {
									upgrade_screen_unlocked = true;
									
									if (auto_upgrade == false) {
										// Pop - Upgrade Tutorial Screen
										int newElement = ui_manager[2].CreateUIElement(SCREEN_CENTER, 9000, UIElementType.TUTORIAL);
										ui_manager[2].ui_element[newElement].special2 = (int)TutorialScreens.TD_UPGRADE;
										tutorial_screen_type = (int)TutorialScreens.TD_UPGRADE;
										paused = true;
										pause_timer = 0;
										tutorial_screen = true;
									}
									tutorial_force = false;
								}
							}
							
							hit_count = 0;
						}
					}
					
					break;
				// Volume falls linearly: (5 - t) * 0.2 is 1 at t = 0, 0.5 at 2.5 s and 0 at 5 s.
				// The prompt is created once after 5 s, and input is accepted after 1 s.
				case 9:
					// victory music fadeout
					audio.AdjustMusicVolume((5f - state_timer) * 0.2f);
					
					if (state_timer > 5f) {
						if (ui_manager[1].TypeExists(UIElementType.SMALL_POPUP) == false) {
							ui_manager[1].CreateUIElement(vec + Vector2.up * 320f, 7500, UIElementType.SMALL_POPUP, "PRESS ANY BUTTON TO CONTINUE");
						}
					} else {
						overlay_victory_pulse = 1.5f;
					}
					
					if (PressedAny() == true && state_timer > 1f) {
						audio.StopMusic();
						audio.AdjustMusicVolume(1f);
						ui_manager[1].DestroyAll();
					
						// Modes 0 to 4 continue through the story state into the next mode's start
						// wave with the meter stored. next_chapter tells setup to keep the meter.
						// Higher modes save and return to the main menu.
						if (GetModeNum(wave_num) < 5) {
							next_chapter = true;
							next_game_state = GameState.GS_STORY;
							sub_state = 0;
							
							start_wave = wave_num = GetStartWave(GetModeNum(wave_num) + 1);
							player_manager.StoreMeter();
						} else {
							AddToLifetimeScore();
							SaveStats();
							ResetGameplay();
						
							next_game_state = GameState.GS_MAIN_MENU;
							sub_state = 0;
						}
					}
				
					break;
				// This mirrors state 9 but ends in the ending state, unpausing and restoring
				// brightness first.
				case 6:
					// death music fadeout
					audio.AdjustMusicVolume((5f - state_timer) * 0.2f);
					
					if (state_timer > 5f) {
						if (ui_manager[1].TypeExists(UIElementType.SMALL_POPUP) == false) {
							ui_manager[1].CreateUIElement(vec + Vector2.up * 320f, 7500, UIElementType.SMALL_POPUP, "PRESS ANY BUTTON TO CONTINUE");
						}
					} else {
						overlay_victory_pulse = 1.5f;
					}
					
					if (PressedAny() == true && state_timer > 1f) {
						audio.StopMusic();
						audio.AdjustMusicVolume(1f);
						state_timer = 0;
						pause_state = 0;
						ui_manager[1].DestroyAll();
						paused = false;
						
						brightness_overload = 1f;
						
						next_game_state = GameState.GS_ENDING;
						sub_state = 0;
					}
				
					break;
				case 5:
					// The clearing band widens from the arena centre. At t = 0 both edges sit on
					// the centre; at t = 2 lt is 0 and rt is twice the centre x, covering the
					// whole arena just as the menu opens.
					float lt = ARENA_CENTER.x - ARENA_CENTER.x * state_timer * 0.5f;
					float rt = ARENA_CENTER.x + ARENA_CENTER.x * state_timer * 0.5f;
					
					// clear screen
					item_manager.DestroyRange (lt, rt);
					enemy_manager.DestroyRange (lt, rt);
					projectile_manager.DestroyRange (lt, rt);
					
					ach_consecutive_waves = 0;
					
					if (state_timer >= 2f) {
						
						// The chapter score is recorded with false here, against true on a chapter
						// win.
						ChapterScoreUpdate(GetModeNum(wave_num), score_chapter, false);
						
						achievements.AchieveVariety(14);//u - reset
						
						achievements.AchieveMax(U_BASE, score_total);

						AddToLifetimeScore();
						
						SaveStats();
						
						// death menu goes here
						ui_manager[1].DestroyAll();
						ResetUI();
						
						sub_state = 7;
						
						pause_state = 0;
						DeathMenu();
					}
					break;
				// DeathMenu is polled every frame once state 5 hands off.
				case 7:
					DeathMenu();
					break;
				default: break;
				}
				
				
				// Sound counts are reset before the managers update, so each frame's counts start
				// from zero.
				ResetSoundCounts();
				player_manager.Update();
				
				enemy_manager.Update();
				
				projectile_manager.Update();
				
				item_manager.Update();
				
				spawn_manager.Update();
				
				row_manager.Update();
				
				ui_manager[0].Update(true);
				ui_manager[1].Update(true);
				ui_manager[2].Update(true);
				
				particle_manager.Update();
				
				BackgroundUpdate();
				
				if (rainbow_super == true) {
					// The cycle wraps within 0 to 1 and advances 0.2 per second, so one full cycle
					// takes 5 s.
					rainbow_super_cycle = (rainbow_super_cycle + FRAMETIME_ACTUAL * 0.2f) % 1;
				}
				
				if (cheats_enabled == true) {
					// Tab or F1 clears enemies and projectiles across x from 0 to 1280.
					if (Input.GetKeyDown(KeyCode.Tab) == true || Input.GetKeyDown(KeyCode.F1) == true) {
						enemy_manager.DestroyRange(0f, 1280f);
						projectile_manager.DestroyRange(0f, 1280f);
					}
				}
			} else {
				if (tutorial_screen == true) {
					pause_timer += FRAMETIME_ACTUAL;
					
					// Input is ignored for the first 0.5 s of a tutorial. Dismissing the upgrade
					// tutorial on an upgrade wave keeps the game paused and sets pause_shop, so
					// the following frames run UpgradeShop.
					if (pause_timer > 0.5f && PressedAny() == true) {
						if ((UpgradeWave() == true && tutorial_screen_type == (int)TutorialScreens.TD_UPGRADE)) {
							pause_timer = 0;
							ui_manager[2].DestroyType(UIElementType.TUTORIAL);
							tutorial_screen = false;
							
							// go to open shop immediately after
							pause_shop = true;
							
						} else {
							paused = false;
							tutorial_screen = false;
							pause_timer = 0;
							ui_manager[2].DestroyType(UIElementType.TUTORIAL);
						}
					}
					
					// The UI layers keep updating while paused so the tutorial screen still
					// animates.
					ui_manager[0].Update(true);
					ui_manager[1].Update(true);
					ui_manager[2].Update(true);
				} else if (pause_shop == true) {
					UpgradeShop();
				} else {
					PauseMenu();
				}
				
				BackgroundUpdate();
			}
			
			// Sorting runs in both the paused and unpaused paths.
			projectile_manager.SortProjectiles();
			
			enemy_manager.SortEnemies();
		}
		
		/// <summary>
		/// Mode numbers 0 to 5 play the track with the same number; any other value falls back to
		/// track 0.
		/// </summary>
		public void PlayGameplayMusic ()
		{
			switch (GetModeNum()) {
			case 0: PlayMusicTrack(0);		break;
			case 1: PlayMusicTrack(1);		break;
			case 2: PlayMusicTrack(2);		break;
			case 3: PlayMusicTrack(3);		break;
			case 4: PlayMusicTrack(4);		break;
			case 5: PlayMusicTrack(5);		break;
			default:PlayMusicTrack(0);		break;
			}
		}
		
	}
}
