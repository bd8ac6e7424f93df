/*
 * Runs the profile-selection screen and the main menu as per-frame state machines keyed on
 * sub_state, and holds the shared menu-navigation helpers both of them call. Each screen first
 * builds its elements on ui_manager[1], keeping their indices in menu_ui and their hit boxes in
 * menu_rect. It then moves to a polling sub-state that ignores input until state_timer passes 0.5
 * seconds. The cursor moves by wrapping through a list, by walking the row table in grid_select,
 * or by mouse hover over menu_rect, and these helpers skip elements whose unlocked flag is false.
 * Leaving a screen destroys the menu layer, resets sub_state to 0 and sets next_game_state; each
 * update ends in MenuUpdate, and reset helpers at the end clear gameplay managers, score counters
 * and HUD element indices.
 */
using UnityEngine;

namespace Crossfire{
    public partial class CrossfireGame
    {
        /// <summary>
        /// Used by the profile and name-entry screens as a vertical gap between stacked elements,
        /// not as a border.
        /// </summary>
        public const float BORDERS_THICK   = 100;
        /// <summary>
        /// Used in MainMenuUpdate only as the offset of the UNLOCKS entry below the screen centre.
        /// </summary>
        public const float TILE_SIZE       = 40;
        public const int X_STEPS           = 20;
        public const int UNLOCKS_MAX       = 11;
        public const float MENU_SPACING_SMALL = 80;
        public const float MENU_SPACING_LARGE = 120;
        /// <summary>
        /// Used in ProfileUpdate as the distance of the title above the screen centre.
        /// </summary>
        public const float OO_RIGHT        = 300;
        /// <summary>
        /// Row stride of grid_select. Slot row*10 holds the row's first usable column, slot
        /// row*10+1 its last, and the slots for the columns in between hold the menu index at that
        /// cell. Columns therefore start at 2 or later so they do not overwrite the two bounds.
        /// </summary>
        public const int grid_max_columns  = 10;
        /// <summary>
        /// ProfileUpdate uses this as the maximum length of a typed profile name; characters typed
        /// once the name has 15 characters are dropped.
        /// </summary>
        public const int U_BASE            = 15;

        public PlayerManager player_manager;
        public ParticleManager particle_manager;
        public EnemyManager enemy_manager;
        public ProjectileManager projectile_manager;
        public ItemManager item_manager;
        public SpawnManager spawn_manager;
        public GameCamera camera;
        /// <summary>
        /// Indexed by layer: MenuUpdate ticks layers 0, 1 and 2, and every menu built in this class
        /// lives on layer 1.
        /// </summary>
        public UIManager[] ui_manager;

        /// <summary>
        /// The menu screens here only write next_game_state to leave; game_state is read only in
        /// MenuUpdate.
        /// </summary>
        public GameState next_game_state;
        public GameState game_state;
        /// <summary>
        /// Step within the current screen. Even values build UI and advance at once, and odd values
        /// poll input. Every exit path sets it back to 0 so the next screen starts by building its
        /// elements.
        /// </summary>
        public int sub_state;

        /// <summary>
        /// Seconds spent in the current sub-state, advanced by FRAMETIME_ACTUAL each update and
        /// zeroed on most transitions; polling sub-states ignore input until it passes 0.5.
        /// </summary>
        public float state_timer;

        public AudioLayer audio;
        /// <summary>
        /// Cleared before the main menu opens Unlocks or Options. While it is set, MenuUpdate
        /// leaves the music filter alone.
        /// </summary>
        public bool  ingame_options;
/* For Profile System */
        public int profile_new;
        /// <summary>
        /// Entry count of the name-entry screen: 2 when force_profile hides CANCEL, otherwise 3.
        /// </summary>
        public int menu_items;
        /// <summary>
        /// While true, the name-entry screen has no CANCEL and ignores Back. It is cleared once a
        /// name is confirmed with DONE.
        /// </summary>
        public bool force_profile;

/* For grid menu behaviour */
        public int grid_rows;
        /// <summary>
        /// Scratch copies of the current row's column bounds, rewritten by each GridSelect* step.
        /// </summary>
        public int grid_row_start;
        public int grid_row_end;
        /// <summary>
        /// Grid cursor; GridSelection turns it into a menu index and SetGridSelect sets it from
        /// one.
        /// </summary>
        public int grid_select_row;
        public int grid_select_column;
        public int[] grid_select;

/* For Menu Code */
        public int []       menu_ui;
        /// <summary>
        /// Hit box for each entry, parallel to menu_ui, tested against mouse_position for hover
        /// selection.
        /// </summary>
        public Rect []      menu_rect;
        /// <summary>
        /// Current menu entry. The selection helpers treat -1 as no selection: they neither store
        /// it as the previous value nor report it as a change.
        /// </summary>
        public int          menu_selection;
        /// <summary>
        /// True when the last selection update picked an entry by mouse hover, false when the mouse
        /// was over no unlocked entry.
        /// </summary>
        public bool         mouse_selected;
        /// <summary>
        /// Selection seen at the start of the last update, compared at its end to report whether it
        /// changed.
        /// </summary>
        private int         old_menu_selection;
        private int         old_pause_selection;

/* For Gameplay UI Definition */
        public int ui_score;
        public int ui_wave;
        public int ui_wave_popup;
        public int ui_time_bonus;
        public int ui_hit_bonus;
        public int ui_bonus_gems;

/* For Score Chapter / Carryover / Achievements / Unlocks Definition */
        public long     saved_score;
        public int      temp_upgrade_value;

        /// <summary>
        /// Frame duration added to state_timer on every menu update.
        /// </summary>
        public static float FRAMETIME_ACTUAL;
        /// <summary>
        /// Anchor point for every menu layout built in this class.
        /// </summary>
        public static Vector2 SCREEN_CENTER;

        /// <summary>
        /// Separate cursor for the pause menu. It shares menu_ui, menu_rect and mouse_selected with
        /// the main menu cursor.
        /// </summary>
        public int      pause_selection;
        public Achievements  achievements;
        public Unlocks  unlocks;

        public long     score_chapter;
        public long     score_total;

        /// <summary>
        /// Run counters that ResetScore zeroes together with the scores.
        /// </summary>
        public int      ach_nohit_waves;
        public int      ach_no_antishield_count;

        /// <summary>
        /// The main menu toggles all three with the R key once enough achievements are earned.
        /// </summary>
        public bool     rainbow_shots;
        public bool     rainbow_explode;
        public bool     rainbow_super;
        /// <summary>
        /// Enables the Tab/F5 data-wipe and unlock-all keys on the main menu.
        /// </summary>
        public bool     cheats_enabled;
        /// <summary>
        /// Set during the quit fade; while it is true, MenuUpdate does not reset the music filter.
        /// </summary>
        public bool     paused;
        public bool     hyper_mode;
        /// <summary>
        /// Enables hover selection in every selection helper below.
        /// </summary>
        public bool     mouse_controls;

        /// <summary>
        /// Compared directly with menu_rect, so it must be in the same coordinate space as the
        /// rects.
        /// </summary>
        public Vector2  mouse_position;

/*==========================================================*/
/* Profile Save/Load */
        public int      profile_current;
        public string   profile_name;
        /// <summary>
        /// Name stored in each slot; an empty string marks the slot as free, which the profile
        /// screen shows as NEW.
        /// </summary>
        public string [] profile_names;

        /// <summary>
        /// Runs one frame of the profile screen. Sub-states 0 and 1 handle the five-slot list with
        /// SELECT/NEW and DELETE, 2 and 3 handle name entry, and 4 and 5 handle delete
        /// confirmation. A slot press only changes the candidate profile_new; SELECT commits it, so
        /// an empty slot leads through name entry before the main menu opens.
        /// </summary>
        public void ProfileUpdate(){
            Vector2 pos = Vector2.zero;
            state_timer += FRAMETIME_ACTUAL;

            switch (sub_state)
            {
                case 0:
                    // Title sits OO_RIGHT above the centre; every later element is stacked
                    // downward from it.
                    pos = SCREEN_CENTER - (Vector2.up*OO_RIGHT);

                    ui_manager[1].CreateUIElement(pos, 7500, UIElementType.SCREEN_TITLE, "PLAYER PROFILES", "", "SELECT A PROFILE");
                    pos.y += BORDERS_THICK;
                    ui_manager[1].CreateUIElement(pos, 7000, UIElementType.SMALL_POPUP, "PROFILE SLOTS");

                    // Starts the candidate at the active slot, so the SELECT/NEW label and the
                    // DELETE lock below match it on the first frame.
                    profile_new = profile_current;
                    pos.y += 50f;

                    /* profile selections */
                    int j;
                    // Five slot entries take menu_ui[0..4]; special2 carries the slot number on
                    // each element.
                    for (j = 0; j < 5; j++){
                        menu_ui[j] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MENU_PROFILE);
                        ui_manager[1].ui_element[menu_ui[j]].special2 = j;
                        menu_rect[j] = RectButtonSmall(pos);
                        pos.y += 60f;
                    }
                    pos.y += 30f;
                    // After the loop j is 5, so SELECT is entry 5 and DELETE entry 6, which
                    // matches the cases below and the count of 7 passed to the helpers.
                    menu_ui[j] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MEDIUM_MENU_ITEM, "SELECT");
                    menu_rect[j] = RectButtonLarge(pos);
                    j++;

                    pos.y += 90f;
                    menu_ui[j] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MENU_ITEM, "DELETE");
                    menu_rect[j] = RectButtonSmall(pos);
                    j++;

                    // Cursor starts on SELECT rather than on a slot.
                    menu_selection = 5;
                    HighlightSelection(7, 1, menu_selection);
                    sub_state = 1;
                    state_timer = 0f;
                    SaveStats();
                    break;
                case 1:
                    if (state_timer > 0.5f){
                        if (UpdateMenuSelection(7, 1)){
                            HighlightSelection(7, 1, menu_selection);
                            audio.PlayCueUI(33);
                        }
                        // Back is only honoured once a profile name exists. It moves the cursor to
                        // SELECT and then falls into the Enter branch, so Back confirms the
                        // current candidate.
                        if (PressedBack() && profile_name != string.Empty){
                            menu_selection = 5;
                        }
                        if (PressedEnter() || (PressedBack() && profile_name != string.Empty)){
                            HighlightSelection(7, 1, menu_selection);
                            // Choosing a slot only marks it as the candidate and copies its name.
                            // For a free slot that name is empty, which turns off Back until
                            // something is chosen.
                            if (menu_selection < 5){
                                profile_new = menu_selection;
                                profile_name = profile_names[profile_new];
                                audio.PlayCueUI(34);
                            }
                            else{
                                switch (menu_selection){
                                    case 5:
                                        // Occupied slot: it becomes active, its stats are loaded
                                        // and saved, and the screen hands over to the main menu.
                                        if (profile_names[profile_new] != string.Empty){
                                            profile_current = profile_new;
                                            LoadStats();
                                            SaveStats();
                                            profile_name = profile_names[profile_current];
                                            ui_manager[1].DestroyAll();
                                            next_game_state = GameState.GS_MAIN_MENU;
                                            sub_state = 0;
                                            audio.PlayCueUI(35);
                                        }
                                        else{
                                            SaveStats();
                                            DataWipe(false, profile_new);
                                            profile_current = profile_new;
                                            ui_manager[1].DestroyAll();
                                            sub_state = 2;
                                            audio.PlayCueUI(35);
                                        }
                                        break;
                                    // DELETE only changes sub-state; sub-state 4 destroys this
                                    // list before building the confirmation.
                                    case 6:
                                        sub_state = 4;
                                        audio.PlayCueUI(35);
                                        break;
                                }
                            }
                        }
                    }
                    break;
                case 2:
                    pos = SCREEN_CENTER - (Vector2.up*180f);

                    ui_manager[1].CreateUIElement(pos, 7500, UIElementType.SCREEN_TITLE, "PROFILE NAME", "", "ENTER A NAME FOR THIS PROFILE");
                    pos.y += 130f;

                    menu_ui[0] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.PROFILE_NAME);
                    menu_rect[0] = RectButtonLarge(pos);

                    pos.y += BORDERS_THICK;
                    menu_ui[1] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MEDIUM_MENU_ITEM, "DONE");
                    menu_rect[1] = RectButtonLarge(pos);
                    // DONE starts locked; the line after the switch unlocks it each frame whenever
                    // the name is not empty.
                    ui_manager[1].ui_element[menu_ui[1]].unlocked = false;

                    // A forced profile has no CANCEL entry, so the menu has only the name field
                    // and DONE.
                    if (!force_profile){
                        pos.y += BORDERS_THICK;
                        menu_ui[2] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MENU_ITEM, "CANCEL");
                        menu_rect[2] = RectButtonSmall(pos);
                    }

                    menu_items = force_profile ? 2 : 3;
                    menu_selection = 0;
                    state_timer = 0f;
                    HighlightSelection(menu_items, 1, menu_selection);
                    PlayMusicTrack(6);
                    sub_state = 3;
                    break;
                case 3:
                    if (state_timer > 0.5f){
                        // Only the arrow keys move the cursor here, unlike UpdateMenuSelection,
                        // while the rest of the keyboard feeds the name field.
                        if (UpdateMenuSelectionArrows(menu_items, 1)){
                            HighlightSelection(menu_items, 1, menu_selection);
                            audio.PlayCueUI(33);
                        }
                        // Back jumps to CANCEL and then runs the Enter branch below, so Back
                        // cancels name entry unless the profile is forced.
                        if (PressedBack() && !force_profile){
                            menu_selection = 2;
                        }

                        // Typing is read only while the cursor is on the name field, entry 0.
                        if (menu_selection == 0){
                            // Input.inputString holds every character typed this frame, so several
                            // keystrokes in one frame are all applied in order.
                            foreach(char c in Input.inputString){
                                // Backspace - Remove the last character
                                if (c == "\b"[0]){
                                    // Backspace on an empty name does nothing.
                                    if (profile_name.Length != 0){
                                        profile_name = profile_name.Substring(0, profile_name.Length - 1);
                                        ui_manager[1].ui_element[menu_ui[0]].anim_state3 = 1.0f;
                                        audio.PlayCueUI(3);
                                    }
                                }
                                    // End of entry
                                else if ((c == "\n"[0]) || (c == "\r"[0])){
                                    Debug.Log("User entered his name: " + profile_name);
                                    // Return or newline with a non-empty name moves the cursor to
                                    // DONE rather than confirming directly.
                                    if ((profile_name.Length > 0)){
                                        menu_selection = 1;
                                    }
                                }
                                else{
                                    // Ignore any other control characters
                                    if (profile_name.Length < U_BASE){
                                        // Only ASCII digits, letters, '-', '_' and '.' are
                                        // accepted; everything else, including spaces, is ignored.
                                        if (((c >= '0') && (c <= '9')) ||
                                            ((c >= 'a') && (c <= 'z')) ||
                                            ((c >= 'A') && (c <= 'Z')) ||
                                            ((c == '-') || (c == '_') || (c == '.'))){
                                            char r = c;
                                            if ((c >= 'a') && (c <= 'z')){
                                                // Lowercase is folded to uppercase by subtracting
                                                // 32, e.g. 'a' (97) becomes 'A' (65), so stored
                                                // names are uppercase.
                                                r = (char)(c - 32);
                                            }
                                            profile_name += r;
                                            ui_manager[1].ui_element[menu_ui[0]].anim_state3 = 1.5f;
                                            audio.PlayCueUI(17);
                                            audio.PlayCueUI(17);
                                        }
                                    }
                                }
                            }

                        }

                        if (PressedEnter() || (PressedBack() && !force_profile)){
                            HighlightSelection(menu_items, 1, menu_selection);
                            switch (menu_selection){
                                // Enter Profile Name
                                case 0:
                                    // Enter on the name field itself does nothing; the text loop
                                    // above handles Return there.
                                    break;
                                // Done
                                case 1:
                                    // Commits the slot: it becomes active, receives the typed name
                                    // and is saved before the main menu opens.
                                    force_profile = false;
                                    profile_current = profile_new;
                                    profile_names[profile_current] = profile_name;

                                    SaveStats();
                                    ui_manager[1].DestroyAll();
                                    next_game_state = GameState.GS_MAIN_MENU;
                                    sub_state = 0;
                                    audio.PlayCueUI(35);
                                    break;
                                // Cancel
                                case 2:
                                    // Cancel leaves the candidate slot free and returns to the
                                    // list, which is rebuilt from sub-state 0.
                                    profile_name = string.Empty;
                                    profile_names[profile_new] = profile_name;
                                    ui_manager[1].DestroyAll();
                                    sub_state = 0;
                                    audio.PlayCueUI(35);
                                    break;
                            }
                        }
                    }
                    // Runs every frame of name entry, including the first half second, so DONE
                    // follows the name length as it changes.
                    ui_manager[1].ui_element[menu_ui[1]].unlocked = (profile_name.Length > 0);
                    break;
                case 4:
                    pos = SCREEN_CENTER;

                    // Clears the profile list here, since the DELETE branch of sub-state 1 left it
                    // in place.
                    ui_manager[1].DestroyAll();
                    pos.y -= 140f;
                    ui_manager[1].CreateUIElement(pos, 7500, UIElementType.SCREEN_TITLE, "DELETE PROFILE: " + profile_names[profile_new], "", "ALL DATA FOR THIS PROFILE WILL BE ERASED");
                    pos.y += 150f;

                    menu_ui[0] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MEDIUM_MENU_ITEM, "YES");
                    menu_rect[0] = RectButtonLarge(pos);
                    pos.y += MENU_SPACING_LARGE;

                    menu_ui[1] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MEDIUM_MENU_ITEM, "NO");
                    menu_rect[1] = RectButtonLarge(pos);

                    // Confirmation defaults to NO.
                    menu_selection = 1;
                    HighlightSelection(2, 1, menu_selection);
                    sub_state = 5;
                    state_timer = 0f;
                    break;
                case 5:
                    if (state_timer > 0.5f){
                        if (UpdateMenuSelection(2, 1)){
                            HighlightSelection(2, 1, menu_selection);
                            audio.PlayCueUI(33);
                        }
                        // Back always means NO.
                        if (PressedBack()){
                            menu_selection = 1;
                        }
                        if (PressedEnter() || PressedBack()){
                            audio.PlayCueUI(35);
                            switch (menu_selection){
                                //YES
                                case 0:
                                    // YES makes the candidate slot active, wipes its data and
                                    // saves. Control then returns to the rebuilt list.
                                    profile_current = profile_new;
                                    DataWipe(false, profile_current);
                                    SaveStats();
                                    ui_manager[1].ui_element[menu_ui[profile_new]].display_string = string.Empty;
                                    audio.PlayCueUI(19);
                                    sub_state = 0;
                                    state_timer = 0f;
                                    ui_manager[1].DestroyAll();
                                    break;
                                //NO
                                case 1:
                                    sub_state = 0;
                                    state_timer = 0f;
                                    ui_manager[1].DestroyAll();
                                    break;
                            }
                        }
                    }
                    break;
            }

            // While the list is showing on the profile state, entry 5 reads NEW for a free
            // candidate slot and DELETE is locked. For example, candidate slot 2 with an empty
            // name shows NEW, and cursor movement skips DELETE.
            if ((sub_state < 2) && (next_game_state == GameState.GS_PROFILE)){
                if (profile_names[profile_new] != string.Empty){
                    ui_manager[1].ui_element[menu_ui[5]].display_string = "SELECT";
                    ui_manager[1].ui_element[menu_ui[6]].unlocked = true;
                }
                else{
                    ui_manager[1].ui_element[menu_ui[5]].display_string = "NEW";
                    ui_manager[1].ui_element[menu_ui[6]].unlocked = false;
                }
            }
            // Called every frame whatever the sub-state, so the UI layers and the background keep
            // animating during transitions.
            MenuUpdate();
        }

        /// <summary>
        /// Moves the grid cursor one step in the pressed direction, then repeats the step while it
        /// lands on a locked entry. Only one direction is handled per frame, in the order left,
        /// right, up, down.
        /// </summary>
        public void GridSelect(int LAYER){
            if (PressedLeft()){
                do{
                    GridSelectLeft();
                }while(!SelectionUnlocked(LAYER, GridSelection()));
            }
            else if (PressedRight()){
                do{
                    GridSelectRight();
                }while(!SelectionUnlocked(LAYER, GridSelection()));
            }
            else if (PressedUp()){
                do{
                    GridSelectUp();
                }while(!SelectionUnlocked(LAYER, GridSelection()));
            }
            else if (PressedDown()){
                do{
                    GridSelectDown();
                }while(!SelectionUnlocked(LAYER, GridSelection()));
            }
        }
        /// <summary>
        /// Reverse of GridSelection: scans rows in order for the column whose entry equals
        /// selection and moves the cursor there; the first match wins. For example, selection 5 in
        /// the main menu grid is found at row 0, column 4.
        /// </summary>
        public void SetGridSelect(int selection){
            for (int row = 0; row < grid_rows; row++){
                int row_start = grid_select[row*grid_max_columns];
                int row_end = grid_select[row*grid_max_columns+1];
                for (int column = row_start; column <= row_end; column++){
                    if (selection == grid_select[row*grid_max_columns+column]){
                        grid_select_column = column;
                        grid_select_row = row;
                        return;
                    }
                }
            }
            // If the index is not in the grid, the cursor is left where it was.
            if (Debug.isDebugBuild){
                Debug.Log("Menu selection not found in grid_select");
            }
        }

        /// <summary>
        /// True when the element behind menu entry selection on that layer can be chosen.
        /// </summary>
        public bool SelectionUnlocked(int LAYER, int selection){
            return ui_manager[LAYER].ui_element[menu_ui[selection]].unlocked;
        }
        /// <summary>
        /// Menu index under the grid cursor; e.g. row 2, column 3 reads grid_select[23], which the
        /// main menu sets to 2 (ACHIEVEMENTS).
        /// </summary>
        public int GridSelection(){
            return grid_select[(grid_select_row*grid_max_columns) + grid_select_column];
        }

        /// <summary>
        /// Steps left and wraps to the row's last column; on main menu row 0 (columns 2 to 4),
        /// moving left from column 2 lands on column 4.
        /// </summary>
        public void GridSelectLeft(){
            grid_row_start = grid_select[grid_max_columns*grid_select_row];
            grid_row_end = grid_select[(grid_max_columns*grid_select_row)+1];
            grid_select_column--;
            if (grid_select_column < grid_row_start){
                grid_select_column = grid_row_end;
            }
        }
        /// <summary>
        /// Steps right and wraps to the row's first column.
        /// </summary>
        public void GridSelectRight(){
            grid_row_start = grid_select[grid_max_columns*grid_select_row];
            grid_row_end = grid_select[(grid_max_columns*grid_select_row)+1];
            grid_select_column++;
            if (grid_select_column > grid_row_end){
                grid_select_column = grid_row_start;
            }
        }
        /// <summary>
        /// Adding grid_rows-1 modulo grid_rows steps back one row without going negative: with 5
        /// rows, row 0 becomes row 4. The column is then clamped into the new row's range.
        /// </summary>
        public void GridSelectUp(){
            grid_select_row = (grid_select_row + (grid_rows-1))%grid_rows;
            grid_row_start = grid_select[grid_max_columns*grid_select_row];
            grid_row_end = grid_select[(grid_max_columns*grid_select_row)+1];
            if (grid_select_column > grid_row_end){
                grid_select_column = grid_row_end;
            }
            else if (grid_select_column < grid_row_start){
                grid_select_column = grid_row_start;
            }
        }
        /// <summary>
        /// Steps down one row, wrapping the last row to row 0, and clamps the column the same way;
        /// from main menu row 0, column 4 it moves to row 1, column 3.
        /// </summary>
        public void GridSelectDown(){
            grid_select_row = (grid_select_row + 1)%grid_rows;
            grid_row_start = grid_select[grid_max_columns*grid_select_row];
            grid_row_end = grid_select[(grid_max_columns*grid_select_row)+1];
            if (grid_select_column > grid_row_end){
                grid_select_column = grid_row_end;
            }
            else if (grid_select_column < grid_row_start){
                grid_select_column = grid_row_start;
            }
        }

        /// <summary>
        /// Runs one frame of the main menu. Sub-state 0 builds the title, seven entries and the
        /// navigation grid; sub-state 1 polls them after the switch. Sub-states 2 and 3 build and
        /// poll a quit confirmation, and sub-state 4 fades the music for half a second and then
        /// exits the application.
        /// </summary>
        public void MainMenuUpdate(){
            Vector2 pos = SCREEN_CENTER;

            state_timer += FRAMETIME_ACTUAL;
            switch (sub_state)
            {
                case 0:
                    if (Debug.isDebugBuild){
                        Debug.Log("Starting Game");
                    }
                    ui_manager[1].CreateUIElement(SCREEN_CENTER - (Vector2.up*170f), 8000, UIElementType.TITLE_CROSSFIRE);

                    pos = SCREEN_CENTER;
                    pos.y -= 60f;

                    // Entry indices 0 PLAY, 1 UNLOCKS, 2 ACHIEVEMENTS, 3 OPTIONS and 6 QUIT form
                    // the centre column. Indices 4 and 5 sit in the top corners, and all seven
                    // must match the cases in the selection switch below.
                    menu_ui[0] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MEDIUM_MENU_ITEM, "PLAY");
                    menu_rect[0] = RectButtonLarge(pos);

                    pos.y = SCREEN_CENTER.y + TILE_SIZE;
                    menu_ui[1] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MENU_ITEM, "UNLOCKS");
                    menu_rect[1] = RectButtonSmall(pos);

                    pos.y += MENU_SPACING_SMALL;
                    menu_ui[2] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MENU_ITEM, "ACHIEVEMENTS");
                    menu_rect[2] = RectButtonSmall(pos);

                    pos.y += MENU_SPACING_SMALL;
                    menu_ui[3] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MENU_ITEM, "OPTIONS");
                    menu_rect[3] = RectButtonSmall(pos);

                    pos.y += MENU_SPACING_SMALL;
                    menu_ui[6] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MENU_ITEM, "QUIT GAME");
                    menu_rect[6] = RectButtonSmall(pos);

                    pos.y = (SCREEN_CENTER.y - 260f);
                    pos.x -= 360f;
                    // Top-left entry shows the active profile name; choosing it opens the profile
                    // screen.
                    menu_ui[4] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MENU_SMALL_ITEM, profile_name, "PLAYER NAME");
                    menu_rect[4] = RectButtonIcon(pos);

                    pos.x += 720f;
                    menu_ui[5] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MENU_SMALL_ITEM, "MUSIC PLAYER", "SUPER");
                    menu_rect[5] = RectButtonIcon(pos);
                    // The music player entry stays locked until unlock_complete[2] is set, and
                    // every selection helper skips it while locked.
                    ui_manager[1].ui_element[menu_ui[5]].unlocked = unlocks.unlock_complete[2];

                    // Row 0 spans columns 2 to 4 holding entries 4, 0 and 5 (name, PLAY, music).
                    // Rows 1 to 4 each hold one entry at column 3: 1, 2, 3 and 6. Left and right
                    // therefore move only along the top row, and up or down from a corner clamps
                    // to column 3.
                    grid_select[0] = 2;
                    grid_select[1] = 4;
                    grid_select[2] = 4;
                    grid_select[3] = 0;
                    grid_select[4] = 5;

                    // grid_select[grid_max_columns] is slot 10, the first-column bound of row 1.
                    grid_select[grid_max_columns] = 3;
                    grid_select[11] = 3;

                    grid_select[13] = 1;
                    grid_select[20] = 3;

                    grid_select[21] = 3;
                    grid_select[23] = 2;

                    grid_select[30] = 3;
                    grid_select[31] = 3;

                    grid_select[33] = 3;
                    grid_select[40] = 3;
                    grid_select[41] = 3;

                    grid_select[43] = 6;
                    grid_rows = 5;

                    // SetGridSelect(0) puts the cursor on PLAY at row 0, column 3.
                    menu_selection = 0;
                    SetGridSelect(menu_selection);
                    HighlightSelection(7, 1, menu_selection);
                    player_manager.num_players = 1;
                    sub_state = 1;
                    PlayMusicTrack(6);
                    state_timer = 0f;
                    break;
                // Polling for sub-state 1 sits after the switch, so it also runs on the frame
                // sub-state 0 finishes; the zeroed timer keeps that frame from reading input.
                case 1:
                    break;
                case 2:
                    // Are you sure you want to quit Crossfire?
                    ui_manager[1].DestroyAll();
                    // pos is still the screen centre here, so the popup sits one large spacing
                    // above centre and YES sits at centre.
                    pos.y -= MENU_SPACING_LARGE;
                    ui_manager[1].CreateUIElement(pos, 7500, UIElementType.SMALL_POPUP, "QUIT TO DESKTOP");
                    pos.y += MENU_SPACING_LARGE;

                    menu_ui[0] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MEDIUM_MENU_ITEM, "YES");
                    menu_rect[0] = RectButtonLarge(pos);
                    pos.y += MENU_SPACING_LARGE;
                    menu_ui[1] = ui_manager[1].CreateUIElement(pos, 7500, UIElementType.MEDIUM_MENU_ITEM, "NO");
                    menu_rect[1] = RectButtonLarge(pos);
                    menu_selection = 1;
                    // NO is preselected by setting its flash directly instead of calling
                    // HighlightSelection.
                    ui_manager[1].ui_element[menu_ui[1]].flash = true;
                    sub_state = 3;
                    break;
                case 3:
                    // Unlike the profile screen, this confirmation reads input at once, without
                    // the half-second delay.
                    if (UpdateMenuSelection(2, 1)){
                        HighlightSelection(2, 1, menu_selection);
                        audio.PlayCueUI(33);
                    }
                    if (PressedBack()){
                        menu_selection = 1;
                    }
                    if (PressedEnter() || PressedBack()){
                        audio.PlayCueUI(35);
                        switch (menu_selection){
                            //YES
                            case 0:
                                sub_state = 4;
                                state_timer = 0f;
                                ui_manager[1].DestroyAll();
                                break;
                            //NO
                            case 1:
                                // NO returns to sub-state 0, which rebuilds the whole main menu
                                // and grid.
                                sub_state = 0;
                                state_timer = 0f;
                                ui_manager[1].DestroyAll();
                                break;
                        }
                    }
                    break;
                case 4:
                    // Setting paused stops MenuUpdate from resetting the music filter during the
                    // fade.
                    paused = true;
                    // Over 0.5 seconds the filter argument rises from 0 to 1 and the volume falls
                    // from 1 to 0; at 0.25 seconds both are 0.5.
                    audio.AdjustMusicFilter(state_timer*2f, false);
                    audio.AdjustMusicVolume((0.5f - (state_timer))*2f);
                    if (state_timer > 0.5f){
                        // Application.Quit is called on every frame after the fade, and it has no
                        // effect inside the Unity editor.
                        Application.Quit();
                    }
                    break;
            }


            if (sub_state == 1){
                if (state_timer > 0.5f){
                    // Seven entries navigated through the grid built in sub-state 0.
                    if (UpdateMenuSelectionGrid(7, 1)){
                        HighlightSelection(7, 1, menu_selection);
                        audio.PlayCueUI(33);
                    }
                    // Back moves to QUIT and then runs the Enter branch, so Back opens the quit
                    // confirmation.
                    if (PressedBack()){
                        menu_selection = 6;
                    }
                    if (cheats_enabled){
                        if (Input.GetKeyDown(KeyCode.Tab) || Input.GetKeyDown(KeyCode.F5)){
                            audio.PlayCueUI(27);
                            // With Left Shift held, the key wipes all data and reloads stats;
                            // otherwise it unlocks everything. Either way sub-state 0 rebuilds the
                            // menu so locks such as the music player's are re-read.
                            if (Input.GetKey(KeyCode.LeftShift)){
                                DataWipe(true, 0);
                                ui_manager[1].DestroyAll();
                                sub_state = 0;
                                state_timer = 0f;
                                LoadStats();
                            }
                            else{
							    CheatUnlockAll();
							    ui_manager[1].DestroyAll();
							    sub_state = 0;
							    state_timer = 0f;
                            }
						}
					}
                    if (Input.GetKeyDown(KeyCode.R)){
                        // Needs at least 7 achievements. Each flag is flipped on its own, so the
                        // three stay matched only if they were matched before.
                        if (achievements.GetAchievementCount() >= 7){
                            rainbow_super = !rainbow_super;
                            rainbow_explode = !rainbow_explode;
                            rainbow_shots = !rainbow_shots;
                            audio.PlayCueUI(22);
                        }
                    }
                    if ((PressedEnter()) || (PressedBack())){
                        HighlightSelection(7, 1, menu_selection);
                        audio.PlayCueUI(35);
                        switch (menu_selection){
                            // Play Game
                            case 0:
                                next_game_state = GameState.GS_MODE_SELECT;
                                ui_manager[1].DestroyAll();
                                sub_state = 0;
                                state_timer = 0f;
                                break;
                            // Unlocks
                            case 1:
                                // Cleared so the Unlocks screen and MenuUpdate know the request
                                // came from the main menu rather than from gameplay.
                                ingame_options = false;
                                next_game_state = GameState.GS_UNLOCKS;
                                sub_state = 0;
                                state_timer = 0f;
                                ui_manager[1].DestroyAll();
                                break;
                            // Achievements
                            case 2:
                                next_game_state = GameState.GS_ACHIEVEMENTS;
                                sub_state = 0;
                                state_timer = 0f;
                                ui_manager[1].DestroyAll();
                                break;
                            // Options
                            case 3:
                                ingame_options = false;
                                next_game_state = GameState.GS_OPTIONS;
                                sub_state = 0;
                                state_timer = 0f;
                                ui_manager[1].DestroyAll();
                                break;
                            // Profiles
                            case 4:
                                next_game_state = GameState.GS_PROFILE;
                                sub_state = 0;
                                state_timer = 0f;
                                ui_manager[1].DestroyAll();
                                break;
                            // Music
                            case 5:
                                next_game_state = GameState.GS_MUSIC_PLAYER;
                                sub_state = 0;
                                state_timer = 0f;
                                ui_manager[1].DestroyAll();
                                break;
                            // Quit
                            case 6:
                                // Quit destroys the menu now; sub-state 2 builds the confirmation
                                // on the next update.
                                ui_manager[1].DestroyAll();
                                sub_state = 2;
                                state_timer = 0f;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            MenuUpdate();
        }


    /* Menu Code - Replace All Menu Logic with These Methods */
        public bool UpdateMenuSelectionScroll(int SCROLLS, int COUNT, int UI_LAYER, float scroll){
            int hovered = -1;
            // A -1 selection is never saved as the previous value, so the change test compares
            // against the last real entry.
            if (menu_selection > -1){
                old_menu_selection = menu_selection;
            }
            bool moved_by_keys = false;
            GridSelect(UI_LAYER);
            // menu_selection is forced to the grid cell every call, so a selection set without
            // SetGridSelect is replaced by the grid's entry and counted as a key move.
            if (menu_selection != GridSelection()){
                menu_selection = GridSelection();
                moved_by_keys = true;
            }
            // Hover applies only when the keys did not move the cursor this frame. If entries
            // overlap, the highest index under the mouse wins.
            if (mouse_controls && !moved_by_keys){
                Vector2 point = mouse_position - (Vector2.right * scroll);
                for (int j = 0; j < COUNT; j++){
                    if (j < SCROLLS){
                        if (menu_rect[j].Contains(point)){
                            if (ui_manager[UI_LAYER].ui_element[menu_ui[j]].unlocked){
                                hovered = j;
                            }
                        }
                    }
                    else{
                        if (menu_rect[j].Contains(mouse_position)){
                            if (ui_manager[UI_LAYER].ui_element[menu_ui[j]].unlocked){
                                hovered = j;
                            }
                        }
                    }
                }
                if (hovered > -1){
                    menu_selection = hovered;
                    // Keeps the grid cursor in step with a hovered choice so the next call does
                    // not snap back.
                    SetGridSelect(menu_selection);
                    mouse_selected = true;
                }
                else{
                    mouse_selected = false;
                }
            }
            if (menu_selection != old_menu_selection && menu_selection > -1){
                return true;
            }
            else{
                return false;
            }
        }
        /// <summary>
        /// List selection for COUNT entries. Up adds COUNT-1 modulo COUNT, so with 7 entries 0
        /// wraps to 6; Down wraps 6 to 0. Both repeat past locked entries, then mouse hover applies
        /// if no key moved it. Returns true when the entry changed.
        /// </summary>
        public bool UpdateMenuSelection(int COUNT, int UI_LAYER){
            int hovered = -1;
            if (menu_selection > -1){
                old_menu_selection = menu_selection;
            }
            bool moved_by_keys = false;
            if (PressedUp()) {                
                do{
                    menu_selection = (menu_selection + (COUNT - 1)) % COUNT;
                }while (!ui_manager[UI_LAYER].ui_element[menu_ui[menu_selection]].unlocked);
                moved_by_keys = true;
            }
            else if (PressedDown()){
                do{
                    menu_selection = (menu_selection + 1) % COUNT;
                }while (!ui_manager[UI_LAYER].ui_element[menu_ui[menu_selection]].unlocked);
                moved_by_keys = true;
            }
            if (mouse_controls && !moved_by_keys){
                for (int j = 0; j < COUNT; j++){
                    if (menu_rect[j].Contains(mouse_position)){
                        if (ui_manager[UI_LAYER].ui_element[menu_ui[j]].unlocked){
                            hovered = j;
                        }
                    }
                }
                if (hovered > -1){
                    menu_selection = hovered;
                    mouse_selected = true;
                }
                else{
                    mouse_selected = false;
                }
            }
            if (menu_selection != old_menu_selection && menu_selection > -1){
                return true;
            }
            else{
                return false;
            }
        }
        /// <summary>
        /// Same as UpdateMenuSelection, but only the Up and Down arrow keys move the cursor, so
        /// keys typed into a text field do not move it.
        /// </summary>
        public bool UpdateMenuSelectionArrows(int COUNT, int UI_LAYER) {
            int hovered = -1;
            if (menu_selection > -1){
                old_menu_selection = menu_selection;
            }
            bool moved_by_keys = false;
            if (Input.GetKeyDown(KeyCode.UpArrow)) {
                do{
                    menu_selection = (menu_selection + (COUNT - 1)) % COUNT;
                } while (!ui_manager[UI_LAYER].ui_element[menu_ui[menu_selection]].unlocked);
                moved_by_keys = true;
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow)) {
                do{
                    menu_selection = (menu_selection + 1) % COUNT;
                } while (!ui_manager[UI_LAYER].ui_element[menu_ui[menu_selection]].unlocked);
                moved_by_keys = true;
            }
            if (mouse_controls && !moved_by_keys){

                for (int j = 0; j < COUNT; j++){
                    if (menu_rect[j].Contains(mouse_position)){
                        if (ui_manager[UI_LAYER].ui_element[menu_ui[j]].unlocked){
                            hovered = j;
                        }
                    }
                }
                if (hovered > -1){
                    menu_selection = hovered;
                    mouse_selected = true;
                }
                else{
                    mouse_selected = false;
                }
            }
            if (menu_selection != old_menu_selection && menu_selection > -1){
                return true;
            }
            else{
                return false;
            }
        }
        /// <summary>
        /// Same flow as UpdateMenuSelectionScroll with no scrolled region: the grid cursor decides
        /// the entry, and hover writes back through SetGridSelect.
        /// </summary>
        public bool UpdateMenuSelectionGrid(int COUNT, int UI_LAYER){
            int hovered = -1;
            if (menu_selection > -1){
                old_menu_selection = menu_selection;
            }
            bool moved_by_keys = false;
            GridSelect(UI_LAYER);
            if (menu_selection != GridSelection()){
                menu_selection = GridSelection();
                moved_by_keys = true;
            }
            if (mouse_controls && !moved_by_keys){
                for (int j = 0; j < COUNT; j++){
                    if (menu_rect[j].Contains(mouse_position)){
                        if (ui_manager[UI_LAYER].ui_element[menu_ui[j]].unlocked){
                            hovered = j;
                        }
                    }
                }
                if (hovered > -1){
                    menu_selection = hovered;
                    SetGridSelect(menu_selection);
                    mouse_selected = true;
                }
                else{
                    mouse_selected = false;
                }
            }
            if (menu_selection != old_menu_selection && menu_selection > -1){
                return true;
            }
            else{
                return false;
            }
        }
        /// <summary>
        /// Clears the flash on the first COUNT entries and sets it on selection; a -1 selection
        /// leaves every highlight as it is.
        /// </summary>
        public void HighlightSelection(int COUNT, int UI_LAYER, int selection){
            if (selection > -1){
                for (int j = 0; j < COUNT; j++){
                    ui_manager[UI_LAYER].ui_element[menu_ui[j]].flash = false;
                }
                ui_manager[UI_LAYER].ui_element[menu_ui[selection]].flash = true;
            }
        }
        /// <summary>
        /// UpdateMenuSelection for the pause cursor: it moves pause_selection but reads the same
        /// menu_ui and menu_rect and writes the shared mouse_selected.
        /// </summary>
        public bool UpdatePauseSelection(int COUNT, int UI_LAYER) {
            int hovered = -1;
            if (pause_selection > -1){
                old_pause_selection = pause_selection;
            }
            bool moved_by_keys = false;
            if (PressedUp()) {
                do{
                    pause_selection = (pause_selection + (COUNT - 1)) % COUNT;
                }while (!ui_manager[UI_LAYER].ui_element[menu_ui[pause_selection]].unlocked);
                moved_by_keys = true;
            }
            else if (PressedDown()){
                do{
                    pause_selection = (pause_selection + 1) % COUNT;
                } while (!ui_manager[UI_LAYER].ui_element[menu_ui[pause_selection]].unlocked);
                moved_by_keys = true;
            }
            if (mouse_controls && !moved_by_keys){
                for (int j = 0; j < COUNT; j++){
                    if (menu_rect[j].Contains(mouse_position)){
                        if (ui_manager[UI_LAYER].ui_element[menu_ui[j]].unlocked){
                            hovered = j;
                        }
                    }
                }
                if (hovered > -1){
                    pause_selection = hovered;
                    mouse_selected = true;
                }
                else{
                    mouse_selected = false;
                }
            }
            if (pause_selection != old_pause_selection && pause_selection > -1){
                return true;
            }
            else{
                return false;
            }
        }
        /// <summary>
        /// Grid version for the pause cursor. It shares grid_select and the grid cursor with the
        /// main menu, so SetGridSelect here also moves that shared cursor.
        /// </summary>
        public bool UpdatePauseSelectionGrid(int COUNT, int UI_LAYER){
            int hovered = -1;
            if (pause_selection > -1){
                old_pause_selection = pause_selection;
            }
            bool moved_by_keys = false;
            GridSelect(UI_LAYER);
            if (pause_selection != GridSelection()){
                pause_selection = GridSelection();
                moved_by_keys = true;
            }
            if (mouse_controls && !moved_by_keys){
                for (int j = 0; j < COUNT; j++){
                    if (menu_rect[j].Contains(mouse_position)){
                        if (ui_manager[UI_LAYER].ui_element[menu_ui[j]].unlocked){
                            hovered = j;
                        }
                    }
                }
                if (hovered > -1){
                    pause_selection = hovered;
                    SetGridSelect(pause_selection);
                    mouse_selected = true;
                }
                else{
                    mouse_selected = false;
                }
            }
            if (pause_selection != old_pause_selection && pause_selection > -1){
                return true;
            }
            else{
                return false;
            }
        }

        /// <summary>
        /// Ticks the camera, the background, HUD and menu UI layers, and the scene background in
        /// that order.
        /// </summary>
        public void MenuUpdate(){
            camera.Update();
            ui_manager[0].Update(true);     //LAYER BACKGROUND
            ui_manager[1].Update(true);     //LAYER MENU
            ui_manager[2].Update(true);     //LAYER HUD
            BackgroundUpdate();
            // Returns the music filter to 0 each frame unless options were opened from gameplay or
            // the game is paused. Only in the ending state does the second argument follow
            // hyper_mode.
            if (!ingame_options && !paused){
                audio.AdjustMusicFilter(0.0f, (game_state == GameState.GS_ENDING ? hyper_mode : false));
            }            
        }

        /// <summary>
        /// Clears projectiles and items and calls FakeWarp on player 0, but leaves enemies,
        /// particles and spawns in place; the score is reset only when asked.
        /// </summary>
        public void GameplayEnd(bool reset_score){
            player_manager.player[0].FakeWarp();
            projectile_manager.DestroyAll();
            item_manager.DestroyAll();
            if (reset_score){
                ResetScore();
            }
        }
        /// <summary>
        /// Full reset: destroys every manager's objects, resets spawning and then zeroes all score
        /// counters.
        /// </summary>
        public void ResetGameplay(){
            player_manager.DestroyAll();
            enemy_manager.DestroyAll();
            projectile_manager.DestroyAll();
            item_manager.DestroyAll();
            spawn_manager.Reset();
            particle_manager.DestroyAll();
            ResetScore();
        }
        /// <summary>
        /// Zeroes both score totals, the saved score, the achievement run counters and the
        /// temporary upgrade value together.
        /// </summary>
        public void ResetScore(){
            score_total             = 0;
            score_chapter           = 0;
            saved_score             = 0;
            ach_nohit_waves         = 0;
            ach_no_antishield_count = 0;
            temp_upgrade_value      = 0;
        }

        /// <summary>
        /// Destroys all three UI layers, top layer first, and marks every HUD element index as -1
        /// because those elements no longer exist.
        /// </summary>
        public void ResetUI()
        {
            ui_manager[2].DestroyAll();
            ui_manager[1].DestroyAll();
            ui_manager[0].DestroyAll();

            ui_score = -1;
            ui_wave = -1;
            ui_wave_popup = -1;
            ui_time_bonus = -1;
            ui_hit_bonus = -1;
            ui_bonus_gems = -1;
        }
    }
}
