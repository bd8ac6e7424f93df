/*
 * Runs the unlocks, controls, options, ending and story screens as per-frame state machines keyed
 * on sub_state. Each Update method adds the frame time to state_timer, builds its UI in sub_state
 * 0, handles input in later sub-states, and always finishes with MenuUpdate. To leave a screen,
 * the code destroys the UI manager's elements, sets next_game_state and resets sub_state to 0, so
 * the next screen starts by building itself; leaving from in-game options restores old_sub_state
 * instead. The screens share menu_ui, menu_rect and menu_selection, so each index means something
 * different on each screen. The story and ending screens schedule when each text element appears
 * through its anim_state4 value.
 */
using UnityEngine;

namespace Crossfire {
public partial class CrossfireGame {

	/// <summary>
	/// Case 0 builds ten unlock entries in two columns, a BACK item and a navigation grid. Case 1
	/// picks an entry, case 2 confirms a purchase, case 4 shows the "not enough points" page and
	/// case 3 leaves the screen.
	/// </summary>
	public void UnlocksUpdate() {
		Vector2 position = SCREEN_CENTER;

		state_timer += FRAMETIME_ACTUAL;
		overlay_victory_pulse = 1.5f;
		switch (sub_state) {
			case 0:
			{
				position = SCREEN_CENTER;
				ui_manager[2].CreateUIElement(position - Vector2.up * OO_RIGHT, 7500, UIElementType.SCREEN_TITLE, "UNLOCKS");
				// The left column starts 230 up and 280 left of centre, and each entry shifts y by
				// BORDERS_THICK; the right column mirrors this 280 to the right.
				position = SCREEN_CENTER - Vector2.up * 230 - Vector2.right * 280;
				int j = 0;
				// have_all is cleared only by the five left-column entries (indices 0–4). The
				// right column never changes it.
				bool have_all = true;
				for (j=0;j<5;++j) {
					menu_ui[j] = ui_manager[2].CreateUIElement(position, 7000, UIElementType.UNLOCK, unlocks.unlock_name[j], ConvertToScore(unlocks.unlock_vp[j]));
					// The element's unlocked flag is the inverse of unlock_complete, so it is true
					// for entries that have not been bought yet.
					ui_manager[2].ui_element[menu_ui[j]].unlocked = !unlocks.unlock_complete[j];
					menu_rect[j] = RectButtonSmall(position);

					position.y += BORDERS_THICK;
					if (!unlocks.unlock_complete[j]) have_all = false;
				}
				if (dark_coming_soon) ui_manager[2].ui_element[menu_ui[0]].special = true;
				position = SCREEN_CENTER - Vector2.up * 230 + Vector2.right * 280;
				for (j=5;j<10;++j) {
					menu_ui[j] = ui_manager[2].CreateUIElement(position, 7000, UIElementType.UNLOCK, unlocks.unlock_name[j], ConvertToScore(unlocks.unlock_vp[j]));
					ui_manager[2].ui_element[menu_ui[j]].unlocked = !unlocks.unlock_complete[j];
					menu_rect[j] = RectButtonSmall(position);

					position.y += BORDERS_THICK;
				}
				// Both loops have finished, so j is 10 here. BACK therefore goes into menu_ui[10]
				// and menu_rect[10], centred horizontally below the right column.
				position.y += 20;
				position.x = SCREEN_CENTER.x;
				menu_ui[j] = ui_manager[2].CreateUIElement(position, 7000, UIElementType.MEDIUM_MENU_ITEM, "BACK");
				menu_rect[j] = RectButtonLarge(position);

				Debug.Log("Grid select, Part 1");
				// Row i of the grid puts left entry i in column 2 and right entry i + 5 in column
				// 3; for example, row 2 holds 2 and 7. The last row holds only BACK (index 10): it
				// goes in the right slot when have_all is true and in the left slot otherwise, and
				// the other slot is -1.
				grid_rows = 6;
				int i;
				for (i=0;i<grid_rows;++i) {
					grid_select[i * grid_max_columns + 0] = 2;
					grid_select[i * grid_max_columns + 1] = 3;
					if (i < (grid_rows - 1)) {
						grid_select[i * grid_max_columns + 2] = i;
						grid_select[i * grid_max_columns + 3] = i + grid_rows - 1;
					} else {
						if (have_all) {
							grid_select[i * grid_max_columns + 0] = 3;
							grid_select[i * grid_max_columns + 1] = 3;
							grid_select[i * grid_max_columns + 2] = -1;
							grid_select[i * grid_max_columns + 3] = j;
						} else {
							grid_select[i * grid_max_columns + 1] = 2;
							grid_select[i * grid_max_columns + 2] = j;
							grid_select[i * grid_max_columns + 3] = -1;
						}
					}
				}
				// Selection starts on BACK. The do-while then moves down at least once and repeats
				// until SelectionUnlocked accepts the current grid cell, so the first highlight
				// lands on the first accepted cell below BACK.
				menu_selection = j;
				SetGridSelect(menu_selection);
				do {
					GridSelectDown();
				} while (!SelectionUnlocked(2, GridSelection()));
				menu_selection = GridSelection();
				HighlightSelection(UNLOCKS_MAX, 2, menu_selection);
				sub_state = 1;
				state_timer = 0;
				break;
			}
			case 1:
			{
				// state_timer was reset when the page was built, so input is ignored for the first
				// half second.
				if (state_timer > 0.5f) {
					if (UpdateMenuSelectionGrid(UNLOCKS_MAX, 2)) {
						HighlightSelection(UNLOCKS_MAX, 2, menu_selection);
						audio.PlayCueUI(33);
					}
					// The back button forces the selection to BACK (10), so the branch below
					// handles both Enter on BACK and the back button the same way.
					if (PressedBack()) menu_selection = 10;
					if (PressedEnter() || PressedBack()) {
						HighlightSelection(UNLOCKS_MAX, 2, menu_selection);
						audio.PlayCueUI(35);
						if (menu_selection == 10) {
							sub_state = 3;
							state_timer = 0;
						} else if (!unlocks.unlock_complete[menu_selection]) {
							if (unlocks.unlock_coming_soon[menu_selection] && dark_coming_soon) {

							} else if (unlocks.unlock_vp[menu_selection] <= victory_points) {
								// unlock_selection keeps the chosen index because menu_selection
								// is reused for the two-button confirm page below.
								unlock_selection = menu_selection;
								// The list is destroyed before the detail page is built, so
								// menu_ui[0] and menu_ui[1] now refer to the UNLOCK and BACK
								// buttons.
								ui_manager[2].DestroyAll();
								position = SCREEN_CENTER - Vector2.up * 240;
								ui_manager[2].CreateUIElement(position, 8000, UIElementType.SCREEN_TITLE, unlocks.unlock_name[menu_selection], "", ConvertToScore(unlocks.unlock_vp[menu_selection]) + " VICTORY POINTS");
								position.y += MENU_SPACING_LARGE;
								ui_manager[2].CreateUIElement(position, 7000, UIElementType.SMALL_POPUP, unlocks.unlock_desc[menu_selection]);
								position.y += MENU_SPACING_LARGE;
								menu_ui[0] = ui_manager[2].CreateUIElement(position, 8000, UIElementType.MEDIUM_MENU_ITEM, "UNLOCK");
								menu_rect[0] = RectButtonSmall(position);
								position.y += MENU_SPACING_LARGE;
								menu_ui[1] = ui_manager[2].CreateUIElement(position, 8000, UIElementType.MEDIUM_MENU_ITEM, "BACK");
								menu_rect[1] = RectButtonSmall(position);
								menu_selection = 0;
								HighlightSelection(2, 2, menu_selection);
								sub_state = 2;
								state_timer = 0;
							} else {
								// The entry costs more than victory_points, so this page offers
								// only BACK and moves to sub_state 4.
								ui_manager[2].DestroyAll();
								position = SCREEN_CENTER - Vector2.up * 240;
								ui_manager[2].CreateUIElement(position, 8000, UIElementType.SCREEN_TITLE, unlocks.unlock_name[menu_selection], "", ConvertToScore(unlocks.unlock_vp[menu_selection]) + " VICTORY POINTS");
								position.y += MENU_SPACING_LARGE;
								ui_manager[2].CreateUIElement(position, 7000, UIElementType.SMALL_POPUP, unlocks.unlock_desc[menu_selection]);
								position.y += 160;
								ui_manager[2].CreateUIElement(position, 7000, UIElementType.SMALL_POPUP, "NOT ENOUGH VICTORY POINTS TO UNLOCK");
								position.y += MENU_SPACING_LARGE;
								menu_ui[0] = ui_manager[2].CreateUIElement(position, 8000, UIElementType.MEDIUM_MENU_ITEM, "BACK");
								menu_rect[0] = RectButtonSmall(position);
								menu_selection = 0;
								HighlightSelection(1, 2, menu_selection);
								sub_state = 4;
								state_timer = 0;
							}
						}
					}
				}
				break;
			}
			case 2:
			{
				// The confirm page has two items, with back mapped to item 1. The cost was already
				// checked in case 1, so UNLOCK subtracts it without checking again.
				if (UpdateMenuSelection(2, 2)) {
					HighlightSelection(2, 2, menu_selection);
					audio.PlayCueUI(33);
				}
				if (PressedBack()) menu_selection = 1;
				if (PressedEnter() || PressedBack()) {
					HighlightSelection(2, 2, menu_selection);
					switch (menu_selection) {
						case 0:
							audio.PlayCueUI(23);
							victory_points -= unlocks.unlock_vp[unlock_selection];
							unlocks.unlock_complete[unlock_selection] = true;
							unlocks.NewUnlock(unlock_selection);
							// Going back to sub_state 0 rebuilds the whole list, which picks up
							// the new completion state and the reduced point total.
							sub_state = 0;
							state_timer = 0;
							ui_manager[2].DestroyAll();	
						break;
						case 1:
							audio.PlayCueUI(35);
							sub_state = 0;
							state_timer = 0;
							ui_manager[2].DestroyAll();
						break;
					}
				}
				break;
			}
			case 3:
			{
				// If options were opened during play, control returns to gameplay with
				// old_sub_state restored and pause_state cleared; otherwise it returns to the main
				// menu.
				if (ingame_options) {
					ui_manager[2].DestroyAll();
					next_game_state = GameState.GS_GAMEPLAY;
					sub_state = old_sub_state;
					pause_state = 0;
				} else {
					ui_manager[2].DestroyAll();
					next_game_state = GameState.GS_MAIN_MENU;
					sub_state = 0;
				}
				break;
			}
			case 4:
			{
				// The page has a single item, so Enter or back always returns to sub_state 0 and
				// the list is rebuilt.
				if (UpdateMenuSelection(1, 2)) {
					HighlightSelection(1, 2, menu_selection);
					audio.PlayCueUI(33);
				}
				if (PressedBack()) menu_selection = 0;
				if (PressedEnter() || PressedBack()) {
					HighlightSelection(1, 2, menu_selection);
					if (menu_selection == 0) {
						audio.PlayCueUI(35);
						sub_state = 0;
						state_timer = 0;
						ui_manager[2].DestroyAll();
					}
				}
				break;
			}
		}
		// MenuUpdate runs every frame, whatever the sub-state.
		MenuUpdate();
	}

	/// <summary>
	/// Shows one row each for the mouse, keyboard and gamepad schemes, plus BACK. Pressing Enter on
	/// a row moves that device to its next scheme and refreshes the row's text.
	/// </summary>
	public void ControlsUpdate() {
		Vector2 position = SCREEN_CENTER;

		state_timer += FRAMETIME_ACTUAL;
		switch (sub_state) {
		case 0:
			position = SCREEN_CENTER;
			ui_manager[2].CreateUIElement(position - Vector2.up * OO_RIGHT, 7500, UIElementType.SCREEN_TITLE, "BUTTONS");
			position = SCREEN_CENTER - Vector2.up * 235;
			menu_ui[0] = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_CONTROL, "MOUSE - TYPE 1");
			menu_rect[0] = RectButtonSmall(position);
			position.y += 175;
			menu_ui[1] = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_CONTROL, "KEYBOARD - TYPE 1");
			menu_rect[1] = RectButtonSmall(position);
			position.y += 175;
			menu_ui[2] = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_CONTROL, "GAMEPAD - TYPE 1");
			menu_rect[2] = RectButtonSmall(position);
			position.y += 185;
			menu_ui[3] = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_ITEM, "BACK");
			menu_rect[3] = RectButtonSmall(position);
			menu_selection = 0;
			HighlightSelection(4, 2, menu_selection);
			sub_state = 1;
			// Mouse types 0–3 are used without auto-fire and types 4–5 with it. This block moves
			// mouse_control_type into the range that matches auto_fire before the rows are
			// labelled, using the same rule as option 5 on the options screen.
			if (auto_fire) {
				if (mouse_control_type < 4) {
					mouse_control_type = 4;
					SetMouseControls(mouse_control_type);
				}
			} else {
				if (mouse_control_type > 3) {
					mouse_control_type = 0;
					SetMouseControls(mouse_control_type);
				}
			}
			// These calls write into menu_ui[0..2], so they must come after those elements have
			// been created above.
			UpdateMouseControlStrings();
			UpdateKeyboardControlStrings();
			UpdateGamepadControlStrings();
			break;
		case 1:
			if (UpdateMenuSelection(4, 2)) {
				HighlightSelection(4, 2, menu_selection);
				audio.PlayCueUI(33);
			}
			if (PressedBack()) menu_selection = 3;
			if (PressedEnter() || PressedBack()) {
				HighlightSelection(4, 2, menu_selection);
				switch (menu_selection) {
					case 0:
						if (auto_fire) {
							// With auto-fire on, the type alternates between 4 and 5; without it,
							// the type cycles 0→1→2→3→0, so 3 becomes 0.
							mouse_control_type = (mouse_control_type == 5) ? 4 : 5;
							SetMouseControls(mouse_control_type);
						} else {
							mouse_control_type = (mouse_control_type + 1) % 4;
							SetMouseControls(mouse_control_type);
						}
						UpdateMouseControlStrings();
						audio.PlayCueUI(35);
					break;
					case 1:
						// The keyboard and gamepad schemes wrap at their own MAX constants in the
						// same way.
						keyboard_control_type = (keyboard_control_type + 1) % MAX_KEYBOARD_CONTROLS;
						SetKeyboardControls(keyboard_control_type);
						UpdateKeyboardControlStrings();
						audio.PlayCueUI(35);
					break;
					case 2:
						gamepad_control_type = (gamepad_control_type + 1) % MAX_GAMEPAD_CONTROLS;
						SetGamepadControls(gamepad_control_type);
						UpdateGamepadControlStrings();
						audio.PlayCueUI(35);
					break;
					// BACK returns to the options screen, not to the main menu.
					case 3:
						ui_manager[2].DestroyAll();
						next_game_state = GameState.GS_OPTIONS;
						sub_state = 0;
						audio.PlayCueUI(35);
					break;
				}
			}
			break;
		}
		MenuUpdate();
	}

	/// <summary>
	/// The scheme number is shown 1-based (type 0 is shown as TYPE 1), and the fire column shows
	/// AUTO instead of a button name while auto-fire is on.
	/// </summary>
	public void UpdateMouseControlStrings() {
		UISetStrings14(
			menu_ui[0],
			"MOUSE - TYPE " + (mouse_control_type + 1).ToString(),
			(auto_fire) ? "AUTO" : MouseButtonName(input_mouse_fire),
			MouseButtonName(input_mouse_super),
			MouseButtonName(input_mouse_warp)
		);
	}

	/// <summary>
	/// Each action shows its primary and alternate keys as a "primary / alternate" pair.
	/// </summary>
	public void UpdateKeyboardControlStrings() {
		UISetStrings14(
			menu_ui[1],
			"KEYBOARD - TYPE " + (keyboard_control_type + 1).ToString(),
			(auto_fire) ? "AUTO" : KeyboardButtonName(input_kb_fire) + " / " + KeyboardButtonName(input_kb_fire_alt),
			KeyboardButtonName(input_kb_super) + " / " + KeyboardButtonName(input_kb_super_alt),
			KeyboardButtonName(input_kb_warp) + " / " + KeyboardButtonName(input_kb_warp_alt)
		);
	}

	public void UpdateGamepadControlStrings() {
		UISetStrings14(
			menu_ui[2],
			"GAMEPAD - TYPE " + (gamepad_control_type + 1).ToString(),
			(auto_fire) ? "AUTO" : JoystickButtonName(input_gp_fire) + " / " + JoystickButtonName(input_gp_fire_alt),
			JoystickButtonName(input_gp_super) + " / " + JoystickButtonName(input_gp_super_alt),
			JoystickButtonName(input_gp_warp) + " / " + JoystickButtonName(input_gp_warp_alt)
		);
	}

	/// <summary>
	/// Writes all four display strings of element e in ui_manager[2]. A negative handle is skipped,
	/// so nothing changes.
	/// </summary>
	public void UISetStrings14(int e, string s1, string s2, string s3, string s4) {
		if (e > -1) {
			ui_manager[2].ui_element[e].display_string = s1;
			ui_manager[2].ui_element[e].display_string2 = s2;
			ui_manager[2].ui_element[e].display_string3 = s3;
			ui_manager[2].ui_element[e].display_string4 = s4;
		}
	}

	/// <summary>
	/// Lists seven settings, CONTROLS and BACK as indices 0–8. The value text passed at creation is
	/// replaced every frame by the label refresh after the switch.
	/// </summary>
	public void OptionsUpdate() {
		Vector2 position = SCREEN_CENTER;

		state_timer += FRAMETIME_ACTUAL;
		switch (sub_state) {
		case 0:
			int i = 0;
			position = SCREEN_CENTER;
			ui_manager[2].CreateUIElement(position - Vector2.up * OO_RIGHT, 7500, UIElementType.SCREEN_TITLE, "OPTIONS");
			position = SCREEN_CENTER - Vector2.up * 240;
			menu_ui[i] = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_OPTION, "CAMERA TILT", "HIGH");
			// Each setting's hit rectangle is centred OO_RIGHT to the right of its label position.
			menu_rect[i] = RectButtonSmall(position + Vector2.right * OO_RIGHT);
			i++;
			position.y += 65;
			menu_ui[i] = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_OPTION, "AUTO-UPGRADE", "OFF");
			menu_rect[i] = RectButtonSmall(position + Vector2.right * OO_RIGHT);
			i++;
			position.y += 65;
			menu_ui[i] = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_OPTION, "V-SYNC", "ON");
			menu_rect[i] = RectButtonSmall(position + Vector2.right * OO_RIGHT);
			i++;
			position.y += 65;
			menu_ui[i] = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_OPTION, "SOUND EFFECTS", "ON");
			menu_rect[i] = RectButtonSmall(position + Vector2.right * OO_RIGHT);
			i++;
			position.y += 65;
			menu_ui[i] = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_OPTION, "MUSIC", "ON");
			menu_rect[i] = RectButtonSmall(position + Vector2.right * OO_RIGHT);
			i++;
			position.y += 65;
			menu_ui[i] = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_OPTION, "AUTO-FIRE", "OFF");
			menu_rect[i] = RectButtonSmall(position + Vector2.right * OO_RIGHT);
			i++;
			position.y += 65;
			menu_ui[i] = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_OPTION, "MOUSE SENSITIVITY", "MEDIUM");
			menu_rect[i] = RectButtonSmall(position + Vector2.right * OO_RIGHT);
			i++;
			position.y += 65;
			menu_ui[i] = ui_manager[2].CreateUIElement(position + Vector2.right * OO_RIGHT, 7500, UIElementType.MENU_ITEM, "CONTROLS");
			menu_rect[i] = RectButtonSmall(position + Vector2.right * OO_RIGHT);
			i++;

			// BACK is placed MENU_SPACING_SMALL below CONTROLS instead of the 65 used between
			// settings.
			position.y += MENU_SPACING_SMALL;
			menu_ui[i] = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_ITEM, "BACK");
			menu_rect[i] = RectButtonSmall(position);

			menu_selection = 0;
			HighlightSelection(9, 2, menu_selection);
			sub_state = 1;
			state_timer = 0;
			break;
		case 1:
			if (state_timer > 0.5f) {
				if (UpdateMenuSelection(9, 2)) {
					HighlightSelection(9, 2, menu_selection);
					audio.PlayCueUI(33);
				}
				if (PressedBack()) menu_selection = 8;
				if (PressedEnter() || PressedBack()) {
					HighlightSelection(9, 2, menu_selection);
					switch (menu_selection) {
						case 0:
							// Tilt cycles 0→1→2→0, and the camera values scale with it: 1 gives
							// (0.75, 0.5) and 2 gives (1.5, 1.0). The label below shows 2 as HIGH,
							// 1 as LOW and 0 as OFF.
							mouse_tilt = (mouse_tilt + 1) % 3;
							game_manager.bloom.SetCameraCraziness(mouse_tilt * 0.75f, mouse_tilt * 0.5f);
							audio.PlayCueUI(31);
						break;
						case 1:
							auto_upgrade = !auto_upgrade;
							audio.PlayCueUI(31);
						break;
						case 2:
							option_vsync = !option_vsync;
							// vSyncCount 1 syncs to every vertical blank and 0 turns syncing off.
							QualitySettings.vSyncCount = (option_vsync) ? 1 : 0;
							audio.PlayCueUI(31);
						break;
						case 3:
							option_sfx = !option_sfx;
							// The effect volume is set to either 0 or 1. The SOUND EFFECTS label
							// reads volume_fx, not option_sfx.
							game_manager.audio_layer_script.volume_fx = (!option_sfx) ? 0 : 1;
							audio.PlayCueUI(31);
						break;
						case 4:
							option_music = !option_music;
							game_manager.audio_layer_script.music_enabled = option_music;
							// PlayCurrentTrack is called after music_enabled is updated, with
							// hyper_mode passed.
							game_manager.audio_layer_script.PlayCurrentTrack(hyper_mode);
							audio.PlayCueUI(31);
						break;
						case 5:
							auto_fire = !auto_fire;
							// Turning auto-fire on or off moves the mouse type into the 4–5 or 0–3
							// range, using the same rule as ControlsUpdate.
							if (auto_fire) {
								if (mouse_control_type < 4) {
									mouse_control_type = 4;
									SetMouseControls(mouse_control_type);
								}
							} else {
								if (mouse_control_type > 3) {
									mouse_control_type = 0;
									SetMouseControls(mouse_control_type);
								}
							}
							audio.PlayCueUI(31);
						break;
						case 6:
							// Sensitivity cycles 0–4, and its label is read from mouse_sens_names,
							// so that array needs at least five entries.
							mouse_sensitivity = (mouse_sensitivity + 1) % 5;
							audio.PlayCueUI(31);
						break;
						case 7:
							next_game_state = GameState.GS_CONTROLS;
							sub_state = 0;
							state_timer = 0;
							ui_manager[2].DestroyAll();
							audio.PlayCueUI(35);
						break;
						case 8:
							// Stats are saved only when leaving through BACK; going to CONTROLS
							// does not save here.
							SaveStats();
							if (ingame_options) {
								ui_manager[2].DestroyAll();
								next_game_state = GameState.GS_GAMEPLAY;
								sub_state = old_sub_state;
								pause_state = 0;
								audio.PlayCueUI(35);
							} else {
								ui_manager[2].DestroyAll();
								next_game_state = GameState.GS_MAIN_MENU;
								sub_state = 0;
								audio.PlayCueUI(35);
							}
						break;
					}
				}
			}
			break;
		}
		// These labels are rebuilt from the current settings after every frame's input, so a
		// change shows on the same frame it is made.
		ui_manager[2].ui_element[menu_ui[0]].display_string2 = (mouse_tilt == 2) ? "HIGH" : ((mouse_tilt == 1) ? "LOW" : "OFF");
		ui_manager[2].ui_element[menu_ui[1]].display_string2 = (auto_upgrade) ? "ON" : "OFF";
		ui_manager[2].ui_element[menu_ui[2]].display_string2 = (option_vsync) ? "ON" : "OFF";
		ui_manager[2].ui_element[menu_ui[3]].display_string2 = (game_manager.audio_layer_script.volume_fx > 0) ? "ON" : "OFF";
		ui_manager[2].ui_element[menu_ui[4]].display_string2 = (game_manager.audio_layer_script.music_enabled) ? "ON" : "OFF";
		ui_manager[2].ui_element[menu_ui[5]].display_string2 = (auto_fire) ? "ON" : "OFF";
		ui_manager[2].ui_element[menu_ui[6]].display_string2 = mouse_sens_names[mouse_sensitivity];
		MenuUpdate();
	}

	/// <summary>
	/// Starts the ending music and builds the screen, queues every chapter, ending and credit line
	/// with cumulative show times, then waits for the total time or a skip. It then moves to the
	/// story state at the start wave for section 5.
	/// </summary>
	public void EndingUpdate() {
		Vector2 position = SCREEN_CENTER + Vector2.up * 150;
		
		state_timer += FRAMETIME_ACTUAL;
		switch (sub_state) {
		case 0:
			PlayMusicTrack(7);
			border_fade_out = true;
			time_delay_total = 0;
			position.y = SCREEN_CENTER.y;
			ui_manager[1].CreateUIElement(position, 4000, UIElementType.STORY_BARS);
			ui_manager[1].CreateUIElement(position - Vector2.up * 260, 8000, UIElementType.SCREEN_TITLE, "SUPER CROSSFIRE");
			show_skip = false;
			// SKIP is offered only when stats[5] holds a high wave above zero for the current
			// mode.
			if (hyper_mode) {
				if (stats[5].high_wave_hyper > 0) show_skip = true;
			} else {
				if (stats[5].high_wave > 0) show_skip = true;
			}
			if (show_skip) {
				position.y += OO_RIGHT;
				menu_ui[0] = ui_manager[1].CreateUIElement(position, 7500, UIElementType.MENU_ITEM, "SKIP");
				menu_rect[0] = RectButtonSmall(position);
			}
			SaveStats();
			sub_state = 1;
			state_timer = 0;
			break;
		case 1:
			// Each chapter header waits delay_time_section (0.5 s for the first, 3.2 s after that)
			// and each story line waits 1.6 s. For example, the first header appears at 0.5, its
			// lines at 2.1, 3.7, 5.3 and 6.9, and the next header at 10.1.
			float delay_time = 1.6f;
			float delay_time_section = 0.5f;
			for (int i = 0;i < 5;++i) {
				AddStoryLine(GetWorldName2(GetStartWave(i), false), delay_time_section, true, "");
				AddStoryLine(GetStory1(i), delay_time, false, "");
				AddStoryLine(GetStory2(i), delay_time, false, "");
				AddStoryLine(GetStory3(i), delay_time, false, "");
				AddStoryLine(GetStory4(i), delay_time, false, "");
				delay_time_section = 3.2f;
			}
			AddStoryLine("FINAL CHAPTER", delay_time_section, true, "");
			// Every ending line except the last uses 1.6 s; the last uses the 3.2 s section delay.
			for (int i = 0;i < end_strings.Length - 1;++i) {
				AddStoryLine(GetEndStory(i), delay_time, false, "");
			}
			AddStoryLine(GetEndStory(end_strings.Length - 1), delay_time_section, false, "");
			AddStoryLine("CREDITS", delay_time_section * 2, true, "");
			AddStoryLine("DEVELOPED BY EXAMPLE STUDIO", delay_time_section, true, "");
			AddStoryLine("ALEX MORGAN", delay_time, false, "");
			AddStoryLine("SPECIAL THANKS", delay_time_section, true, "");
			AddStoryLine("SAM, JORDAN, AND RILEY", delay_time, false, "");
			AddStoryLine("CHRIS PARKER", delay_time, false, "");
			AddStoryLine("RAINBOW CROSSFIRE", delay_time_section, true, "");
			AddStoryLine("7 OR MORE ACHIEVEMENTS", delay_time, false, "");
			AddStoryLine("PRESS R ON MAIN MENU", delay_time, false, "");
			AddStoryLine("THANKS FOR PLAYING!", delay_time_section * 2, false, "");
			// Adds 12.8 s (3.2 × 4) after the final line before the roll ends by itself.
			time_delay_total += delay_time_section * 4;
			sub_state = 2;
			break;
		case 2:
			// menu_selection is reset to 0 each frame before the one-item update, so Enter skips
			// only while the selection is still above -1 after that update.
			if (show_skip && state_timer > 0.5f) {
				menu_selection = 0;
				if (UpdateMenuSelection(1, 1)) {
					HighlightSelection(1, 1, menu_selection);
					audio.PlayCueUI(33);
				}
				if (PressedEnter() && menu_selection > -1) {
					sub_state = 3;
					state_timer = 0;
				}
			}
			// Pressing back sets show_skip, so the Enter check above also applies from the next
			// frame.
			if (PressedBack()) show_skip = true;
			// Holding Enter or down adds five extra frame times, so the timeline runs six times as
			// fast while either is held.
			if (PressingEnter() || PressingDown()) {
				state_timer += FRAMETIME_ACTUAL * 5f;
			}
			if (state_timer > time_delay_total) {
				sub_state = 3;
				state_timer = 0;
			}
			break;
		case 3:
			ui_manager[1].DestroyAll();
			next_chapter = true;
			next_game_state = GameState.GS_STORY;
			sub_state = 0;
			// Both start_wave and wave_num are set to the first wave of section 5, which follows
			// the five chapters (0–4) replayed above.
			start_wave = wave_num = GetStartWave(5);
			state_timer = 0;
			break;
		}
		MenuUpdate();
	}

	/// <summary>
	/// The delay is added before the time is stamped, so each line's anim_state4 is the sum of its
	/// own delay and every earlier delay since time_delay_total was last reset. Every line is
	/// created at SCREEN_CENTER on ui_manager[1].
	/// </summary>
	public void AddStoryLine(string s, float delay_time, bool major, string s2) {
		time_delay_total += delay_time;
		int e;
		e = ui_manager[1].CreateUIElement(SCREEN_CENTER, 7000, (major) ? UIElementType.STORY_MAJOR : UIElementType.STORY_TEXT, s, s2);
		ui_manager[1].ui_element[e].anim_state4 = time_delay_total;
	}

	/// <summary>
	/// Shows the world name, four timed story lines and the story bars before a wave, then waits
	/// for any press before switching to gameplay.
	/// </summary>
	public void StoryUpdate() {
		// Story lines appear at delay_start_time + delay_time × k, which gives 0.25, 0.75, 1.25
		// and 1.75 s normally and 0.1, 0.35, 0.6 and 0.85 s in hyper mode.
		float delay_start_time = (hyper_mode) ? 0.1f : 0.25f;
		float delay_time = (hyper_mode) ? 0.25f : 0.5f;
		Vector2 position = SCREEN_CENTER;
		
		state_timer += FRAMETIME_ACTUAL;
		switch (sub_state) {
		case 0:
			PlayMusicTrack(8);
			UpdateUIColors();
			// state_timer is reset as the card is built, so the anim_state4 times and the checks
			// in case 1 count from this frame.
			state_timer = 0;
			position.y -= 200;
			ui_manager[1].CreateUIElement(position, 7500, UIElementType.BIG_POPUP, GetWorldName(wave_num));
			position.y += 160;
			int ui;
			ui = ui_manager[1].CreateUIElement(position, 7500, UIElementType.STORY_TEXT, GetStory1(GetModeNum(wave_num)));
			ui_manager[1].ui_element[ui].anim_state4 =  delay_start_time + delay_time * 0;
			position.y += MENU_SPACING_SMALL;
			ui = ui_manager[1].CreateUIElement(position, 7500, UIElementType.STORY_TEXT, GetStory2(GetModeNum(wave_num)));
			ui_manager[1].ui_element[ui].anim_state4 =  delay_start_time + delay_time * 1;
			position.y += MENU_SPACING_SMALL;
			ui = ui_manager[1].CreateUIElement(position, 7500, UIElementType.STORY_TEXT, GetStory3(GetModeNum(wave_num)));
			ui_manager[1].ui_element[ui].anim_state4 =  delay_start_time + delay_time * 2;
			position.y += MENU_SPACING_SMALL;
			ui = ui_manager[1].CreateUIElement(position, 7500, UIElementType.STORY_TEXT, GetStory4(GetModeNum(wave_num)));
			ui_manager[1].ui_element[ui].anim_state4 =  delay_start_time + delay_time * 3;
			position.y = SCREEN_CENTER.y;
			// position.y is back at the centre here, so the bars are centred and the prompt
			// created in case 1 is placed OO_RIGHT up from this point.
			ui = ui_manager[1].CreateUIElement(position, 7000, (UIElementType.STORY_BARS));

			sub_state = 1;
			break;
		case 1:
			// A press is accepted only once 0.25 s have passed.
			if (PressedAny() && state_timer > 0.25f) {
				sub_state = 2;
			}
			// The prompt waits until the fourth line's time plus one more delay_time: 2.25 s
			// normally and 1.1 s in hyper mode.
			if (state_timer > delay_start_time + delay_time * 4) {
				// Checking TypeExists stops the prompt from being created again on every later
				// frame.
				if (!ui_manager[1].TypeExists(UIElementType.SMALL_POPUP)) {
					ui_manager[1].CreateUIElement(position + Vector2.up * OO_RIGHT, 7500, UIElementType.SMALL_POPUP, "PRESS ANY BUTTON TO CONTINUE");
				}
			}
			break;
		case 2:
			ui_manager[1].DestroyAll();
			next_game_state = GameState.GS_GAMEPLAY;
			border_fade_out = false;
			sub_state = 0;
			break;
		}
		MenuUpdate();
		// The music filter is adjusted with 0 on every frame of the story screen.
		audio.AdjustMusicFilter(0, hyper_mode);
	}
}
}
