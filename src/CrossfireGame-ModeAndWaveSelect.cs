/*
 * Drives the chapter-select and wave-select screens as per-frame updates that switch on sub_state.
 * Sub-state 0 builds UI elements through ui_manager[1] and fills the grid_select navigation table,
 * sub-state 1 takes input after a half-second delay, and the chapter screen adds sub-state 2 for
 * an early-unlock popup. The chapter screen lays out two pages of six items, the second offset by
 * MS_PAGE_WIDTH, and scrolls between them by easing mode_select_scroll toward
 * mode_select_destination. Picking a chapter sets hyper_mode, mode_start and start_wave and hands
 * over to the wave screen, which sets starting wave, difficulty and the superfire starter before
 * moving to story or gameplay. Leaving a screen destroys its elements and resets sub_state to 0 so
 * the next screen rebuilds; WaveUnlocked checks a wave against stored stats.
 */
using UnityEngine;

namespace Crossfire
{
	public partial class CrossfireGame
	{
		#region Mode Select

		/// <summary>
		/// Runs every frame on the chapter screen. menu_ui and menu_rect slots 0–5 are first-page
		/// chapters, 6–11 second-page chapters reading stats[i - 6], 12 and 13 the page arrows,
		/// 14–17 the back and leaderboard buttons of each page.
		/// </summary>
		public void ModeSelectUpdate ()
		{
			Vector2 pos = Vector2.zero;
			// state_timer is reset to 0 whenever sub_state changes, so sub-state 1 can ignore
			// input for its first half second.
			state_timer += FRAMETIME_ACTUAL;

			switch (sub_state) {
				case 0:
					#region MODE SELECT INITIALIZATION

					// Screen Title
					pos = SCREEN_CENTER;
					ui_manager[1].CreateUIElement (pos - Vector2.up * OO_RIGHT, 7500, UIElementType.SCREEN_TITLE, "CHAPTER SELECT");

					// First Page Scores
					ui_manager[1].CreateUIElement (pos - Vector2.up * 220, 7500, UIElementType.MODE_SCORE, ConvertToScore (high_score_normal), ConvertToScore (score_comp_normal));

					// Second Page Scores
					ui_manager[1].CreateUIElement (pos - Vector2.up * 220 + Vector2.right * MS_PAGE_WIDTH, 7500, UIElementType.MODE_SCORE, ConvertToScore (high_score_dark), ConvertToScore (score_comp_dark));

					// Select Menu Backdrop
					ui_manager[1].CreateUIElement (SCREEN_CENTER + Vector2.up * 5, 1000, UIElementType.SELECT_BACKDROP);

					// Scroll
					mode_select_scroll = 0;

					// Only the first locked chapter that victory_points can pay for gets the
					// unlock offer; once one is marked this flag blocks later locked chapters from
					// being offered too.
					bool unlockable = true;

					#region FIRST PAGE

					// Build Level Items
					for (int i = 0; i < 6; i++) {
						pos = SCREEN_CENTER + Vector2.right * (mode_offsets_x [i] * MS_OFFSET_X) + Vector2.up * (mode_offsets_y [i] * MS_OFFSET_Y + MS_SMALL_Y_OFFSET);

						// While stats[5] has no wave in either mode, item 5 is pushed 2000 units
						// down out of view and items 3 and 4 shift half a column right to close
						// the gap; the second page repeats the same test.
						if (stats[5].high_wave == 0 && stats[5].high_wave_hyper == 0) {
							if (i == 5) {
								pos.y += 2000;
							}
							else if (i == 4 || i == 3) {
								pos.x += MS_OFFSET_X * 0.5f;
							}
						}

						// Level
						menu_ui [i] = ui_manager[1].CreateUIElement (pos, 7500, UIElementType.MODE_ITEM, i == 5 ? "EPILOGUE" : "CHAPTER");

						// Hit Stuff
						menu_rect [i] = RectButtonMode (pos);

						// Hide if locked, unless ready for unlock
						if (stats[i].high_wave < 1) {

							// A chapter with no high wave is locked, unless it is affordable and
							// no earlier chapter took the offer, in which case it is flagged
							// special3, which sub-state 1 treats as a request to open the unlock
							// popup.
							if (unlockable && victory_points >= GetModeUnlockCost (i)) {
								ui_manager[1].ui_element [menu_ui [i]].special3 = true;
								unlockable = false;
							}
							else {
								ui_manager[1].ui_element [menu_ui [i]].unlocked = false;
							}
						}

						// special2 carries the 1-based chapter number and display_string3 the
						// chapter's best normal score.
						ui_manager[1].ui_element [menu_ui [i]].special2 = i + 1;
						ui_manager[1].ui_element [menu_ui [i]].display_string3 = ConvertToScore (stats [i].high_score);
					}

					// An unlock offer exists, so the victory-point overlay is set to pulse.
					if (!unlockable) {
						overlay_victory_pulse = 1.5f;
					}

					#endregion

					#region SECOND PAGE

					// Build Level Items
					for (int i = 6; i < 12; i++) {
						// Reuses the first page's offset tables with index i - 6, shifted right by
						// one page; for example item 8 uses mode_offsets_x[2] and reads stats[2].
						pos = SCREEN_CENTER + Vector2.right * (mode_offsets_x [i - 6] * MS_OFFSET_X + MS_PAGE_WIDTH) + Vector2.up * (mode_offsets_y [i - 6] * MS_OFFSET_Y + MS_SMALL_Y_OFFSET);

						if (stats[5].high_wave == 0 && stats[5].high_wave_hyper == 0) {
							if (i == 11) {
								pos.y += 2000;
							}
							else if (i == 10 || i == 9) {
								pos.x += MS_OFFSET_X * 0.5f;
							}
						}

						// Level
						menu_ui [i] = ui_manager[1].CreateUIElement (pos, 7500, UIElementType.MODE_ITEM, i == 11 ? "EPILOGUE" : "CHAPTER");

						// Hit Stuff
						menu_rect [i] = RectButtonMode (pos);

						// Hide if locked
						if (stats[i - 6].high_wave_hyper < 1) {
							// Second-page chapters open only by their hyper high wave and never
							// receive the early-unlock offer.
							ui_manager[1].ui_element [menu_ui [i]].unlocked = false;
						}

						// special marks second-page items, and special2 = i - 5 keeps their
						// numbering at 1–6.
						ui_manager[1].ui_element [menu_ui [i]].special = true;
						ui_manager[1].ui_element [menu_ui [i]].special2 = i - 5;
						ui_manager[1].ui_element [menu_ui [i]].display_string3 = ConvertToScore (stats [i - 6].high_score_hyper);
					}

					// Both epilogue items are also locked, on top of being moved off-screen above,
					// until stats[5] shows progress.
					if (stats[5].high_wave == 0 && stats[5].high_wave_hyper == 0) {
						ui_manager[1].ui_element [menu_ui [5]].unlocked = false;
						ui_manager[1].ui_element [menu_ui [11]].unlocked = false;
					}

					#endregion

					#region NAVIGATION

					/// Navigation

					// Arrow Right
					pos = SCREEN_CENTER + Vector2.up * 230;
					pos.x += 380;
					menu_ui [12] = ui_manager[1].CreateUIElement (pos, 8000, UIElementType.MODE_ARROW);
					menu_rect [12] = RectButtonIcon (pos);

					pos.x = SCREEN_CENTER.x - 380 + MS_PAGE_WIDTH;
					menu_ui [13] = ui_manager[1].CreateUIElement (pos, 8000, UIElementType.MODE_ARROW);
					ui_manager[1].ui_element [menu_ui [13]].special = true;
					ui_manager[1].ui_element [menu_ui [13]].unlocked = false;
					menu_rect [13] = RectButtonIcon (pos);

					// The right arrow stays disabled until stats[0].high_wave_hyper is at least 1;
					// the arrow block after the switch repeats this test every frame.
					if (stats [0].high_wave_hyper < 1) {
						ui_manager[1].ui_element [menu_ui [12]].unlocked = false;
					}

					// Back
					pos = SCREEN_CENTER + Vector2.up * 300;
					menu_ui [14] = ui_manager[1].CreateUIElement (pos, 7500, UIElementType.MODE_ARROW, "BACK");
					menu_rect [14] = RectButtonSmall (pos);

					pos = SCREEN_CENTER + Vector2.up * 230;
					menu_ui [15] = ui_manager[1].CreateUIElement (pos, 7500, UIElementType.MODE_ARROW, "LEADERBOARDS");
					menu_rect [15] = RectButtonSmall (pos);

					// Back
					pos = SCREEN_CENTER + Vector2.up * 300;
					pos.x += MS_PAGE_WIDTH;
					menu_ui [16] = ui_manager[1].CreateUIElement (pos, 7500, UIElementType.MODE_ARROW, "BACK");
					menu_rect [16] = RectButtonSmall (pos);
					ui_manager[1].ui_element [menu_ui [16]].special = true;

					pos = SCREEN_CENTER + Vector2.up * 230;
					pos.x += MS_PAGE_WIDTH;
					menu_ui [17] = ui_manager[1].CreateUIElement (pos, 7500, UIElementType.MODE_ARROW, "LEADERBOARDS");
					menu_rect [17] = RectButtonSmall (pos);
					ui_manager[1].ui_element [menu_ui [17]].special = true;

					#endregion

					#region MENU GRID

					// Each grid row takes ten entries starting at row * 10; its first two entries
					// match the column range filled after them, e.g. row 2 holds 3 and 6 and fills
					// entries 23 to 26. Row 0 holds the top chapters of both pages (0, 1, 2 | 6,
					// 7, 8) and row 1 the bottom ones.
					grid_select [0] = 2;
					grid_select [1] = 7;

					grid_select [2] = 0;
					grid_select [3] = 1;
					grid_select [4] = 2;
					grid_select [5] = 6;
					grid_select [6] = 7;
					grid_select [7] = 8;

					grid_select [10] = 2;
					grid_select [11] = 7;
					grid_select [12] = 3;
					grid_select [13] = 4;
					grid_select [14] = 5;
					grid_select [15] = 9;
					grid_select [16] = 10;
					grid_select [17] = 11;

					// Row 2 reads left to right: first-page leaderboards, right arrow, left arrow,
					// second-page leaderboards.
					grid_select [20] = 3;
					grid_select [21] = 6;
					grid_select [23] = 15;
					grid_select [24] = 12;
					grid_select [25] = 13;
					grid_select [26] = 17;

					// Row 3 lists each back button twice, so 14 fills columns 3–4 and 16 fills
					// columns 5–6.
					grid_select [30] = 3;
					grid_select [31] = 6;
					grid_select [33] = 14;
					grid_select [34] = 14;
					grid_select [35] = 16;
					grid_select [36] = 16;

					grid_rows = 4;

					// First Level Select
					menu_selection = mode_start + (hyper_mode ? 6 : 0);
					SetGridSelect (menu_selection);

					HighlightSelection (18, 1, menu_selection);
					// Copying the destination into the scroll skips the easing so the screen opens
					// already at that page.
					mode_select_scroll = mode_select_destination;

					#endregion

					#region STATE CONTROL

					// Next Update Stage
					sub_state = 1;
					state_timer = 0;

					#endregion

					#endregion

					break;

				case 1:
					// Buffering
					float virtual_selection_scroll = mode_select_scroll * 0.91f + mode_select_destination * 0.09f;
					mode_select_scroll = virtual_selection_scroll * FRAMETIME_RATIO + mode_select_scroll * (1 - FRAMETIME_RATIO);

					if (state_timer > 0.5f) {
						// Input is read only within 100 units of either resting position, 0 or
						// -MS_PAGE_WIDTH, so presses while a page is sliding are ignored.
						if (mode_select_scroll < -MS_PAGE_WIDTH + 100 || mode_select_scroll > -100) {

							// Scroll
							if (UpdateMenuSelectionScroll (18, 18, 1, mode_select_scroll)) {
								HighlightSelection (18, 1, menu_selection);
								audio.PlayCueUI (33);

								// Scroll to left page
								if (menu_selection < 6) {
									mode_select_destination = 0;
								}
								// Scroll to right page
								else if (menu_selection < 12) {
									mode_select_destination = -MS_PAGE_WIDTH;
								}

								// Redirect hidden positions
								if (grid_select_row == 3) {
									if (grid_select_column == 4) {
										grid_select_column = 3;
									}
									else if (grid_select_column == 5) {
										grid_select_column = 6;
									}
								}
							}

							// Back is turned into the first-page back button, then handled by the
							// Enter branch below.
							if (PressedBack ()) {
								menu_selection = 14;
							}

							// Selection
							if (PressedEnter () || PressedBack ()) {
								HighlightSelection (18, 1, menu_selection);

								if (menu_selection > -1) {
									// Leaderboard buttons open board 0 from the first page and
									// board 8 from the second, always at page 0.
									if (menu_selection == 15 || menu_selection == 17) {
										audio.PlayCueUI (35);
										ui_manager[1].DestroyAll ();
										next_game_state = GameState.GS_LEADERBOARDS;

										if (menu_selection == 15) {
											leaderboard_id = 0;
										}
										else {
											leaderboard_id = 8;
										}
										leaderboard_page = 0;

										sub_state = 0;
									}
									else if (menu_selection == 14 || menu_selection == 16) {
										ui_manager[1].DestroyAll ();
										next_game_state = GameState.GS_MAIN_MENU;
										sub_state = 0;
										audio.PlayCueUI (35);
									}
									else if (menu_selection == 13) {
										audio.PlayCueUI (31);
										mode_select_destination = 0;
									}
									else if (menu_selection == 12) {
										audio.PlayCueUI (31);
										mode_select_destination = -MS_PAGE_WIDTH;
									}
									// Unlock first
									else if (menu_selection < 12) {
										// special3 was set during sub-state 0 for the single
										// affordable locked chapter.
										if (ui_manager[1].ui_element [menu_ui [menu_selection]].special3) {
											audio.PlayCueUI (35);
											unlock_selection = menu_selection;
											ui_manager[1].DestroyAll ();
											pos = SCREEN_CENTER - Vector2.up * 240;

											ui_manager[1].CreateUIElement (pos, 8000, UIElementType.MEDIUM_POPUP, "CHAPTER " + (menu_selection + 1), string.Empty, ConvertToScore (GetModeUnlockCost (menu_selection)) + " VICTORY POINTS");

											pos.y += MENU_SPACING_LARGE;
											ui_manager[1].CreateUIElement (pos, 7000, UIElementType.POPUP_TEXT, "UNLOCK CHAPTER " + (menu_selection + 1) + " EARLY");

											pos.y += MENU_SPACING_LARGE;
											menu_ui [0] = ui_manager[1].CreateUIElement (pos, 8000, UIElementType.MEDIUM_MENU_ITEM, "UNLOCK");
											menu_rect [0] = RectButtonSmall (pos);

											pos.y += MENU_SPACING_LARGE;
											menu_ui [1] = ui_manager[1].CreateUIElement (pos, 8000, UIElementType.MEDIUM_MENU_ITEM, "BACK");
											menu_rect [1] = RectButtonSmall (pos);
											// The popup reuses menu_ui slots 0 (UNLOCK) and 1
											// (BACK), with BACK preselected.
											menu_selection = 1;
											HighlightSelection (2, 1, menu_selection);

											// Next Update Stage
											sub_state = 2;
											state_timer = 0;
										}
										// Regular
										else {
											ui_manager[1].DestroyAll ();
											// hyper_mode is set only for second-page items and
											// forced off while dark_coming_soon is set; mode_start
											// strips the page offset, e.g. selection 8 gives 2.
											hyper_mode = (dark_coming_soon || menu_selection < 6 ? false : true);
											mode_start = (menu_selection < 6 ? menu_selection : menu_selection - 6);
											wave_start = 0;

											// A negative difficulty becomes 1, and difficulty 0 is
											// raised to 1 in hyper mode, where the wave screen
											// locks difficulty 0.
											if (difficulty < 0) {
												difficulty = (hyper_mode ? 1 : 1);
											}
											else if (difficulty == 0 && hyper_mode) {
												difficulty = 1;
											}

											// start_wave and wave_num both begin at the chapter's
											// first wave; the wave screen may move them later.
											wave_num = start_wave = GetStartWave (mode_start);

											next_game_state = GameState.GS_WAVE_SELECT;

											sub_state = 0;
											audio.PlayCueUI (35);
											UpdateUIColors ();
										}
									}
								} // selection > -1
							} // Pressed Enter

						} // If Testing Scroll values	

					} // If state_timer

					break;

				case 2:
					// Keeps the victory-point overlay pulsing while the popup is open.
					overlay_victory_pulse = 1.5f;

					if (UpdateMenuSelection (2, 1)) {
						HighlightSelection (2, 1, menu_selection);

						audio.PlayCueUI (33);
					}

					// Back
					if (PressedBack ()) {
						// Back maps to the popup's BACK item and is then handled like Enter.
						menu_selection = 1;
					}

					// Pressed Select
					if (PressedEnter () || PressedBack ()) {
						HighlightSelection (2, 1, menu_selection);

						switch (menu_selection) {
							// Unlock
							case 0:
								audio.PlayCueUI (28);

								// Spends the cost and records the chapter's start wave from
								// start_waves as reached in both modes, which the rebuild in
								// sub-state 0 reads as progress.
								victory_points -= GetModeUnlockCost (unlock_selection);
								stats [unlock_selection].high_wave = start_waves[unlock_selection];
								stats [unlock_selection].high_wave_hyper = start_waves[unlock_selection];

								upgrade_screen_unlocked = true;
								SaveStats ();

								// Both choices destroy the popup and return to sub-state 0, which
								// rebuilds the whole chapter screen.
								sub_state = 0;
								state_timer = 0;
								ui_manager[1].DestroyAll ();
								break;

							// Back
							case 1:
								audio.PlayCueUI (35);
								sub_state = 0;
								state_timer = 0; 
								ui_manager[1].DestroyAll ();
								break;
						} // menu_selection
					}

					break;
			}

			// Arrow Highlights
			if (stats [0].high_wave_hyper < 1) {
				ui_manager[1].ui_element [menu_ui [13]].unlocked = false;
				ui_manager[1].ui_element [menu_ui [12]].unlocked = false;
				ui_manager[1].ui_element [menu_ui [16]].unlocked = false;
				ui_manager[1].ui_element [menu_ui [17]].unlocked = false;
			}
			else if (mode_select_destination < -MS_PAGE_WIDTH / 2) {
				ui_manager[1].ui_element [menu_ui [13]].unlocked = true;
				ui_manager[1].ui_element [menu_ui [12]].unlocked = false;
				ui_manager[1].ui_element [menu_ui [16]].unlocked = true;
				ui_manager[1].ui_element [menu_ui [17]].unlocked = true;
				ui_manager[1].ui_element [menu_ui [14]].unlocked = false;
				ui_manager[1].ui_element [menu_ui [15]].unlocked = false;
			}
			else {
				ui_manager[1].ui_element [menu_ui [13]].unlocked = false;
				ui_manager[1].ui_element [menu_ui [12]].unlocked = true;
				ui_manager[1].ui_element [menu_ui [16]].unlocked = false;
				ui_manager[1].ui_element [menu_ui [17]].unlocked = false;
				ui_manager[1].ui_element [menu_ui [14]].unlocked = true;
				ui_manager[1].ui_element [menu_ui [15]].unlocked = true;
			}

			// Fix Arrow Selections
			if (mode_select_scroll < -MS_PAGE_WIDTH / 2) {
				if (menu_selection == 12) {
					menu_selection = 13;
					SetGridSelect (menu_selection);
					HighlightSelection (18, 1, menu_selection);
				}
			}
			else {
				if (menu_selection == 13) {
					menu_selection = 12;
					SetGridSelect (menu_selection);
					HighlightSelection (18, 1, menu_selection);
				}
			}

			// Menu
			MenuUpdate ();
		}

		#endregion

		#region Wave Select

		/// <summary>
		/// Runs every frame on the wave screen. Slots 0 to WAVE_STARTS - 1 are start buttons, then
		/// three difficulty items, the superfire toggle, START and BACK, so every index here is
		/// relative to WAVE_STARTS.
		/// </summary>
		public void WaveSelectUpdate ()
		{
			Vector2 pos = Vector2.zero;
			overlay_victory_pulse = 1;
			state_timer += FRAMETIME_ACTUAL;

			// Recomputed every frame from the current chapter so all WAVE_STARTS-relative indices
			// agree with it.
			WAVE_STARTS = GetModeStarts (mode_start);

			switch (sub_state) {
				case 0:
					#region WAVE_SELECT INITIALIZATION

					// Screen Title
					pos = SCREEN_CENTER - Vector2.up * OO_RIGHT;
					ui_manager[1].CreateUIElement (pos, 7500, UIElementType.SCREEN_TITLE, GetWorldName(start_wave));

					// Top Bar
					pos.y += 50;
					ui_manager[1].CreateUIElement (pos, 7500, UIElementType.SMALL_POPUP, "STARTING WAVE");

					#region START

					// Build Buttons
					pos.y += MENU_SPACING_SMALL;

					// Buttons sit ten waves apart from the chapter's first wave; with three or
					// more they spread by (i - 1) * WS_STEP_WIDTH, so button 0 sits one step left
					// of centre, and with fewer than three no offset is applied.
					for (int i = 0; i < WAVE_STARTS; i++) {
						Vector2 offset;

						if (WAVE_STARTS < 3) {
							offset = Vector2.zero;
						}
						else {
							offset = Vector2.right * ((i - 1) * WS_STEP_WIDTH);
						}

						int start_wave_local = GetStartWave (mode_start) + i * 10;

						// The label counts from the chapter start, i * 10 + 1, so button 2 reads
						// "21".
						menu_ui [i] = ui_manager[1].CreateUIElement (pos + offset, 7500, UIElementType.WAVE_ITEM, (start_wave_local - GetStartWave (mode_start) + 1).ToString ());
						menu_rect [i] = RectButtonWave (pos + offset);

						// A start button stays locked until the chapter's high wave for the
						// current mode reaches that wave.
						if (hyper_mode) {
							if (stats [mode_start].high_wave_hyper < start_wave_local) {
								ui_manager[1].ui_element [menu_ui [i]].unlocked = false;
							}
						}
						else {
							if (stats [mode_start].high_wave < start_wave_local) {
								ui_manager[1].ui_element [menu_ui [i]].unlocked = false;
							}
						}

						ui_manager[1].ui_element [menu_ui [i]].display_string2 = GetUpgradePoints(start_wave_local).ToString ();
					}

					#endregion

					#region DIFFICULTY

					pos.y += 90;

					ui_manager[1].CreateUIElement (pos, 7500, UIElementType.SMALL_POPUP, "DIFFICULTY");

					pos.y += 90;

					pos.x -= WS_STEP_WIDTH;

					// In hyper mode the first difficulty is locked, and the score multipliers
					// shown differ per mode.
					menu_ui [WAVE_STARTS + 0] = ui_manager[1].CreateUIElement (pos, 7500, UIElementType.DIFFICULTY_ITEM, d_name [0]);
					if (hyper_mode) {
						ui_manager[1].ui_element [menu_ui [WAVE_STARTS + 0]].unlocked = false;
						ui_manager[1].ui_element [menu_ui [WAVE_STARTS + 0]].display_string2 = "NOT IN DARK";
					}
					else {
						ui_manager[1].ui_element [menu_ui [WAVE_STARTS + 0]].display_string2 = "1X SCORE";
					}
					menu_rect [WAVE_STARTS + 0] = RectButtonWave (pos);

					pos.x += WS_STEP_WIDTH;
					menu_ui [WAVE_STARTS + 1] = ui_manager[1].CreateUIElement (pos, 7500, UIElementType.DIFFICULTY_ITEM, d_name [1]);
					ui_manager[1].ui_element [menu_ui [WAVE_STARTS + 1]].display_string2 = hyper_mode ? "3X SCORE" : "2X SCORE";
					menu_rect [WAVE_STARTS + 1] = RectButtonWave (pos);

					pos.x += WS_STEP_WIDTH;
					menu_ui [WAVE_STARTS + 2] = ui_manager[1].CreateUIElement (pos, 7500, UIElementType.DIFFICULTY_ITEM, d_name [2]);
					ui_manager[1].ui_element [menu_ui [WAVE_STARTS + 2]].display_string2 = hyper_mode ? "5X SCORE" : "3X SCORE";
					menu_rect [WAVE_STARTS + 2] = RectButtonWave (pos);

					// The third difficulty stays locked until unlocks.unlock_complete[1] is set.
					if (!unlocks.unlock_complete [1]) {
						ui_manager[1].ui_element [menu_ui [WAVE_STARTS + 2]].unlocked = false;
					}

					#endregion

					pos.x -= WS_STEP_WIDTH;
					pos.y += MENU_SPACING_SMALL;
					// starter_ui is kept so the toggle can rewrite this label later.
					starter_ui = ui_manager[1].CreateUIElement (pos, 7500, UIElementType.SMALL_POPUP, "START WITH 2 SUPERFIRE SEGMENTS - OFF");

					pos.y += 50;
					menu_ui [WAVE_STARTS + 3] = ui_manager[1].CreateUIElement (pos, 7500, UIElementType.MENU_ITEM, ConvertToScore (1000));
					ui_manager[1].ui_element [menu_ui [WAVE_STARTS + 3]].special2 = 1;
					// The superfire item is enabled only with at least 1000 victory points.
					ui_manager[1].ui_element [menu_ui [WAVE_STARTS + 3]].unlocked = (victory_points >= 1000 ? true : false);
					menu_rect [WAVE_STARTS + 3] = RectButtonSmall (pos);

					pos = SCREEN_CENTER + Vector2.up * 220;
					menu_ui [WAVE_STARTS + 4] = ui_manager[1].CreateUIElement (pos, 7500, UIElementType.MEDIUM_MENU_ITEM, "START");
					menu_rect [WAVE_STARTS + 4] = RectButtonLarge (pos);

					pos = SCREEN_CENTER + Vector2.up * 300;
					menu_ui [WAVE_STARTS + 5] = ui_manager[1].CreateUIElement (pos, 7500, UIElementType.MENU_ITEM, "BACK");
					menu_rect [WAVE_STARTS + 5] = RectButtonSmall (pos);

					#endregion

					#region MENU GRID

					// Same row layout as the chapter screen: with three start buttons row 0 spans
					// columns 2–4, otherwise it holds only button 0 at column 3. Row 1 holds the
					// difficulties, rows 2–4 the toggle, START and BACK.
					if (WAVE_STARTS == 3) {
						grid_select [0] = 2;
						grid_select [1] = 4;
						grid_select [2] = 0;
						grid_select [3] = 1;
						grid_select [4] = 2;
					}
					else {
						grid_select [0] = 3;
						grid_select [1] = 3;
						grid_select [3] = 0;
					}

					grid_select [10] = 2;
					grid_select [11] = 4;
					grid_select [12] = WAVE_STARTS;
					grid_select [13] = WAVE_STARTS + 1;
					grid_select [14] = WAVE_STARTS + 2;

					grid_select [20] = 3;
					grid_select [21] = 3;
					grid_select [23] = WAVE_STARTS + 3;

					grid_select [30] = 3;
					grid_select [31] = 3;
					grid_select [33] = WAVE_STARTS + 4;

					grid_select [40] = 3;
					grid_select [41] = 3;
					grid_select [43] = WAVE_STARTS + 5;

					grid_rows = 5;

					// START is preselected.
					menu_selection = WAVE_STARTS + 4;
					SetGridSelect (menu_selection);

					HighlightSelection (WAVE_STARTS + 6, 1, menu_selection);

					#endregion

					#region STATE CONTROL

					// Next Update Stage
					sub_state = 1;
					state_timer = 0;

					#endregion

					break;

				case 1:

					if (state_timer > 0.5f) {
						// Menu
						if (UpdateMenuSelectionGrid (WAVE_STARTS + 6, 1)) {
							HighlightSelection (WAVE_STARTS + 6, 1, menu_selection);
							audio.PlayCueUI (33);
						}

						// Back
						if (PressedBack ()) {
							menu_selection = WAVE_STARTS + 5;
						}

						// Selection
						if (PressedEnter () || PressedBack ()) {
							HighlightSelection (WAVE_STARTS + 6, 1, menu_selection);

							if (menu_selection > -1) {
								// Starting Wave
								if (menu_selection < WAVE_STARTS) {
									// wave_start stores the button index, not a wave number; START
									// converts it.
									wave_start = menu_selection;

									audio.PlayCueUI (31);
								}
								// Difficulty
								else if (menu_selection < WAVE_STARTS + 3) {
									// difficulty becomes 0, 1 or 2, the offset of the chosen item.
									difficulty = menu_selection - WAVE_STARTS;

									audio.PlayCueUI (31);
								}
								// Superfire Starter
								else if (menu_selection < WAVE_STARTS + 4) {
									// Toggling only flips the flag and labels; no victory points
									// are taken here.
									super_starter = !super_starter;

									ui_manager[1].ui_element [starter_ui].display_string = "START WITH 2 SUPERFIRE SEGMENTS - " + (super_starter ? "ON" : "OFF");
									ui_manager[1].ui_element [menu_ui [WAVE_STARTS + 3]].display_string = (super_starter ? "USED ON START" : ConvertToScore (1000));

									if (super_starter) {
										audio.PlayCueUI (28);
									}
									else {
										audio.PlayCueUI (29);
									}
								}
								else if (menu_selection < WAVE_STARTS + 5) {
									ui_manager[1].DestroyAll ();

									// Starting Wave
									start_wave = wave_num = GetStartWave (mode_start) + wave_start * 10;
									new_upgrades = true;
									ach_consecutive_waves = 0;
									next_chapter = false;

									audio.PlayCueUI (35);

									Playtomic.Log.Play ();
									Playtomic.Log.ForceSend();

									// The first start button goes through the story screen; later
									// ones go straight to gameplay.
									if (wave_start == 0) {
										next_game_state = GameState.GS_STORY;
									}
									else {
										next_game_state = GameState.GS_GAMEPLAY;
										border_fade_out = false;
									}

									sub_state = 0;
								}
								else if (menu_selection < WAVE_STARTS + 6) {
									ui_manager[1].DestroyAll ();
									next_game_state = GameState.GS_MODE_SELECT;
									// Leaving clears super_starter so the toggle does not carry
									// over to another chapter.
									super_starter = false;

									sub_state = 0;
									audio.PlayCueUI (35);
								}
							} // selection > -1
						} // Pressed Enter
					} // state_timer

					break;
			}

			// Fix special to be correct
			for (int i = WAVE_STARTS; i < WAVE_STARTS + 3; ++i) {
				ui_manager[1].ui_element [menu_ui [i]].special = false;
			}
			ui_manager[1].ui_element [menu_ui [WAVE_STARTS + difficulty]].special = true;

			for (int i = 0; i < WAVE_STARTS; ++i) {
				ui_manager[1].ui_element [menu_ui [i]].special = false;
			}
			ui_manager[1].ui_element [menu_ui [wave_start]].special = true;

			// Menu
			MenuUpdate ();
		}

		#endregion

		#region ModeSelect Functions

		/// <summary>
		/// GetModeNum maps the wave to its chapter, whose high wave for the chosen mode must be at
		/// least the wave; -1 returns false before any lookup.
		/// </summary>
		public bool WaveUnlocked (int wave, bool hyper)
		{
			if (wave == -1) {
				return false;
			}

			int mode = GetModeNum (wave);

			if (hyper) {
				return stats[mode].high_wave_hyper >= wave;
			}
			else {
				return stats[mode].high_wave >= wave;
			}
		}

		#endregion
	}
}
