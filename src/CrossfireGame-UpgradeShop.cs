/*
 * Runs the pause-time upgrade shop as a state machine that UpgradeShop advances once per call,
 * driven by pause_state and pause_timer. State 0 builds the upgrade grid and buttons, state 1
 * handles navigation and buying, and state 2 tears the shop down and resumes play. States 3 and
 * 4–7 are sub-screens: a confirmation when too many points remain unspent, and a screen for buying
 * temporary points or a permanent unlock. Grid cells and buttons share one index space in
 * menu_selection: upgrade u at level column c is u*5+c, and the autofill, done and get-more
 * buttons follow at MAX_UPGRADES*5 + 0, 1 and 2. Most screen changes call DestroyAll on
 * ui_manager[2] and rebuild, so menu_ui and menu_rect handles are only valid for the current
 * state.
 */
using UnityEngine;

// masterclass of the game states. will be active throughout the game, 
namespace Crossfire
{
	public partial class CrossfireGame{

		///////////////
		// UTILITIES //
		///////////////
		public void UpgradeShop(){

			// Every state lays out its elements relative to this copy of the screen centre, so
			// offsets applied in one frame never carry over to the next.
			Vector2 position = SCREEN_CENTER;

			// Case 0 resets this timer, so case 1 can measure how long the shop has been open.
			pause_timer += FRAMETIME_ACTUAL;
			switch(pause_state){

				case 0:
					// Entered whenever pause_state is 0, including returns from the sub-screens,
					// so the whole shop is rebuilt after every DestroyAll.
					ui_player_shop = ui_manager [2].CreateUIElement (position, 7500, UIElementType.UPGRADE_PLAYER);

					// Each upgrade i owns five rects, at i*5 to i*5+4: column 0 plus level columns
					// 1–4. The first half of the upgrades sits in the left block and the rest in
					// the right block, and i%5 picks the row within a block.
					for(int i = 0; i < MAX_UPGRADES/2; i++){
						upgrade_rect[i*5]   = RectButtonUpgrade(new Vector2(US_LEFT_COLUMN  - US_COLUMN_SPACING*4.5f, US_ROW_TOP + US_ROW_SPACING*(i%5)));
						upgrade_rect[i*5+1] = RectButtonUpgrade(new Vector2(US_LEFT_COLUMN  - US_COLUMN_SPACING*3.0f, US_ROW_TOP + US_ROW_SPACING*(i%5)));
						upgrade_rect[i*5+2] = RectButtonUpgrade(new Vector2(US_LEFT_COLUMN  - US_COLUMN_SPACING*1.0f, US_ROW_TOP + US_ROW_SPACING*(i%5)));
						upgrade_rect[i*5+3] = RectButtonUpgrade(new Vector2(US_LEFT_COLUMN  + US_COLUMN_SPACING*1.0f, US_ROW_TOP + US_ROW_SPACING*(i%5)));
						upgrade_rect[i*5+4] = RectButtonUpgrade(new Vector2(US_LEFT_COLUMN  + US_COLUMN_SPACING*3.0f, US_ROW_TOP + US_ROW_SPACING*(i%5)));
					}
					// Same layout as the loop above, anchored on the right block.
					for(int i = MAX_UPGRADES/2; i < MAX_UPGRADES; i++){
						upgrade_rect[i*5]   = RectButtonUpgrade(new Vector2(US_RIGHT_COLUMN - US_COLUMN_SPACING*4.5f, US_ROW_TOP + US_ROW_SPACING*(i%5)));
						upgrade_rect[i*5+1] = RectButtonUpgrade(new Vector2(US_RIGHT_COLUMN - US_COLUMN_SPACING*3.0f, US_ROW_TOP + US_ROW_SPACING*(i%5)));
						upgrade_rect[i*5+2] = RectButtonUpgrade(new Vector2(US_RIGHT_COLUMN - US_COLUMN_SPACING*1.0f, US_ROW_TOP + US_ROW_SPACING*(i%5)));
						upgrade_rect[i*5+3] = RectButtonUpgrade(new Vector2(US_RIGHT_COLUMN + US_COLUMN_SPACING*1.0f, US_ROW_TOP + US_ROW_SPACING*(i%5)));
						upgrade_rect[i*5+4] = RectButtonUpgrade(new Vector2(US_RIGHT_COLUMN + US_COLUMN_SPACING*3.0f, US_ROW_TOP + US_ROW_SPACING*(i%5)));
					}

					// create autofill option as well as done
					position.x -= 250;
					// Autofill sits below and to the left of centre, and Done sits 500 units to
					// its right; the left and right navigation below only swaps between these two.
					position.y += 310;
					menu_ui[0]   = ui_manager[2].CreateUIElement(position, 8000, UIElementType.MENU_ITEM, "AUTOFILL");
					menu_rect[0] = RectButtonLarge(position);
					// Autofill can only be picked while NeedToUpgrade holds; case 1 refreshes this
					// every frame.
					ui_manager [2].ui_element[menu_ui[0]].unlocked = NeedToUpgrade();

					position.x += 500;
					menu_ui[1]   = ui_manager[2].CreateUIElement(position, 8000, UIElementType.MENU_ITEM, "DONE");
					menu_rect[1] = RectButtonLarge(position);
					ui_manager [2].ui_element[menu_ui[1]].special = false;

					// create get more upgrades option (pause state 4)
					position.y = SCREEN_CENTER.y - 320f;
					position.x = SCREEN_CENTER.x;
					menu_ui[2]   = ui_manager[2].CreateUIElement(position, 8000, UIElementType.MENU_ITEM, "GET MORE");
					// Get More sits above the grid at screen centre and leads to pause state 4.
					menu_rect[2] = RectButtonLarge(position);

					// disable when everything has been bought
					if(temp_upgrade_value > 2 && unlocks.unlock_complete[7]){

						// All three temporary tiers are owned and unlock 7 is complete, so nothing
						// is left to buy and the button is greyed out.
						ui_manager [2].ui_element[menu_ui[2]].unlocked = false;
						ui_manager [2].ui_element[menu_ui[2]].display_string = "MAXXED OUT";
					}


					// turn on selector
					upgrade_select = 0;
					// The cursor starts on the first upgrade at the next level to buy, capped at
					// MaxUpgrade. For example, level 2 gives column 3, and level 4 stays at column
					// 4.
					upgrade_column = Mathf.Min(MaxUpgrade(), player_manager.player[0].upgrade[0] + 1);
					SelectUpgrade();

					pause_state = 1;
					// Restarts the one-second input delay that case 1 checks.
					pause_timer = 0;
				break;

				case 1:
					// wait a bit so pressing enter to open shop doesn't actually purchase
					if(pause_timer > 1f){

						// check mouse
						int hovered = -1;
						// Upgrade cells are scanned first, and the last one that contains the
						// mouse wins. A button only counts when no cell is hovered and the button
						// is unlocked.
						if(mouse_controls){
							for(int i = 0; i < MAX_UPGRADES*5; i++)
								if(upgrade_rect[i].Contains(mouse_position))
									hovered = i;

							for(int i = 0; i < 3; i ++)
								if(menu_rect[i].Contains(mouse_position) && ui_manager [2].ui_element[menu_ui[i]].unlocked && hovered == -1)
									hovered = MAX_UPGRADES*5 + i;
						}

						// While the mouse is over something, hover sets the selection every frame
						// and replaces whatever the keyboard chose.
						if (hovered > -1) {
							menu_selection = hovered;
							if (menu_selection < MAX_UPGRADES * 5) {
								upgrade_select = menu_selection/5;
								upgrade_column = menu_selection%5;
							}
							else
								WipeSelectUpgrade ();
						} else if (PressedDown ()) {	// update selection down
	
							// Down from Get More wraps to the top row of the right block.
							// upgrade_column is still -1 from WipeSelectUpgrade here, so
							// SelectUpgrade puts the cursor on that upgrade's current level.
							if (menu_selection == (MAX_UPGRADES * 5 + 2))
							{
								upgrade_select = 5; 
								SelectUpgrade();
							} else if (menu_selection == (MAX_UPGRADES * 5 + 1) || menu_selection == (MAX_UPGRADES * 5)) {
								// Down from Autofill or Done wraps to Get More when it is enabled.
								// Otherwise it wraps to the top of the block above: row 0 from
								// Autofill, row 5 from Done.
								if(ui_manager [2].ui_element[menu_ui[2]].unlocked)
								{
									menu_selection = MAX_UPGRADES * 5 + 2;
									WipeSelectUpgrade ();
								} else {
									if(menu_selection == (MAX_UPGRADES * 5))
									{
										upgrade_select = 0; 
										SelectUpgrade();
									}
									else
									{
										upgrade_select = 5; 
										SelectUpgrade();
									}
								}
							} else if (upgrade_select == 4) {
								if (ui_manager [2].ui_element [menu_ui [0]].unlocked) {
									menu_selection = MAX_UPGRADES * 5;
									WipeSelectUpgrade ();
								} else if (ui_manager [2].ui_element [menu_ui [2]].unlocked) {
									menu_selection = MAX_UPGRADES * 5 + 2;
									WipeSelectUpgrade ();
								} else {
									upgrade_select = 0;
									SelectUpgrade ();
								}
							} else if (upgrade_select == 9){
								menu_selection = MAX_UPGRADES * 5 + 1;
								WipeSelectUpgrade ();
							}else {
								upgrade_select++;
								SelectUpgrade ();
							}
						
						} else if(PressedUp()){	// update selection up

							// Up mirrors Down: Get More goes to Done, Autofill and Done go to the
							// bottom rows 4 and 9, and the top rows 0 and 5 go to Get More, or to
							// Autofill or Done when Get More is disabled.
							if (menu_selection == (MAX_UPGRADES * 5 + 2))
							{
								menu_selection = MAX_UPGRADES * 5 + 1; 
								WipeSelectUpgrade();
							}
							else if (menu_selection == (MAX_UPGRADES * 5 + 1) || menu_selection == (MAX_UPGRADES * 5)){
								if(menu_selection == (MAX_UPGRADES * 5) )
								{
									upgrade_select = 4; 
								}
								else
								{
									upgrade_select = 9;
								}
								SelectUpgrade ();
							} else if(upgrade_select == 0){
								if (ui_manager [2].ui_element [menu_ui [2]].unlocked) {
									menu_selection = MAX_UPGRADES * 5 + 2;
									WipeSelectUpgrade ();
								} else if (ui_manager [2].ui_element [menu_ui [0]].unlocked) {
									menu_selection = MAX_UPGRADES * 5;
									WipeSelectUpgrade ();
								
								} else {
									upgrade_select = 4;
									SelectUpgrade ();
								}
							} else if (upgrade_select == 5) {
								if(ui_manager [2].ui_element[menu_ui [2]].unlocked)
								{
									menu_selection = MAX_UPGRADES * 5 + 2;
									WipeSelectUpgrade();
									}
								else {
									menu_selection = MAX_UPGRADES * 5 + 1;
									WipeSelectUpgrade ();
								}
							} else {
								upgrade_select--;
								SelectUpgrade ();
							}

						} else if(PressedRight()){

							// On Done or Autofill, Right and Left both swap between the two
							// buttons, and Done only moves when Autofill is enabled. Get More
							// ignores both keys.
							if (menu_selection == (MAX_UPGRADES * 5 + 1)) {
								if (ui_manager [2].ui_element [menu_ui [0]].unlocked) {
									menu_selection = MAX_UPGRADES * 5;
									WipeSelectUpgrade ();
								}
							} else if (menu_selection == (MAX_UPGRADES * 5)) {
								menu_selection = MAX_UPGRADES * 5 + 1;
								WipeSelectUpgrade ();
							} else if (menu_selection < MAX_UPGRADES * 5) {

								upgrade_column++;

								// Moving past level 4 wraps to level 1 on the same row of the
								// other block, since adding 5 and taking 10 off anything above 9
								// flips between rows r and r+5. For example, upgrade 2 at column 4
								// goes to upgrade 7 at column 1.
								if (upgrade_column > MaxUpgrade()) {
									upgrade_column = 1;
									upgrade_select += 5;
									if (upgrade_select > 9) { upgrade_select-=10;}
								}

								SelectUpgrade ();
							}
						}else if(PressedLeft()){

							if (menu_selection == (MAX_UPGRADES * 5 + 1)) {
								if (ui_manager [2].ui_element [menu_ui [0]].unlocked) {
									menu_selection = MAX_UPGRADES * 5;
									WipeSelectUpgrade ();
								}
							} else if (menu_selection == (MAX_UPGRADES * 5)) {
								menu_selection = MAX_UPGRADES * 5 + 1;
								WipeSelectUpgrade ();
							} else if (menu_selection < MAX_UPGRADES * 5) {

								upgrade_column--;

								// Moving below level 1 wraps to level 4 on the same row of the
								// other block, so the keyboard never lands on column 0, which only
								// the mouse can reach. For example, upgrade 7 at column 1 goes to
								// upgrade 2 at column 4.
								if (upgrade_column < 1) {
									upgrade_column = MaxUpgrade();
									upgrade_select += 5;
									if (upgrade_select > 9) { upgrade_select-=10;}
								}

								SelectUpgrade ();
							}
						}

						// check which menu item user selected
						for(int i = 0; i < 3; i++){
							if(menu_selection == i+MAX_UPGRADES*5) ui_manager [2].ui_element[menu_ui[i]].flash = true;
							else ui_manager [2].ui_element[menu_ui[i]].flash = false;
						}

						// Back moves the selection onto Done and then falls into the Enter
						// handling below, so Back acts exactly like pressing Done.
						if(PressedBack()){
							menu_selection = MAX_UPGRADES*5 + 1;
							upgrade_column = -1;
							upgrade_select = -1;
						}

						if(PressedEnter() || PressedBack()){

							// The upgrade and column are taken again from menu_selection, because
							// mouse hover may have set only that. The purchase sound plays only if
							// the level really changed.
							if(menu_selection < MAX_UPGRADES*5){
								upgrade_select = menu_selection/5;
								upgrade_column = menu_selection%5;
								Player p = player_manager.player[0];
								int old = p.upgrade[upgrade_select];
								SetUpgradeValue(upgrade_select, upgrade_column, true);
								if(old != p.upgrade[upgrade_select]){
									audio.PlayCueUI(34);
								}
							} else if(menu_selection == MAX_UPGRADES*5) {
								audio.PlayCueUI(35);
								// Autofill leaves the shop open and raises anim_state3 on the shop
								// panel before spending the points.
								ui_manager [2].ui_element[ui_player_shop].anim_state3 = 1f;
								UpgradeFill(player_manager.player[0]);
							} else if(menu_selection == (MAX_UPGRADES*5 + 1)){
								// Leaving with more than 5 points unspent opens a confirmation
								// screen instead. The early break skips the refresh code below,
								// because menu_ui[0] and [1] now refer to the new dialog's
								// elements.
								if(NeedToUpgrade()){
									pause_state = 3;
									ui_manager [2].ui_element[menu_ui[1]].flash = true;
									ui_manager [2].DestroyAll();
									position.y -= 120f;
									ui_manager [2].CreateUIElement(position, 7500, UIElementType.SMALL_POPUP, "MORE THAN 5 UPGRADE POINTS REMAINING");
									position.y += 120f;
									menu_ui[0] = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MEDIUM_MENU_ITEM, "AUTOFILL");
									menu_rect[0] = RectButtonLarge(position);
									position.y += 120f;
									menu_ui[1]   = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MEDIUM_MENU_ITEM, "BACK");
									menu_rect[1] = RectButtonLarge(position);
									pause_selection = 0;
									HighlightSelection(2, 2, pause_selection);
									audio.PlayCueUI(35);
									break;
								} else {
									audio.PlayCueUI(35);
									ui_manager [2].ui_element[ui_player_shop].anim_state3 = 1f;
									ui_manager [2].ui_element[menu_ui[1]].flash = true;
									pause_state = 2;
								}
							} else if(menu_selection == (MAX_UPGRADES*5 + 2)){
								ui_manager [2].ui_element[menu_ui[2]].flash = true;
								pause_state = 4;
								audio.PlayCueUI(35);
							}
						}

						// check victory
						if(!NeedToUpgrade()){
							ui_manager [2].ui_element[menu_ui[1]].special = false;
						} else {
							ui_manager [2].ui_element[menu_ui[1]].special = false;
						}

						// check if autofill is needed
						if(NeedToUpgrade()){
							// Keeps the Autofill button's availability in step with the player's
							// unspent points as they change.
							ui_manager [2].ui_element[menu_ui[0]].unlocked = true;
						} else {
							ui_manager [2].ui_element[menu_ui[0]].unlocked = false;
						}
					}
				break;

				case 2:
					// delete ui elements
					ui_manager[2].DestroyType(UIElementType.UPGRADE_PLAYER);
					ui_manager[2].DestroyType(UIElementType.MENU_ITEM);

					// close shop
					pause_shop = false;
					pause_state = 0;
					pause_timer = 0;
					paused = false;
					// Runs on leaving the shop, after any upgrade changes have been made.
					player_manager.SetHealth();
				break;

				case 3:
					// check autofill / back
					if(UpdatePauseSelection(2, 2)){
						HighlightSelection(2, 2, pause_selection);
						audio.PlayCueUI(33);
					}

					// back
					if(PressedBack()){
						pause_selection = 1;
					}

					if(PressedEnter() || PressedBack()){
						HighlightSelection(2, 2, pause_selection);
						switch(pause_selection){

							// autofill
							case 0:
								UpgradeFill(player_manager.player[0]);
								audio.PlayCueUI(35);
								pause_state = 2;
								ui_manager [2].DestroyAll();
								break;

							// back
							case 1:
								audio.PlayCueUI(35);
								// Returning to state 0 rebuilds the full shop, because DestroyAll
								// removed it.
								pause_state = 0;
								ui_manager [2].DestroyAll();
								break;
						}
					}

					break;

				case 4:

					ui_manager [2].DestroyAll();

					// The title's third string is refreshed with the current point total in case
					// 5.
					position.y -= OO_RIGHT;
					menu_ui[6] = ui_manager [2].CreateUIElement(position, 7500, UIElementType.SCREEN_TITLE, "GET MORE UPGRADE POINTS", string.Empty, "CURRENT - 10");
					position.y += 90;
					ui_subheader = ui_manager [2].CreateUIElement(position, 7500, UIElementType.SMALL_POPUP, "TEMPORARY - EXPIRE ON DEATH");
					// Shows 0 here; case 5 rewrites it as temp_upgrade_value*5 out of 15 each
					// frame.
					ui_manager [2].ui_element [ui_subheader].display_string2 = "0/" + 15 + " TEMPORARY UPGRADE POINTS";

					position.y += 85f;

					position.x = SCREEN_CENTER.x - BUYVP_OFFSET1;
					// Each temporary tier is a text label plus a price button; the button's index
					// 0–2 matches the tier passed to GetTempUpgradeCost minus one.
					ui_bonus_up1   = ui_manager[2].CreateUIElement(position, 7000, UIElementType.HIDDEN_TEXT_BUTTON, "+" + 5 + " TOTAL UPGRADE POINTS");
					ui_manager[2].ui_element[ui_bonus_up1].special = true;
					position.x += BUYVP_OFFSET2;
					menu_ui[0]   = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_ITEM, ConvertToScore(GetTempUpgradeCost(1)));
					ui_manager[2].ui_element[menu_ui[0]].special2 = 1;
					menu_rect[0] = RectButtonSmall(position);

					position.y += MENU_SPACING_SMALL;
					position.x = SCREEN_CENTER.x - BUYVP_OFFSET1;
					ui_bonus_up2   = ui_manager[2].CreateUIElement(position, 7000, UIElementType.HIDDEN_TEXT_BUTTON, "+" + 10 + " TOTAL UPGRADE POINTS");
					ui_manager[2].ui_element[ui_bonus_up2].special = true;
					position.x += BUYVP_OFFSET2;
					menu_ui[1]   = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_ITEM, ConvertToScore(GetTempUpgradeCost(2)));
					ui_manager[2].ui_element[menu_ui[1]].special2 = 1;
					menu_rect[1] = RectButtonSmall(position);

					position.y += MENU_SPACING_SMALL;
					position.x = SCREEN_CENTER.x - BUYVP_OFFSET1;
					ui_bonus_up3   = ui_manager[2].CreateUIElement(position, 7000, UIElementType.HIDDEN_TEXT_BUTTON, "+" + 15 + " TOTAL UPGRADE POINTS");
					ui_manager[2].ui_element[ui_bonus_up3].special = true;
					position.x += BUYVP_OFFSET2;
					menu_ui[2]   = ui_manager[2].CreateUIElement(position, 7500, UIElementType.MENU_ITEM, ConvertToScore(GetTempUpgradeCost(3)));
					ui_manager[2].ui_element[menu_ui[2]].special2 = 1;
					menu_rect[2] = RectButtonSmall(position);

					position.x = SCREEN_CENTER.x;
					position.y += MENU_SPACING_SMALL;
					ui_manager [2].CreateUIElement(position, 7500, UIElementType.SMALL_POPUP, "PERMANENT UNLOCK");
					position.y += 60f;
					menu_ui[3]   = ui_manager[2].CreateUIElement(position, 7000, UIElementType.UNLOCK, unlocks.unlock_name[7], ConvertToScore(unlocks.unlock_vp[7]));
					// The permanent unlock can be picked only while unlock 7 is not yet complete.
					ui_manager [2].ui_element [menu_ui [3]].unlocked = !unlocks.unlock_complete[7];
					menu_rect[3] = RectButtonSmall(position);

					position.y += MENU_SPACING_LARGE;
					position.x = SCREEN_CENTER.x;
					menu_ui[4]   = ui_manager[2].CreateUIElement(position, 7000, UIElementType.MEDIUM_MENU_ITEM, "BACK");
					menu_rect[4] = RectButtonLarge(position);

					// temp_upgrade_value counts owned tiers (0–3), so tier k is locked once the
					// count exceeds k-1.
					if (temp_upgrade_value > 0) {
						ui_manager [2].ui_element [menu_ui [0]].unlocked = false;
						ui_manager [2].ui_element [ui_bonus_up1].unlocked = false;
					}
					if (temp_upgrade_value > 1) {
						ui_manager [2].ui_element [menu_ui [1]].unlocked = false;
						ui_manager [2].ui_element [ui_bonus_up2].unlocked = false;
					}
					if (temp_upgrade_value > 2) {
						ui_manager [2].ui_element [menu_ui [2]].unlocked = false;
						ui_manager [2].ui_element [ui_bonus_up3].unlocked = false;
					}

					// for selection purposes
					grid_select[0 * grid_max_columns + 0] = 3; grid_select[0 * grid_max_columns + 1] = 3; grid_select[0 * grid_max_columns + 3] = 0;			// temp +5
					// For each of rows 0–4, cells 0 and 1 are set to 3 and cell 3 holds the
					// selection index (0–4) that case 5's switch acts on.
					grid_select[1 * grid_max_columns + 0] = 3; grid_select[1 * grid_max_columns + 1] = 3; grid_select[1 * grid_max_columns + 3] = 1;			// temp +10
					grid_select[2 * grid_max_columns + 0] = 3; grid_select[2 * grid_max_columns + 1] = 3; grid_select[2 * grid_max_columns + 3] = 2;			// temp +15
					grid_select[3 * grid_max_columns + 0] = 3; grid_select[3 * grid_max_columns + 1] = 3; grid_select[3 * grid_max_columns + 3] = 3;			// permanent unlock
					grid_select[4 * grid_max_columns + 0] = 3; grid_select[4 * grid_max_columns + 1] = 3; grid_select[4 * grid_max_columns + 3] = 4;			// back
					grid_rows = 5;
					pause_selection = 4;

					// Starts on Back (4) and steps down until SelectionUnlocked accepts an entry,
					// so the cursor never opens on a locked or bought tier.
					SetGridSelect(pause_selection);
					do{	GridSelectDown();
					} while(!SelectionUnlocked(2, GridSelection()));
					pause_selection = GridSelection();
					HighlightSelection(6, 2, pause_selection);
					pause_state = 5;
				break;

				case 5:

					overlay_victory_pulse = 1f;

					if(UpdatePauseSelectionGrid(5, 2)){
						HighlightSelection(5, 2, pause_selection);
						audio.PlayCueUI(33);
					}

					// back
					if(PressedBack()){
						// Back forces the Back entry, and the Enter branch below then returns to
						// the main shop.
						pause_selection = 4;
					}


					if(PressedEnter() || PressedBack()){
						HighlightSelection(5, 2, pause_selection);
						switch(pause_selection){

							case 0:
								// Each tier's cost is cumulative from GetTempUpgradeCost, and
								// TryToUnlock switches to the confirm (6) or not-enough (7)
								// screen.
								TryToUnlock(GetTempUpgradeCost(1), "+" + 5 + " TOTAL UPGRADE POINTS", "TEMPORARY - EXPIRES ON DEATH");
								audio.PlayCueUI(35);
								break;

							case 1:
								TryToUnlock(GetTempUpgradeCost(2), "+" + 10 + " TOTAL UPGRADE POINTS", "TEMPORARY - EXPIRES ON DEATH");
								audio.PlayCueUI(35);
								break;

							case 2:
								TryToUnlock(GetTempUpgradeCost(3), "+" + 15 + " TOTAL UPGRADE POINTS", "TEMPORARY - EXPIRES ON DEATH");
								audio.PlayCueUI(35);
								break;

							case 3:
								TryToUnlock(unlocks.unlock_vp[7], unlocks.unlock_name[7], unlocks.unlock_desc[7]);
								audio.PlayCueUI(35);
								break;

							case 4:
								audio.PlayCueUI(35);
								pause_state = 0;
								ui_manager [2].DestroyAll();
								break;
						}
					}

					// TryToUnlock and the Back entry both destroy this screen and change state, so
					// the refresh below only runs while this screen's handles are still live.
					if (pause_state == 5) {
						if (temp_upgrade_value > 0) {
							ui_manager [2].ui_element [menu_ui [0]].unlocked = false;
							ui_manager [2].ui_element [ui_bonus_up1].unlocked = false;
						}
						if (temp_upgrade_value > 1) {
							ui_manager [2].ui_element [menu_ui [1]].unlocked = false;
							ui_manager [2].ui_element [ui_bonus_up2].unlocked = false;
						}
						if (temp_upgrade_value > 2) {
							ui_manager [2].ui_element [menu_ui [2]].unlocked = false;
							ui_manager [2].ui_element [ui_bonus_up3].unlocked = false;
						}
						
						// For example, with two tiers owned this reads "10/15", and the first two
						// price buttons show ACTIVE.
						ui_manager [2].ui_element [ui_subheader].display_string2 = temp_upgrade_value * 5 + "/" + 15 + " TEMPORARY UPGRADE POINTS";
						ui_manager [2].ui_element [menu_ui [0]].display_string = temp_upgrade_value > 0 ? "ACTIVE" : ConvertToScore(GetTempUpgradeCost(1));
						ui_manager [2].ui_element [menu_ui [1]].display_string = temp_upgrade_value > 1 ? "ACTIVE" : ConvertToScore(GetTempUpgradeCost(2));
						ui_manager [2].ui_element [menu_ui [2]].display_string = temp_upgrade_value > 2 ? "ACTIVE" : ConvertToScore(GetTempUpgradeCost(3));

						ui_manager [2].ui_element [menu_ui [3]].unlocked = !unlocks.unlock_complete[7];


						ui_manager [2].ui_element [menu_ui [6]].display_string3 = "CURRENT - " + GetUpgradePoints();
					}
				break;

				case 6:

					overlay_victory_pulse = 1.5f;

					// check unlock / back
					if(UpdatePauseSelection(2, 2)){
						HighlightSelection(2, 2, pause_selection);
						audio.PlayCueUI(33);
					}

					// back
					if(PressedBack()){
						pause_selection = 1;
					}

					if(PressedEnter() || PressedBack()){
						HighlightSelection(2, 2, pause_selection);
						switch(pause_selection){

							// confirm unlock
							case 0:
								// unlock_selection is the entry from case 5, saved by TryToUnlock:
								// 0–2 are temporary tiers and 3 is the permanent unlock.
								audio.PlayCueUI(23);

								switch (unlock_selection) {
									case 0:
									case 1:
									case 2:
										// Buying a tier also grants every lower tier not yet
										// owned. For example, with temp_upgrade_value 1, choosing
										// tier 3 adds (3-1)*5 = 10 points and charges 200+300 =
										// 500.
										player_manager.player [0].upgrade_points += (unlock_selection+1 - temp_upgrade_value) * 5;
										victory_points -= GetTempUpgradeCost (unlock_selection + 1);
										temp_upgrade_value = unlock_selection + 1;
										break;
									case 3:
										victory_points -= unlocks.unlock_vp[7];
										unlocks.unlock_complete [7] = true;
										unlocks.NewUnlock (7);
										break;
								}
								// Both confirm and back return to state 4, which rebuilds the
								// get-more screen with fresh lock states.
								pause_state = 4;
								ui_manager[2].DestroyAll();
								break;

							// back
							case 1:
								audio.PlayCueUI(35);
								pause_state = 4;
								ui_manager[2].DestroyAll();
								break;
						}
					}

					break;

				case 7:

					// check ok
					if(UpdatePauseSelection(1, 2)){
						HighlightSelection(1, 2, pause_selection);
						audio.PlayCueUI(33);
					}

					// back
					if(PressedBack()){
						// The dialog has one item, so Back and Enter both take the OK path back to
						// state 4.
						pause_selection = 0;
					}

					if(PressedEnter() || PressedBack()){
						HighlightSelection(1, 2, pause_selection);
						if(pause_selection == 0){
							audio.PlayCueUI(35);
							pause_state = 4;
							ui_manager[2].DestroyAll();
						}
					}

				break;
			}


			// All three UI managers update every frame in every state, including frames where
			// nothing was built.
			ui_manager [0].Update (true);
			ui_manager [1].Update (true);
			ui_manager [2].Update (true);
		}



		//////////////
		// UPGRADES //
		//////////////
		public void SelectUpgrade(){
			// A negative column means no cell was chosen, as after WipeSelectUpgrade. The cursor
			// then lands on that upgrade's current level, at least 1; for example, upgrade 6 at
			// level 0 gives menu_selection 1 + 30 = 31.
			if(upgrade_column < 0)
				upgrade_column = Mathf.Max(1, player_manager.player[0].upgrade[upgrade_select]);
			menu_selection = upgrade_column + upgrade_select*5;
		}

		/// <summary>
		/// Only marks that no upgrade cell is selected; callers set menu_selection to the button
		/// themselves.
		/// </summary>
		public void WipeSelectUpgrade(){
			upgrade_select = -1;
			upgrade_column = -1;
		}

		/// <summary>
		/// Both branches clear the screen and build a dialog. The affordable branch records
		/// pause_selection in unlock_selection so that case 6 knows what is being bought.
		/// </summary>
		public void TryToUnlock(long vp, string name, string desc){
			if(vp <= victory_points){
				unlock_selection = pause_selection;
				ui_manager [2].DestroyAll();

				Vector2 position = SCREEN_CENTER - Vector2.up*240f;
				ui_manager[2].CreateUIElement(position, 8000, UIElementType.SCREEN_TITLE, name, string.Empty, ConvertToScore(vp) + " VICTORY POINTS");
				position.y += MENU_SPACING_LARGE;
				ui_manager[2].CreateUIElement(position, 7000, UIElementType.SMALL_POPUP, desc);
				position.y += MENU_SPACING_LARGE;
				menu_ui[0]   = ui_manager[2].CreateUIElement(position, 8000, UIElementType.MEDIUM_MENU_ITEM, "UNLOCK");
				menu_rect[0] = RectButtonSmall(position);

				position.y += MENU_SPACING_LARGE;
				menu_ui[1]   = ui_manager[2].CreateUIElement(position, 8000, UIElementType.MEDIUM_MENU_ITEM, "BACK");
				menu_rect[1] = RectButtonSmall(position);

				pause_state = 6;
				pause_selection = 0;
				HighlightSelection(2, 2, pause_selection);
			} else {
				ui_manager [2].DestroyAll();

				Vector2 position = SCREEN_CENTER - Vector2.up*240f;
				ui_manager[2].CreateUIElement(position, 8000, UIElementType.SCREEN_TITLE, name, string.Empty, ConvertToScore(vp) + " VICTORY POINTS");
				position.y += MENU_SPACING_LARGE;
				ui_manager[2].CreateUIElement(position, 7000, UIElementType.SMALL_POPUP, desc);

				position.y += 160;
				ui_manager[2].CreateUIElement(position, 7000, UIElementType.SMALL_POPUP, "NOT ENOUGH VICTORY POINTS TO UNLOCK");

				position.y += MENU_SPACING_LARGE;
				menu_ui[0]   = ui_manager[2].CreateUIElement(position, 8000, UIElementType.MEDIUM_MENU_ITEM, "BACK");
				menu_rect[0] = RectButtonSmall(position);

				pause_state = 7;
				pause_selection = 0;
				HighlightSelection(1, 2, pause_selection);
			}
		}

		/// <summary>
		/// Adds the price of every tier above those already owned, up to upgrade_value. For
		/// example, owning none and asking for tier 3 costs 100+200+300 = 600, owning 2 costs 300,
		/// and a tier already owned costs 0.
		/// </summary>
		public int GetTempUpgradeCost(int upgrade_value){
			int value = 0;
			if(temp_upgrade_value < 1 && upgrade_value >= 1) value += 100;
			if(temp_upgrade_value < 2 && upgrade_value >= 2) value += 200;
			if(temp_upgrade_value < 3 && upgrade_value >= 3) value += 300;
			return value;
		}

		/// <summary>
		/// Raises the lowest levels first, one pass per level. Pass j tries to add to every upgrade
		/// sitting at level j, then stops unless all upgrades ended above j. Points are checked
		/// only at the start of a pass, and whether each add succeeds is left to UpgradeAdd.
		/// </summary>
		public void UpgradeFill(Player p){

			for(int j = 0; j < MaxUpgrade(); j++){
				if(p.upgrade_points > 0){
					int num_filled = 0;
					for(int i = 0; i < MAX_UPGRADES; i ++){
						if(p.upgrade[i] ==  j){
							p.UpgradeAdd(i);
						}

						if(p.upgrade[i] > j)
							num_filled++;
					}

					if(num_filled < MAX_UPGRADES)
						return;							// break out...
				}
			}

		}

		/// <summary>
		/// Steps the level one point at a time toward col, recursing with toggle false so reaching
		/// col does not toggle. Picking the current level with toggle true removes one point, so
		/// level 3 clicked at column 3 becomes 2. Recursion stops when an add or remove fails.
		/// </summary>
		public void SetUpgradeValue(int u, int col, bool toggle){
			Player p = player_manager.player [0];
			if (p.upgrade [u] > col) {
				if (p.UpgradeRemove (u)){
					SetUpgradeValue (u, col, false);
				}
			} else if (p.upgrade [u] < col) {
				if (p.UpgradeAdd (u)){
					SetUpgradeValue (u, col, false);
				}
			} else if (toggle) {
				p.UpgradeRemove (u);
			}
		}

		/// <summary>
		/// Thin wrappers that take a player index; the shop code above uses player 0 directly.
		/// </summary>
		public bool AddUpgradePoint(int p, int u){
			return(player_manager.player [p].UpgradeAdd (u));
		}

		public bool RemoveUpgradePoint(int p, int u){
			return(player_manager.player [p].UpgradeRemove (u));
		}		

		/// <summary>
		/// Matches the four level columns (1–4) each upgrade row has in the grid.
		/// </summary>
		public int MaxUpgrade(){
			return 4;
		}

		public bool NeedToUpgrade(){

			// True only with more than 5 unspent points and under 110 spent. For example, 6
			// unspent and 50 spent gives true, while 5 unspent gives false.
			if(player_manager.player[0].upgrade_points > 5){
				if(player_manager.player[0].UpgradeSpent() < 110){
					return true;
				}
				else return false;
			}
			else return false;
		}

		/// <summary>
		/// Records the best wave reached per mode, tracked separately for hyper mode. When the
		/// record rises and the converted wave is exactly 1, 11 or 21, a popup announces that start
		/// point for 2.5 seconds.
		/// </summary>
		public void UnlockWaveStart(){

			// see if we unlocked any new wave start selections
			int before_num;
			int after_num;
			int popup = -1;
			Vector2 position = SCREEN_CENTER;
			int mode_num = GetModeNum();
			if(hyper_mode){
				before_num = stats[mode_num].high_wave_hyper;
				stats[mode_num].high_wave_hyper = Mathf.Max(stats[mode_num].high_wave_hyper, wave_num);
				after_num = stats[mode_num].high_wave_hyper;
			} else {
				before_num = stats[mode_num].high_wave;
				stats[mode_num].high_wave  = Mathf.Max(stats[mode_num].high_wave, wave_num);
				after_num = stats[mode_num].high_wave;
			}

			// Only a new record can show a popup; any other converted value leaves popup at -1 and
			// no timer is set.
			if(before_num != after_num){
				switch(GetWaveNumConverted(after_num))
				{
				case 1:
					popup = ui_manager[1].CreateUIElement(position, 7000, UIElementType.MEDIUM_POPUP, "WAVE 1 START UNLOCKED", GetWorldName(wave_num));
					break;
				case 11:
					popup = ui_manager[1].CreateUIElement(position, 7000, UIElementType.MEDIUM_POPUP, "WAVE 11 START UNLOCKED", GetWorldName(wave_num));
					break;
				case 21:
					popup = ui_manager[1].CreateUIElement(position, 7000, UIElementType.MEDIUM_POPUP, "WAVE 21 START UNLOCKED", GetWorldName(wave_num));
					break;
				}


			}
			if(popup > -1) ui_manager[1].ui_element[popup].death_timer = 2.5f;
		}
	}
}
