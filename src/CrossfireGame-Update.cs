/*
 * Drives the game's per-frame flow. Initialize picks the first screen and resets the camera,
 * starfield and settings. Update copies next_game_state into game_state, works out the input mode
 * and frame timing, then hands the frame to one screen handler. The handlers shown here
 * (leaderboards, victory points, music player, achievements) share one pattern keyed on sub_state:
 * case 0 builds UI elements and fills menu_ui, menu_rect and grid_select, case 1 reads input once
 * state_timer passes 0.5 seconds, and leaving destroys the UI and sets next_game_state. Handlers
 * change screens only through next_game_state and sub_state, so a new screen starts on the
 * following frame, and each handler ends by calling MenuUpdate.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Crossfire
{
    public partial class CrossfireGame
    {
        /// <summary>
        /// Chooses the start screen and resets session values. game_state and next_game_state are
        /// set together so that the first Update, which copies next into current, keeps the chosen
        /// screen.
        /// </summary>
        public void Initialize()
        {
            // When neither profile_name nor the first entry of profile_names has text, the player
            // goes straight to the profile screen at sub_state 2 with force_profile set. Otherwise
            // the main menu starts from its setup sub_state 0. profile_names must hold at least
            // one entry here.
            if (profile_name == string.Empty && profile_names[0] == string.Empty)
            {
                profile_current = 0;
                profile_new = 0;
                next_game_state = game_state = GameState.GS_PROFILE;
                sub_state = 2;
                force_profile = true;
            }
            else
            {
                next_game_state = game_state = GameState.GS_MAIN_MENU;
                sub_state = 0;
            }

            state_timer = 0.0f;
            wave_num = 1;

            // The camera bounds run along x from 0 to 1280 and along y from 45 to ARENA_BOTTOM,
            // with SCREEN_CENTER passed as the starting positions.
            Vector2 cam_topleft = Vector2.right*0.0f + Vector2.up*45.0f;
            Vector2 cam_botright = Vector2.right*1280.0f + Vector2.up*ARENA_BOTTOM;

            camera.InitializeCamera(SCREEN_CENTER, SCREEN_CENTER, cam_topleft, cam_botright, SCREEN_CENTER, 1.0f);

            StarfieldInit();

            hyper_mode = false;
            difficulty = -1;

            UpdateUIColors();

            paused = false;
            // glow_mod follows the effects setting: 2 gives 0.5, 1 gives 0.7, and any other value
            // gives 1.0.
            glow_mod = (PreGame.effects == 2) ? 0.5f : (PreGame.effects == 1) ? 0.7f : 1.0f;
        }

        public void Update()
        {
            // Applies the state requested during the previous frame before anything else, so every
            // handler called below sees one fixed game_state for the whole frame.
            game_state = next_game_state;

            // Detect input type
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Mathf.Abs(Input.GetAxis("Mouse Y")) > 0.5f)
            {
                mouse_controls = true;
            }
            // The gamepad checks run after the mouse checks, so if both kinds of input happen in
            // the same frame, mouse_controls ends up false. On idle frames neither check fires and
            // the last mode stays in place.
            if (IGamepadFireDown() || IGamepadSuperFire() || Mathf.Abs(Input.GetAxis("Horizontal")) > 0.5f || Mathf.Abs(Input.GetAxis("Vertical")) > 0.5f)
            {
                mouse_controls = false;
            }

            // Process FrameRate
            FRAMETIME_ACTUAL = Mathf.Min(FRAMETIME_MINIMUM, Time.deltaTime);
            // FRAMETIME_ACTUAL is Time.deltaTime limited to at most FRAMETIME_MINIMUM, so one long
            // stall cannot advance timers by more than that. slow_frametime flags frames whose
            // capped time still exceeds FRAMETIME_TOO_SLOW.
            if (FRAMETIME_ACTUAL > FRAMETIME_TOO_SLOW)
            {
                slow_frametime = true;
            }
            else
            {
                slow_frametime = false;
            }

            // FRAMETIME_RATIO expresses this frame as a multiple of FRAMETIME_IDEAL, capped at 3.
            // A frame twice the ideal length gives 2.0, and one five times as long gives 3.0.
            // Per-frame amounts such as music seeking are multiplied by it.
            FRAMETIME_RATIO = Mathf.Min(FRAMETIME_ACTUAL/FRAMETIME_IDEAL, 3.0f);

            // State machine
            achieve_timer = Mathf.Max(0, achieve_timer - FRAMETIME_ACTUAL);
            // achieve_timer counts down just above this and stops at zero. Exactly one handler
            // runs per frame, and a game_state not listed here runs none. Both victory point
            // states share VPUpdate, which tells them apart by game_state.
            switch (game_state)
            {
                case GameState.GS_MAIN_MENU: MainMenuUpdate(); break;
                case GameState.GS_MODE_SELECT: ModeSelectUpdate(); break;
                case GameState.GS_WAVE_SELECT: WaveSelectUpdate(); break;
                case GameState.GS_PROFILE: ProfileUpdate(); break;
                case GameState.GS_STORY: StoryUpdate(); break;
                case GameState.GS_OPTIONS: OptionsUpdate(); break;
                case GameState.GS_CONTROLS: ControlsUpdate(); break;
                case GameState.GS_GAMEPLAY: GameplayUpdate(); break;
                case GameState.GS_ENDING: EndingUpdate(); break;
                case GameState.GS_MUSIC_PLAYER: MusicPlayerUpdate(); break;
                case GameState.GS_ACHIEVEMENTS: AchievementsUpdate(); break;
                case GameState.GS_LEADERBOARDS: LeaderboardsUpdate(); break;
                case GameState.GS_UNLOCKS: UnlocksUpdate(); break;
                case GameState.GS_VICTORY_POINTS:
                case GameState.GS_VICTORY_POINTS2:
                    VPUpdate();
                    break;
            }

            // The screenshot key is only checked while cheats_enabled is set.
            if (cheats_enabled)
            {
                MaybeTakeScreenshot();
            }
        }

        public void MaybeTakeScreenshot()
        {
            // Take a screenshot if the T key is pressed.
            if (Input.GetKeyDown(KeyCode.T))
            {
                // Time.time becomes part of the file name, so captures taken at different times
                // get different names.
                Application.CaptureScreenshot("screenshot_" + Time.time + ".png");
            }
        }

        /// <summary>
        /// Leaderboard browser. Setup builds the table, two arrow pairs, paging and navigation
        /// buttons, then requests data. Every change of board, filter or page updates
        /// leaderboard_page and asks game_manager for the matching data again.
        /// </summary>
        public void LeaderboardsUpdate()
        {
            Vector2 pos = SCREEN_CENTER;

            // state_timer keeps counting from whatever value it had when the screen was entered.
            // Leaving through BACK resets it to zero for the next screen.
            state_timer += FRAMETIME_ACTUAL;

            switch (sub_state)
            {
                case 0: // Screen setup
                    // Main table
                    ui_manager[1].CreateUIElement(SCREEN_CENTER, 7000, UIElementType.LEADERBOARD);

                    // Filter by
                    pos.y -= 5*BORDERS_THICK/2;
                    // Each arrow pair is built left then right, 8*BORDERS_THICK apart. Each
                    // menu_rect entry is the mouse hit area for the menu_ui entry with the same
                    // index, and that shared index is what menu_selection refers to in the confirm
                    // switch below.
                    pos.x -= 400.0f;
                    menu_ui[0] = ui_manager[1].CreateUIElement(pos, 8000, UIElementType.MINI_ARROW);
                    ui_manager[1].ui_element[menu_ui[0]].special2 = 0;
                    menu_rect[0] = RectButtonMini(pos);

                    pos.x += 8*BORDERS_THICK;
                    menu_ui[1] = ui_manager[1].CreateUIElement(pos, 8000, UIElementType.MINI_ARROW);
                    ui_manager[1].ui_element[menu_ui[1]].special2 = 2;
                    menu_rect[1] = RectButtonMini(pos);

                    // Filter mode
                    pos.y += 45.0f;
                    // The filter-mode pair sits one row lower at the same x positions, which is
                    // why x steps back before its first arrow is created.
                    pos.x -= 8*BORDERS_THICK;
                    menu_ui[2] = ui_manager[1].CreateUIElement(pos, 8000, UIElementType.MINI_ARROW);
                    ui_manager[1].ui_element[menu_ui[2]].special2 = 0;
                    menu_rect[2] = RectButtonMini(pos);

                    pos.x += 8*BORDERS_THICK;
                    menu_ui[3] = ui_manager[1].CreateUIElement(pos, 8000, UIElementType.MINI_ARROW);
                    ui_manager[1].ui_element[menu_ui[3]].special2 = 2;
                    menu_rect[3] = RectButtonMini(pos);

                    // Pagination
                    pos.y += 360.0f;
                    // The paging buttons are placed at fixed offsets from the screen centre rather
                    // than from the arrows, 500 units apart.
                    pos.x = SCREEN_CENTER.x - 250.0f;
                    menu_ui[4] = ui_manager[1].CreateUIElement(pos, 8000, UIElementType.MENU_ITEM, "UP");
                    menu_rect[4] = RectButtonSmall(pos);

                    pos.x += 500.0f;
                    menu_ui[5] = ui_manager[1].CreateUIElement(pos, 8000, UIElementType.MENU_ITEM, "DOWN");
                    menu_rect[5] = RectButtonSmall(pos);

                    pos.y += 70.0f;
                    pos.x = SCREEN_CENTER.x;
                    menu_ui[6] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MENU_ITEM, "TOP");
                    menu_rect[6] = RectButtonSmall(pos);

                    pos.y += 70.0f;
                    menu_ui[7] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MENU_ITEM, "BACK");
                    menu_rect[7] = RectButtonSmall(pos);

                    // grid_select is a flat table of rows, with row r starting at
                    // r*grid_max_columns. In every row written here, cells 0 and 1 hold the first
                    // and last cell index that contains a menu entry, and those cells hold indices
                    // into menu_ui. For example, row 2 covers cells 2 to 3, holding UP (4) and
                    // DOWN (5). grid_max_columns must be larger than 3 so the rows do not overlap.
                    grid_select[0] = 2;
                    grid_select[1] = 3;
                    grid_select[2] = 0;
                    grid_select[3] = 1;

                    // Filter mode
                    grid_select[grid_max_columns] = 2;
                    grid_select[1 + grid_max_columns] = 3;
                    grid_select[2 + grid_max_columns] = 2;
                    grid_select[3 + grid_max_columns] = 3;

                    // Page up / down
                    grid_select[0 + 2*grid_max_columns] = 2;
                    grid_select[1 + 2*grid_max_columns] = 3;
                    grid_select[2 + 2*grid_max_columns] = 4;
                    grid_select[3 + 2*grid_max_columns] = 5;

                    // Top
                    grid_select[0 + 3*grid_max_columns] = 3;
                    grid_select[1 + 3*grid_max_columns] = 3;
                    grid_select[3 + 3*grid_max_columns] = 6;

                    // Back
                    grid_select[0 + 4*grid_max_columns] = 3;
                    grid_select[1 + 4*grid_max_columns] = 3;
                    grid_select[3 + 4*grid_max_columns] = 7;

                    // grid_rows limits grid navigation to the five rows filled above.
                    grid_rows = 5;

                    // The cursor starts on BACK (index 7). SetGridSelect moves the grid cursor to
                    // match, and HighlightSelection marks it among the 8 entries.
                    menu_selection = 7;

                    SetGridSelect(menu_selection);
                    HighlightSelection(8, 1, menu_selection);

                    sub_state = 1;

                    // All boards are updated first, then the board for the current id, filter and
                    // page is requested. Setup does not reset those three values, so reopening the
                    // screen shows the same board, filter and page as before.
                    UpdateAllLeaderboards();
                    game_manager.LeaderboardRetrive(leaderboard_id, leaderboard_filter, leaderboard_page);

                    PlayMusicTrack(6);
                    break;
                case 1: // Leaderboards state
                    // Input is ignored until half a second after state_timer was last reset, so
                    // the press that opened this screen cannot also act on it.
                    if (state_timer > 0.5f)
                    {
                        // Change current selection
                        if (UpdateMenuSelectionGrid(8, 1))
                        {
                            // Navigation moves menu_selection through the grid over 8 entries.
                            // Only a real change re-highlights and plays a cue.
                            HighlightSelection(8, 1, menu_selection);
                            audio.PlayCueUI(33);
                        }

                        // Cancel shortcut
                        if (PressedBack())
                        {
                            // A back press first jumps the selection to BACK. Because the confirm
                            // test below also accepts back, the same frame then runs the BACK
                            // case.
                            menu_selection = 7;
                        }

                        // Confirm selection
                        if (PressedEnter() || PressedBack())
                        {
                            HighlightSelection(8, 1, menu_selection);

                            switch (menu_selection)
                            {
                                case 0: // Leaderboard selection down
                                    // Stepping down adds 15 rather than subtracting 1, so the
                                    // modulo never sees a negative value. The two remaps keep the
                                    // id within 0, 1, 8 and 9: from 0 the step gives 15, remapped
                                    // to 9, and from 8 it gives 7, remapped to 1. Every board
                                    // change returns to page 0.
                                    leaderboard_id = (leaderboard_id + 16 - 1) % 16;
                                    if (leaderboard_id == 15)
                                    {
                                        leaderboard_id = 9;
                                    }
                                    else if (leaderboard_id == 7)
                                    {
                                        leaderboard_id = 1;
                                    }

                                    leaderboard_page = 0;
                                    game_manager.LeaderboardRetrive(leaderboard_id, leaderboard_filter, leaderboard_page);
                                    break;

                                case 1: // Leaderboard selection up
                                    // Stepping up mirrors the down case: from 1 the step gives 2,
                                    // remapped to 8, and from 9 it gives 10, remapped to 0. The
                                    // cycle therefore runs 0, 1, 8, 9 and back to 0.
                                    leaderboard_id = (leaderboard_id + 1) % 16;
                                    if (leaderboard_id == 2)
                                    {
                                        leaderboard_id = 8;
                                    }
                                    else if (leaderboard_id == 10)
                                    {
                                        leaderboard_id = 0;
                                    }

                                    leaderboard_page = 0;
                                    game_manager.LeaderboardRetrive(leaderboard_id, leaderboard_filter, leaderboard_page);
                                    break;

                                case 2: // Filter by down
                                    // The filter cycles through 0, 1 and 2. Going down from 0
                                    // gives (0 + 2) % 3 = 2, and going up from 2 gives 0.
                                    leaderboard_filter = (leaderboard_filter + 3 - 1)%3;
                                    leaderboard_page = 0;
                                    game_manager.LeaderboardRetrive(leaderboard_id, leaderboard_filter, leaderboard_page);
                                    break;

                                case 3: // Filter by up
                                    leaderboard_filter = (leaderboard_filter + 1)%3;
                                    leaderboard_page = 0;
                                    game_manager.LeaderboardRetrive(leaderboard_id, leaderboard_filter, leaderboard_page);
                                    break;

                                case 4: // Page Up
                                    // Page up stops at page 0 and makes no sound or request when
                                    // already there.
                                    if (leaderboard_page > 0)
                                    {
                                        audio.PlayCueUI(34);

                                        --leaderboard_page;
                                        game_manager.LeaderboardRetrive(leaderboard_id, leaderboard_filter, leaderboard_page);
                                    }
                                    break;
                                case 5: // Page Down
                                    // Page down only advances while the current page is below
                                    // leaderboard_last_page, which this method reads but never
                                    // writes.
                                    if (leaderboard_last_page > leaderboard_page)
                                    {
                                        audio.PlayCueUI(34);

                                        ++leaderboard_page;
                                        game_manager.LeaderboardRetrive(leaderboard_id, leaderboard_filter, leaderboard_page);
                                    }
                                    break;
                                case 6: // Page to Top
                                    audio.PlayCueUI(34);

                                    leaderboard_page = 0;
                                    game_manager.LeaderboardRetrive(leaderboard_id, leaderboard_filter, leaderboard_page);
                                    break;

                                case 7: // Back
                                    audio.PlayCueUI(35);

                                    // Leaving destroys every element in ui_manager[1] and resets
                                    // sub_state and state_timer, so mode select builds itself from
                                    // scratch on the next frame.
                                    ui_manager[1].DestroyAll();
                                    next_game_state = GameState.GS_MODE_SELECT;
                                    sub_state = 0;
                                    state_timer = 0.0f;
                                    break;
                            }
                        }
                    }
                    break;
            }

            MenuUpdate();
        }

        /// <summary>
        /// Victory point screen shared by GS_VICTORY_POINTS and GS_VICTORY_POINTS2. It builds an
        /// info panel on ui_manager[2], waits for BACK, then returns to unlocks or gameplay
        /// depending on which state opened it. After the switch it refreshes the title's third line
        /// on every frame, including the setup frame.
        /// </summary>
        public void VPUpdate()
        {
            // overlay_victory_pulse is set to 1.5 on every frame this screen runs.
            overlay_victory_pulse = 1.5f;

            Vector2 pos = SCREEN_CENTER;

            state_timer += FRAMETIME_ACTUAL;

            switch (sub_state)
            {
                case 0: // Screen setup
                    // ui_vp keeps the title element's index so the summary text after the switch
                    // can update it each frame.
                    ui_vp = ui_manager[2].CreateUIElement(SCREEN_CENTER - Vector2.up*OO_RIGHT, 7000, UIElementType.SCREEN_TITLE, "BUY VICTORY POINTS");

                    pos.y -= 210.0f;
                    ui_manager[2].CreateUIElement(pos, 7000, UIElementType.SMALL_POPUP, "VICTORY POINTS CAN ALSO BE USED");
                    pos.y += TILE_SIZE;
                    ui_manager[2].CreateUIElement(pos, 7000, UIElementType.SMALL_POPUP, "FOR TEMPORARY UPGRADE POINTS");

                    pos.y += 1*BORDERS_THICK;
                    ui_manager[2].CreateUIElement(pos, 7000, UIElementType.SMALL_POPUP, "SPEND REAL MONEY ON VICTORY POINTS?");

                    pos.y += 1*BORDERS_THICK;
                    menu_ui[0] = ui_manager[2].CreateUIElement(pos, 7000, UIElementType.MENU_CRYSTAL, "DOES NOT WORK YET");
                    ui_manager[2].ui_element[menu_ui[0]].special = true;
                    menu_rect[0] = RectButtonLarge(pos);

                    pos.y += 120.0f;
                    menu_ui[1] = ui_manager[2].CreateUIElement(pos, 7000, UIElementType.MEDIUM_MENU_ITEM, "BACK");
                    menu_rect[1] = RectButtonLarge(pos);

                    // The cursor starts on BACK, which is the last of the two entries.
                    menu_selection = 1;
                    HighlightSelection(2, 2, menu_selection);

                    state_timer = 0.0f;
                    sub_state = 1;
                    break;

                case 1: // Selection state
                    if (state_timer > 0.5f)
                    {
                        // Change current selection
                        if (UpdateMenuSelection(2, 2))
                        {
                            HighlightSelection(2, 2, menu_selection);
                            audio.PlayCueUI(33);
                        }

                        // Cancel shortcut
                        if (PressedBack())
                        {
                            // Back jumps to entry 1, which the confirm branch below turns into the
                            // transition state in the same frame.
                            menu_selection = 1;
                        }

                        // Confirm selection
                        if (PressedEnter() || PressedBack())
                        {
                            HighlightSelection(2, 2, menu_selection);
                            audio.PlayCueUI(35);

                            switch (menu_selection)
                            {
                                case 0:
                                    break;
                                case 1:
                                    sub_state = 2;
                                    break;
                            }
                        }
                    }
                    break;

                case 2: // Transition
                    ui_manager[2].DestroyAll();
                    // GS_VICTORY_POINTS returns to the unlocks screen from its setup sub_state.
                    // The other state goes back to gameplay and restores old_sub_state, which must
                    // have been saved before this screen was entered.
                    if (game_state == GameState.GS_VICTORY_POINTS)
                    {
                        sub_state = 0;
                        next_game_state = GameState.GS_UNLOCKS;
                    }
                    else
                    {
                        sub_state = old_sub_state;
                        next_game_state = GameState.GS_GAMEPLAY;
                    }
                    break;
            }

            // Calc difference to goal
            remaining_vp_unlocks = GetRemainingVPUnlocks();
            // Both values are recomputed every frame. The difference goes negative once
            // victory_points exceed what is left to unlock.
            difference_unlocks_vp = remaining_vp_unlocks - victory_points;
            // Zero or less means nothing remains to unlock; otherwise the sum is formatted by
            // ConvertToScore.
            if (remaining_vp_unlocks <= 0)
            {
                ui_manager[2].ui_element[ui_vp].display_string3 = "ALL PERMANENT UNLOCKS COMPLETE";
            }
            else
            {
                ui_manager[2].ui_element[ui_vp].display_string3 = "TO UNLOCK ALL - " + ConvertToScore(remaining_vp_unlocks);
            }

            MenuUpdate();
        }

        /// <summary>
        /// Adds up the victory points still needed. It sums the cost of each of the first 10
        /// unlocks that is neither coming soon nor complete, plus a fixed charge for each of stats
        /// 1 to 4 whose high_wave is below 1. For example, with every unlock done and no wave
        /// cleared in stats 1 and 3, the result is 200 + 400 = 600.
        /// </summary>
        public long GetRemainingVPUnlocks()
        {
            long remaining = 0;

            for (int i = 0; i < 10; ++i)
            {
                if (!unlocks.unlock_coming_soon[i] && !unlocks.unlock_complete[i])
                {
                    remaining += unlocks.unlock_vp[i];
                }
            }

            // stats[0] and stats[5] are not counted. The charge is (i + 1) * 100, so stats 1 to 4
            // add 200, 300, 400 and 500, at most 1400 together.
            for (int i = 1; i < 5; ++i)
            {
                if (stats[i].high_wave < 1)
                {
                    remaining += ((i + 1)*100);
                }
            }

            return remaining;
        }

        /// <summary>
        /// Music player. Setup forces music on and loads the current track paused. The input loop
        /// handles track stepping, play and pause, held seek buttons and two sliders. After the
        /// switch, the track name, slider positions, filter and pitch are pushed to the UI and
        /// audio every frame.
        /// </summary>
        public void MusicPlayerUpdate()
        {
            Vector2 pos = SCREEN_CENTER;

            state_timer += FRAMETIME_ACTUAL;

            switch (sub_state)
            {
                case 0: // Screen setup
                    // The previous music_enabled value is saved so leaving the player can restore
                    // it.
                    music_was_enabled = audio.music_enabled;
                    audio.music_enabled = true;

                    // Set up hidden epilogue track
                    if (stats[5].high_wave > 0 || stats[5].high_wave_hyper > 0)
                    {
                        // Track 5 is renamed only once stats[5] records any normal or hyper wave.
                        audio.SetTrackName(5, "EPILOGUE");
                    }

                    // Header
                    ui_manager[1].CreateUIElement(SCREEN_CENTER - Vector2.up*OO_RIGHT, 7000, UIElementType.SCREEN_TITLE, "SUPER MUSIC PLAYER");

                    // Song control
                    pos.y -= 230.0f;
                    pos.x -= 400.0f;
                    menu_ui[0] = ui_manager[1].CreateUIElement(pos, 7000, UIElementType.MENU_ITEM, "PREV");
                    menu_rect[0] = RectButtonSmall(pos);

                    pos.x += 400.0f;
                    menu_ui[1] = ui_manager[1].CreateUIElement(pos, 7000, UIElementType.MENU_ITEM, "PLAY");
                    menu_rect[1] = RectButtonSmall(pos);

                    pos.x += 400.0f;
                    menu_ui[2] = ui_manager[1].CreateUIElement(pos, 7000, UIElementType.MENU_ITEM, "NEXT");
                    menu_rect[2] = RectButtonSmall(pos);

                    pos.x = SCREEN_CENTER.x;
                    pos.y += 95.0f;
                    // ui_mp_track holds the element that shows the current track name, which is
                    // rewritten after the switch every frame.
                    ui_mp_track = ui_manager[1].CreateUIElement(pos, 7000, UIElementType.MEDIUM_POPUP, audio.GetTrackName(mp_track),"TRACK");

                    pos.x = SCREEN_CENTER.x - 5.0f*BORDERS_THICK/2;
                    pos.y += 65.0f;
                    menu_ui[3] = ui_manager[1].CreateUIElement(pos, 7000, UIElementType.MENU_FORWARD);
                    ui_manager[1].ui_element[menu_ui[3]].special = true;
                    // Both seek buttons start locked and are unlocked only while a track plays.
                    // The first also has special set.
                    ui_manager[1].ui_element[menu_ui[3]].unlocked = false;
                    menu_rect[3] = RectButtonSmall(pos);

                    pos.x = SCREEN_CENTER.x + 5.0f*BORDERS_THICK/2;
                    menu_ui[4] = ui_manager[1].CreateUIElement(pos, 7000, UIElementType.MENU_FORWARD);
                    ui_manager[1].ui_element[menu_ui[4]].unlocked = false;
                    menu_rect[4] = RectButtonSmall(pos);

                    // Adjust slider
                    pos.x = SCREEN_CENTER.x;
                    pos.y += 105.0f;
                    menu_ui[5] = ui_manager[1].CreateUIElement(pos, 7000, UIElementType.SLIDER_CONTROL, "FILTER");
                    menu_rect[5] = RectButtonLarge(pos);

                    pos.y += 1.0f*BORDERS_THICK;
                    menu_ui[6] = ui_manager[1].CreateUIElement(pos, 7000, UIElementType.SLIDER_CONTROL, "PITCH");
                    menu_rect[6] = RectButtonLarge(pos);

                    pos.y += 1.0f*BORDERS_THICK;
                    menu_ui[7] = ui_manager[1].CreateUIElement(pos, 7000, UIElementType.MENU_ITEM, "RESET");
                    menu_rect[7] = RectButtonSmall(pos);

                    pos.y += MENU_SPACING_SMALL;
                    menu_ui[8] = ui_manager[1].CreateUIElement(pos, 7000, UIElementType.MENU_ITEM, "BACK");
                    menu_rect[8] = RectButtonSmall(pos);

                    // The grid follows the leaderboard layout, where cells 0 and 1 give the span
                    // of filled cells. Row 0 holds PREV, PLAY and NEXT in cells 2 to 4, row 1
                    // holds the two seek buttons in cells 2 and 3, and rows 2 to 5 each hold one
                    // entry in cell 3. Row 0 reaches cell 4, so grid_max_columns must exceed 4.
                    grid_select[0] = 2;
                    grid_select[1] = 4;
                    grid_select[2] = 0;
                    grid_select[3] = 1;
                    grid_select[4] = 2;

                    // FF / RW
                    grid_select[0 + grid_max_columns] = 2;
                    grid_select[1 + grid_max_columns] = 3;
                    grid_select[2 + grid_max_columns] = 3;
                    grid_select[3 + grid_max_columns] = 4;

                    // FILTER / PITCH / RESET / BACK
                    grid_select[0 + 2*grid_max_columns] = 3;
                    grid_select[1 + 2*grid_max_columns] = 3;
                    grid_select[3 + 2*grid_max_columns] = 5;

                    grid_select[0 + 3*grid_max_columns] = 3;
                    grid_select[1 + 3*grid_max_columns] = 3;
                    grid_select[3 + 3*grid_max_columns] = 6;

                    grid_select[0 + 4*grid_max_columns] = 3;
                    grid_select[1 + 4*grid_max_columns] = 3;
                    grid_select[3 + 4*grid_max_columns] = 7;

                    grid_select[0 + 5*grid_max_columns] = 3;
                    grid_select[1 + 5*grid_max_columns] = 3;
                    grid_select[3 + 5*grid_max_columns] = 8;

                    grid_rows = 6;

                    menu_selection = 1;
                    SetGridSelect(menu_selection);
                    HighlightSelection(9, 1, menu_selection);

                    // Filter and pitch reset to 2.0 and 1.0 on every entry, the same values RESET
                    // uses.
                    mp_paused = true;
                    mp_filter = 2.0f;
                    mp_pitch = 1.0f;

                    state_timer = 0.0f;
                    sub_state = 1;

                    // The track is started and paused at once, so PLAY resumes it through
                    // UnPauseMusic and the PLAY label matches mp_paused.
                    PlayMusicTrack(mp_track);
                    audio.PauseMusic();
                    break;

                case 1: // Music player state
                    if (state_timer > 0.5f)
                    {
                        // Change current selection
                        if (UpdateMenuSelectionGrid(9, 1))
                        {
                            // Unlike the other screens, moving the selection here re-highlights
                            // without playing a cue.
                            HighlightSelection(9, 1, menu_selection);
                        }

                        // Cancel shortcut
                        if (PressedBack())
                        {
                            menu_selection = 8;
                        }

                        // Confirm selection
                        if (PressedEnter() || PressedBack())
                        {
                            HighlightSelection(9, 1, menu_selection);
                            if (menu_selection == 0)
                            {
                                mp_paused = false;
                                // Adding NUM_TRACKS before the modulo keeps the index
                                // non-negative, so from track 0 this gives NUM_TRACKS - 1. PREV
                                // and NEXT always start playback, relabel the middle button PAUSE
                                // and unlock the seek buttons.
                                mp_track = (mp_track + AudioLayer.NUM_TRACKS - 1)%AudioLayer.NUM_TRACKS;
                                audio.PlayMusic(mp_track, false);
                                ui_manager[1].ui_element[menu_ui[1]].display_string = "PAUSE";
                                ui_manager[1].ui_element[menu_ui[3]].unlocked = true;
                                ui_manager[1].ui_element[menu_ui[4]].unlocked = true;
                            }
                            else if (menu_selection == 1)
                            {
                                // mp_paused is flipped only after the branch, so inside it the
                                // flag still describes the state before the press. Resuming
                                // relabels the button PAUSE and unlocks seeking, and pausing does
                                // the reverse.
                                if (mp_paused)
                                {
                                    audio.UnPauseMusic();
                                    ui_manager[1].ui_element[menu_ui[1]].display_string = "PAUSE";
                                    ui_manager[1].ui_element[menu_ui[3]].unlocked = true;
                                    ui_manager[1].ui_element[menu_ui[4]].unlocked = true;
                                }
                                else
                                {
                                    audio.PauseMusic();
                                    ui_manager[1].ui_element[menu_ui[1]].display_string = "PLAY";
                                    ui_manager[1].ui_element[menu_ui[3]].unlocked = false;
                                    ui_manager[1].ui_element[menu_ui[4]].unlocked = false;
                                }
                                mp_paused = !mp_paused;
                            }
                            else if (menu_selection == 2)
                            {
                                mp_paused = false;
                                mp_track = (mp_track + 1)%AudioLayer.NUM_TRACKS;
                                audio.PlayMusic(mp_track, false);
                                ui_manager[1].ui_element[menu_ui[1]].display_string = "PAUSE";
                                ui_manager[1].ui_element[menu_ui[3]].unlocked = true;
                                ui_manager[1].ui_element[menu_ui[4]].unlocked = true;
                            }
                            else if (menu_selection == 7) // Reset
                            {
                                mp_filter = 2.0f;
                                mp_pitch = 1.0f;
                            }
                            else if (menu_selection == 8)
                            {
                                // Exit happens in the transition case on the next frame, where
                                // music_enabled is restored and the UI is removed.
                                sub_state = 2;
                                state_timer = 0.0f;
                                audio.PlayCueUI(35);
                            }
                        }

                        // Press
                        if (PressingEnter())
                        {
                            // Seeking uses the held state of enter rather than a single press, so
                            // rewind and fast forward repeat every frame. Scaling 0.3 by
                            // FRAMETIME_RATIO keeps the amount per second close to steady at lower
                            // frame rates, up to the ratio cap of 3.
                            if (menu_selection == 3)
                            {
                                ui_manager[1].ui_element[menu_ui[3]].flash = true;
                                audio.RewindMusic(0.3f*FRAMETIME_RATIO);
                            } 
                            else if (menu_selection == 4)
                            {
                                ui_manager[1].ui_element[menu_ui[4]].flash = true;
                                audio.FastForwardMusic(0.3f*FRAMETIME_RATIO);
                            }
                        }
                        // Holding the mouse button with mouse_selected set drives a slider
                        // directly. The value is (mouse x - centre x) / 220 + 1, clamped to 0..2:
                        // at the centre it is 1.0, 220 units right it is 2.0, and 110 units left
                        // it is 0.5.
                        if (Input.GetMouseButton(0) && mouse_selected)
                        {
                            if (menu_selection == 5)
                            {
                                float slider = SCREEN_CENTER.x - mouse_position.x;
                                slider /= -220.0f;
                                mp_filter = Mathf.Clamp(slider + 1.0f, 0.0f, 2.0f);
                            }
                            else if (menu_selection == 6)
                            {
                                float slider = SCREEN_CENTER.x - mouse_position.x;
                                slider /= -220.0f;
                                mp_pitch = Mathf.Clamp(slider + 1.0f, 0.0f, 2.0f);
                            }
                        }
                        // Held left and right move the selected slider by FRAMETIME_ACTUAL per
                        // frame. At normal frame times a full sweep from 0 to 2 takes about two
                        // seconds, and the value clamps at both ends.
                        if (PressingLeft())
                        {
                            if (menu_selection == 5)
                            {
                                mp_filter -= FRAMETIME_ACTUAL;
                                mp_filter = Mathf.Clamp(mp_filter, 0.0f, 2.0f);
                            }
                            else if (menu_selection == 6)
                            {
                                mp_pitch -= FRAMETIME_ACTUAL;
                                mp_pitch = Mathf.Clamp(mp_pitch, 0.0f, 2.0f);
                            }
                        }
                        if (PressingRight())
                        {
                            if (menu_selection == 5)
                            {
                                mp_filter += FRAMETIME_ACTUAL;
                                mp_filter = Mathf.Clamp(mp_filter, 0.0f, 2.0f);
                            }
                            else if (menu_selection == 6)
                            {
                                mp_pitch += FRAMETIME_ACTUAL;
                                mp_pitch = Mathf.Clamp(mp_pitch, 0.0f, 2.0f);
                            }
                        }
                    }
                    break;

                case 2: // Transition
                    // Restores the music setting saved during setup before returning to the main
                    // menu.
                    audio.music_enabled = music_was_enabled;
                    ui_manager[1].DestroyAll();
                    sub_state = 0;
                    next_game_state = GameState.GS_MAIN_MENU;
                    break;
            }

            // These writes run after every sub_state, so the track text and slider positions
            // follow mp_track, mp_filter and mp_pitch. anim_state4 carries each slider's value to
            // its element.
            ui_manager[1].ui_element[ui_mp_track].display_string = audio.GetTrackName(mp_track);
            ui_manager[1].ui_element[menu_ui[5]].anim_state4 = mp_filter;
            ui_manager[1].ui_element[menu_ui[6]].anim_state4 = mp_pitch;
            MenuUpdate();

            // Filter and pitch are sent to audio on every frame the player is open, not only when
            // they change.
            audio.CustomFilter(mp_filter);
            audio.CustomPitch(mp_pitch);
        }

        /// <summary>
        /// Achievements screen. Setup adds a scoreboard element and a single BACK button, and the
        /// input loop returns to the main menu when that button is confirmed or back is pressed.
        /// </summary>
        public void AchievementsUpdate()
        {
            Vector2 pos = SCREEN_CENTER;

            state_timer += FRAMETIME_ACTUAL;

            switch (sub_state)
            {
                case 0: // Screen setup
                    ui_manager[1].CreateUIElement(SCREEN_CENTER - Vector2.up*45.0f, 7000, UIElementType.SCOREBOARD);

                    pos = SCREEN_CENTER + Vector2.up*OO_RIGHT;

                    pos.x = SCREEN_CENTER.x;
                    menu_ui[0] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MENU_ITEM, "BACK");
                    menu_rect[0] = RectButtonSmall(pos);

                    // With only one entry, the selection stays at 0, and navigation can only
                    // re-highlight it.
                    menu_selection = 0;
                    HighlightSelection(1, 1, menu_selection);
                    sub_state = 1;
                    PlayMusicTrack(6);
                    break;
                case 1: // Achievements state
                    if (state_timer > 0.5f)
                    {
                        // Change current selection
                        if (UpdateMenuSelection(1, 1))
                        {
                            HighlightSelection(1, 1, menu_selection);
                            audio.PlayCueUI(33);
                        }

                        // Cancel shortcut
                        if (PressedBack())
                        {
                            // Enter and back lead to the same exit, since entry 0 is the only
                            // choice.
                            menu_selection = 0;
                        }

                        // Confirm selection
                        if (PressedEnter() || PressedBack())
                        {
                            HighlightSelection(1, 1, menu_selection);
                            audio.PlayCueUI(35);

                            if (menu_selection == 0)
                            {
                                ui_manager[1].DestroyAll();
                                next_game_state = GameState.GS_MAIN_MENU;
                                sub_state = 0;
                                state_timer = 0.0f;
                            }
                        }
                    }
                    break;
            }

            MenuUpdate();
        }
    }
}
