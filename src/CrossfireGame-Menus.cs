/*
 * Runs the in-game pause and game-over menus, classifies waves by number, sets the menu background
 * colors and starfield, and loads, saves and wipes per-profile records through the PreviewLabs
 * PlayerPrefs store. Both menus are per-call state machines on the shared pause_state,
 * pause_selection and pause_timer fields. They build their items on ui_manager[2] and index them
 * through menu_ui and menu_rect. Leaving either menu for the main menu goes through GoToMenu,
 * which resets pause_state and sets next_game_state. InitializeGlobals must run before LoadStats,
 * because it creates the stats, achievements and unlocks objects that LoadStats fills, and
 * SaveStats writes exactly the keys LoadStats reads.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

namespace Crossfire
{
    public partial class CrossfireGame
    {
        /// <summary>
        /// Advances the pause menu by one step per call, adding FRAMETIME_ACTUAL to pause_timer
        /// each time. State 0 builds the menu, 1 restarts the timer, 2 handles input, 3 is the quit
        /// confirmation, and 4 banks the score and leaves for the main menu. All three UI managers
        /// are updated at the end, whatever the state.
        /// </summary>
        public void PauseMenu()
        {
            Vector2 pos= SCREEN_CENTER;
            pause_timer+=FRAMETIME_ACTUAL;

            switch(pause_state)
            {
                case 0:
                    // With pause_hide set, no items are created, but the state still advances to 1
                    // and then 2.
                    if(pause_hide==false)
                    {
                        overlay_victory_pulse= 1.5f;
                        // pos.y is first lowered by 220 from the screen center and then raised for
                        // each following item, so the title, RESUME, OPTIONS, UNLOCKS and QUIT are
                        // stacked in that order.
                        pos-=Vector2.up*220.0f;
                        int ui_id= ui_manager[2].CreateUIElement(pos, 7000, UIElementType.SCREEN_TITLE, "PAUSED");
                        ui_manager[2].ui_element[ui_id].display_string2=GetWorldName(wave_num)+" - WAVE "+GetWaveNumName(wave_num);
                        player_manager.SaveHealth();

                        pos.y+=110.0f;
                        menu_ui[0]= ui_manager[2].CreateUIElement(pos, 7000, UIElementType.MEDIUM_MENU_ITEM, "RESUME");
                        // Each item gets a hit box that matches its size, RectButtonLarge for the
                        // medium RESUME entry and RectButtonSmall for the others, stored at the
                        // same index as its menu_ui entry.
                        menu_rect[0]= RectButtonLarge(pos);

                        pos.y+= BORDERS_THICK;
                        menu_ui[1]= ui_manager[2].CreateUIElement(pos, 7000, UIElementType.MENU_ITEM, "OPTIONS");
                        menu_rect[1]= RectButtonSmall(pos);

                        pos.y+=MENU_SPACING_SMALL;
                        menu_ui[2]= ui_manager[2].CreateUIElement(pos, 7000, UIElementType.MENU_ITEM, "UNLOCKS");
                        menu_rect[2]= RectButtonSmall(pos);

                        pos.y+=MENU_SPACING_SMALL;
                        menu_ui[3]= ui_manager[2].CreateUIElement(pos, 7000, UIElementType.MENU_ITEM, "QUIT");
                        menu_rect[3]= RectButtonSmall(pos);

                        // Selection starts on RESUME; the 4 passed to HighlightSelection is the
                        // number of items built above.
                        pause_selection= 0;
                        HighlightSelection(4, 2, pause_selection);
                    }

                    pause_state= 1;
                break;

                case 1:
                    // State 1 lasts one call and zeroes pause_timer, so input is ignored for the
                    // first 0.5 of timer after the menu is built.
                    pause_state= 2;
                    pause_timer= 0.0f;
                break;

                case 2:
                    if(pause_timer > 0.5f)
                    {
                        if(UpdatePauseSelection(4, 2))
                        {
                            HighlightSelection(4, 2, pause_selection);
                            audio.PlayCueUI(33);
                        }

                        // Back is treated as choosing RESUME: the selection is forced to 0 before
                        // the shared Enter-or-Back branch below, so Back always unpauses from this
                        // screen.
                        if(PressedBack())
                            pause_selection=0;

                        if((PressedEnter()) || (PressedBack()))
                        {
                            HighlightSelection(4, 2, pause_selection);
                            switch(pause_selection)
                            {
                                case 0:// Resume
                                    audio.PlayCueUI(35);
                                    // Clearing pause_state and paused means the next pause starts
                                    // again from state 0 and rebuilds the menu.
                                    pause_state= 0;
                                    paused= false;
                                    ui_manager[2].DestroyAll();
                                break;

                                case 1:// Options
                                    // Options and Unlocks both hand control to another game state
                                    // with ingame_options set; old_sub_state is recorded before
                                    // sub_state is zeroed, so the gameplay sub-state is kept while
                                    // the target state runs its own sequence from 0.
                                    ingame_options= true;
                                    ui_manager[2].DestroyAll();
                                    audio.PlayCueUI(35);
                                    next_game_state= GameState.GS_OPTIONS;
                                    old_sub_state=sub_state;
                                    sub_state= 0;
                                break;

                                case 2:// Unlocks
                                    ingame_options= true;
                                    ui_manager[2].DestroyAll();

                                    audio.PlayCueUI(35);
                                    next_game_state= GameState.GS_UNLOCKS;
                                    old_sub_state=sub_state;
                                    sub_state= 0;
                                break;

                                case 3:// Quit
                                    pause_state= 3;
                                    ui_manager[2].DestroyAll();
                                    // pos is still SCREEN_CENTER here, since only state 0 moved
                                    // it. The popup therefore sits one MENU_SPACING_LARGE before
                                    // the center, YES sits at the center and NO one spacing past
                                    // it.
                                    pos.y-= MENU_SPACING_LARGE;
                                    ui_manager[2].CreateUIElement(
                                        pos, 7500, UIElementType.SMALL_POPUP, "CONFIRM QUIT");

                                    pos.y+= MENU_SPACING_LARGE;
                                    menu_ui[0]= ui_manager[2].CreateUIElement(
                                        pos, 7500, UIElementType.MEDIUM_MENU_ITEM, "YES");
                                    menu_rect[0]= RectButtonLarge(pos);

                                    pos.y+=MENU_SPACING_LARGE;
                                    menu_ui[1]= ui_manager[2].CreateUIElement(
                                        pos, 7500, UIElementType.MEDIUM_MENU_ITEM, "NO");
                                    menu_rect[1]= RectButtonLarge(pos);

                                    // The confirmation defaults to NO (index 1) and reuses menu_ui
                                    // and menu_rect slots 0 and 1.
                                    pause_selection= 1;
                                    HighlightSelection(2, 2, pause_selection);
                                    audio.PlayCueUI(35);
                                break;
                            }
                        }
                    }
                break;

                case 3:// Are you sure you want to quit?
                    // Unlike state 2, this state has no timer delay, and input applies to the
                    // two-item YES/NO list.
                    if(UpdatePauseSelection(2, 2))
                    {
                        HighlightSelection(2, 2, pause_selection);
                        audio.PlayCueUI(33);
                    }

                    // Back means NO here, forcing selection 1 before the shared Enter-or-Back
                    // branch.
                    if(PressedBack())
                        pause_selection=1;

                    if((PressedEnter()) || (PressedBack()))
                    {
                        HighlightSelection(2, 2, pause_selection);
                        switch(pause_selection)
                        {
                            case 0:// Return To Main menu
                                audio.PlayCueUI(35);
                                pause_state= 4;
                            break;

                            case 1:// No, don't quit
                                audio.PlayCueUI(35);
                                // Choosing NO returns to state 0, which rebuilds the full pause
                                // menu on the next call; paused stays true throughout.
                                pause_state= 0;
                                ui_manager[2].DestroyAll();
                            break;
                        }
                    }

                break;

                case 4:
                    // Quitting adds the pending score_bonus to the score without a bonus, updates
                    // the chapter record for the current mode and records achievements before
                    // SaveStats, so the stored profile includes this run.
                    AddScoreNoBonus(score_bonus);
                    score_bonus=0;

                    ChapterScoreUpdate(GetModeNum(wave_num), score_chapter, false);

                    achievements.AchieveVariety(14, 0);
                    achievements.AchieveMax(U_BASE, score_total);

                    AddToLifetimeScore();
                    SaveStats();
                    // GoToMenu zeroes pause_state, so this state runs only once.
                    GoToMenu();
                    overlay_victory_pulse= 1.5f;
                break;
            }

            // These updates run in every state, including the call that destroyed the elements of
            // ui_manager[2].
            ui_manager[0].Update(true);
            ui_manager[1].Update(true);
            ui_manager[2].Update(true);
        }
        /// <summary>
        /// Runs the game-over screen as a state machine like PauseMenu, but with three items, no
        /// confirmation state and no UI manager updates of its own. overlay_victory_pulse is set on
        /// every call, not only when the menu is built.
        /// </summary>
        public void DeathMenu()
        {
            overlay_victory_pulse= 1.5f;
            Vector2 pos= SCREEN_CENTER;
            pause_timer+=FRAMETIME_ACTUAL;

            switch(pause_state)
            {
                case 0:
                    // The title is offset by OO_RIGHT from the center. The final score, the
                    // chapter score and the three items then follow at fixed pos.y steps of 110,
                    // 130 and 110, with MENU_SPACING_LARGE between the items.
                    pos-=Vector2.up*OO_RIGHT;
                    int ui_id= ui_manager[2].CreateUIElement(
                        pos, 7000, UIElementType.SCREEN_TITLE, "GAME OVER");

                    pos.y+=110.0f;
                    ui_id= ui_manager[2].CreateUIElement(pos, 7000, UIElementType.BIG_POPUP, ConvertToScore(score_total));
                    ui_manager[2].ui_element[ui_id].display_string3="FINAL SCORE";
                    // The best score shown matches the difficulty played: high_score_dark in hyper
                    // mode, high_score_normal otherwise.
                    ui_manager[2].ui_element[ui_id].display_string2=
                        "BEST - "+ConvertToScore((hyper_mode)?high_score_dark:high_score_normal);

                    pos.y+=130.0f;
                    ui_id= ui_manager[2].CreateUIElement(pos, 7000, UIElementType.MEDIUM_POPUP, ConvertToScore(score_chapter));
                    ui_manager[2].ui_element[ui_id].display_string2=GetWorldName(wave_num)+" SCORE";
                    // The chapter best comes from the stats entry for the current mode, using its
                    // hyper or normal record according to hyper_mode.
                    ui_manager[2].ui_element[ui_id].display_string3=
                        "BEST - "+ConvertToScore((hyper_mode)?stats[GetModeNum(wave_num)].high_score_hyper:stats[GetModeNum(wave_num)].high_score);
                    player_manager.SaveHealth();

                    pos.y+=110.0f;
                    menu_ui[0]= ui_manager[2].CreateUIElement(pos, 7000, UIElementType.MEDIUM_MENU_ITEM, "CONTINUE");
                    menu_rect[0]= RectButtonLarge(pos);
                    pos.y+=MENU_SPACING_LARGE;

                    menu_ui[1]= ui_manager[2].CreateUIElement(pos, 7000, UIElementType.MEDIUM_MENU_ITEM, "RECONFIGURE");
                    menu_rect[1]= RectButtonLarge(pos);
                    pos.y+=MENU_SPACING_LARGE;

                    menu_ui[2]= ui_manager[2].CreateUIElement(pos, 7000, UIElementType.MEDIUM_MENU_ITEM, "QUIT");
                    menu_rect[2]= RectButtonLarge(pos);

                    // CONTINUE is preselected.
                    pause_selection= 0;
                    HighlightSelection(3, 2, pause_selection);

                    pause_state= 1;
                break;

                case 1:// Post Death
                    pause_timer= 0.0f;
                    pause_state= 2;
                break;

                case 2:// Wait for a bit, then start selection
                    if(pause_timer > 0.5f)
                    {
                        if(UpdatePauseSelection(3, 2))
                        {
                            HighlightSelection(3, 2, pause_selection);
                            audio.PlayCueUI(33);
                        }

                        // Back selects QUIT (index 2) here, the reverse of the pause menu, where
                        // Back resumes.
                        if(PressedBack())
                            pause_selection=2;

                        if((PressedEnter()) || (PressedBack()))
                        {
                            HighlightSelection(3, 2, pause_selection);
                            switch(pause_selection)
                            {
                                case 0:
                                    // CONTINUE and RECONFIGURE both first trim upgrades down to
                                    // the available points and then set sub_state to 1. They
                                    // differ only in the re_upgrade flag they leave for later
                                    // code.
                                    FixUpgradeOverage();
                                    re_upgrade=false;
                                    sub_state= 1;
                                    ui_manager[2].DestroyAll();
                                    // Resetting pause_state to 0 lets the next game over rebuild
                                    // this screen from the start.
                                    pause_state= 0;
                                    audio.PlayCueUI(35);
                                break;

                                case 1:
                                    FixUpgradeOverage();
                                    re_upgrade=true;
                                    sub_state= 1;
                                    ui_manager[2].DestroyAll();
                                    pause_state= 0;
                                    audio.PlayCueUI(35);
                                break;

                                case 2:
                                    ui_manager[2].DestroyAll();
                                    // QUIT only moves to state 4, so GoToMenu runs on the next
                                    // call.
                                    pause_state= 4;
                                    audio.PlayCueUI(35);
                                break;
                            }
                        }
                    }
                break;

                case 4:
                    GoToMenu();
                    pause_state= 0;
                break;
            }
        }
        /// <summary>
        /// Lowers upgrade levels until the points spent no longer exceed the points available, then
        /// stores what is left in upgrade_points. The outer loop walks levels 4 down to 1 and the
        /// inner loop walks upgrades from the last index down, so the highest levels are removed
        /// first; an upgrade lowered in one pass can be lowered again in the next. Example: 10
        /// spent with 7 available gives a cost_diff of 3; removing one level whose reported cost is
        /// 5 leaves -2, so upgrade_points becomes 2.
        /// </summary>
        public void FixUpgradeOverage()
        {
            temp_upgrade_value=0;

            Player player= player_manager.player[0];
            int cost_diff= player.UpgradeSpent()-GetUpgradePoints();

            for(int i= 3; i>= 0; i--)
            {
                for(int j= MAX_UPGRADES - 1; j>= 0; j--)
                {
                    // cost_diff > 0 is tested for every upgrade, so removal stops as soon as the
                    // overage is covered, even partway through a level.
                    if((cost_diff>0) && (player.upgrade[j] == i+1))
                    {
                        player.upgrade[j]--;
                        // The cost is taken at index i, one below the level i+1 that the upgrade
                        // held before the decrement.
                        cost_diff-= player.UpgradeCostLevel(j, i);
                    }
                }
            }
            // A negative cost_diff is the leftover refund. If spending never exceeded the points,
            // no level is removed and this is simply the unspent surplus. If the upgrades run out
            // while cost_diff is still positive, the result is negative.
            player.upgrade_points=-cost_diff;
        }
        /// <summary>
        /// Clears ingame_options and the pause flags, requests GS_MAIN_MENU at sub_state 0 and
        /// resets gameplay. Unlike GoToMenu, it leaves tutorial_force and the elements of
        /// ui_manager[1] untouched.
        /// </summary>
        public void ReturnToMenu()
        {
            ingame_options= false;
            ResetUI();

            border_fade_out=true;
            pause_state= 0;
            paused= false;

            next_game_state= GameState.GS_MAIN_MENU;
            sub_state= 0;
            ResetGameplay();
        }
        /// <summary>
        /// Main-menu exit used by both menus above. Before ResetUI it clears tutorial_force and
        /// destroys the elements of ui_manager[1], but it leaves ingame_options as it is.
        /// </summary>
        public void GoToMenu()
        {
            tutorial_force=false;
            ui_manager[1].DestroyAll();
            ResetUI();

            border_fade_out=true;
            pause_state= 0;
            paused= false;

            next_game_state= GameState.GS_MAIN_MENU;
            sub_state= 0;
            ResetGameplay();
        }
        /// <summary>
        /// The overloads without an argument test the current wave_num.
        /// </summary>
        public bool StoryWave()
        {
            return StoryWave(wave_num);
        }
        /// <summary>
        /// True only for waves 1, 61, 101 and 151; any other number, including 0 or a negative one,
        /// gives false.
        /// </summary>
        public bool StoryWave(int wave)
        {
            if((wave == 1)
                ||(wave == 61)
                ||(wave == 101)
                ||(wave == 151))
            {
                return true;
            }

            return false;
        }
        public bool ScoreAttack()
        {
            return ScoreAttack(wave_num);
        }
        /// <summary>
        /// Both bounds are exclusive. Waves 61 to 99 and every wave from 151 up qualify, while
        /// waves 100 to 150 and everything below 61 do not.
        /// </summary>
        public bool ScoreAttack(int wave)
        {
            if(((wave > 60) && (wave < 100))// Speed
                ||(wave > 150))// Time
            {
                return true;
            }
            return false;
        }
        public bool BonusWave()
        {
            return BonusWave(wave_num);
        }
        /// <summary>
        /// Multiples of ten other than the final waves qualify, so 10, 20, 40 and 50 do and 30 and
        /// 60 do not. Wave 0 also passes, since 0 % 10 is 0 and it is not a final wave.
        /// </summary>
        public bool BonusWave(int wave)
        {
            if((wave%10 == 0) && (FinalWave(wave) == false))
                return true;

            return false;
        }
        public bool PowerupWave()
        {
            return PowerupWave(wave_num);
        }
        /// <summary>
        /// Only hyper mode has powerup waves, on numbers ending in 6, such as 6, 16 and 26. Waves
        /// ending in 1 are excluded; in hyper mode those are the UpgradeWave numbers, so the two
        /// never coincide. The else binds to the inner if, and every other path returns false.
        /// </summary>
        public bool PowerupWave(int wave)
        {
            if(hyper_mode)
                if((wave%5 == 1) && (wave%10 != 1))
                    return true;
                else
                    return false;

            return false;
        }
        public bool UpgradeWave()
        {
            return UpgradeWave(wave_num);
        }
        /// <summary>
        /// Hyper mode has an upgrade wave every ten waves (1, 11, 21); normal mode has one every
        /// five (1, 6, 11).
        /// </summary>
        public bool UpgradeWave(int wave)
        {
            if(hyper_mode)
            {
                if(wave%10 == 1)
                    return true;

                return false;
            }
            else
            {
                if(wave%5 == 1)
                    return true;
            }
            return false;
        }
        public bool FinalWave()
        {
            return FinalWave(wave_num);
        }
        /// <summary>
        /// A fixed list of six final waves. All six are multiples of ten, and BonusWave relies on
        /// this list to exclude them.
        /// </summary>
        public bool FinalWave(int wave)
        {
            if((wave == 30)
                ||(wave == 60)
                ||(wave == 90)
                ||(wave == 100)
                ||(wave == 130)
                ||(wave == 160))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Places an orb near the arena center: y within 50 of it, and x within 100 + 200 ×
        /// state_timer of it, so at a state_timer of 0.5 the spread is ±200. The new item's flipped
        /// flag is inverted only when CreateItem returned an index above -1.
        /// </summary>
        public void DropOrb()
        {
            Vector2 orb_pos= Vector2.up*(ARENA_CENTER.y+Random.Range(-50.0f, 50.0f))
                +Vector2.right*(ARENA_CENTER.x+Random.Range(-100.0f+state_timer*-200.0f,
                                        100.0f+state_timer*200.0f));
            int i= item_manager.CreateItem(orb_pos, ItemType.ORB, -1, -1);
            if(i >- 1)
                item_manager.item[i].flipped=!item_manager.item[i].flipped;
        }
        public void BackgroundUpdate()
        {
            camera.Update();
            // The brightness flash decays by 0.5 per unit of FRAMETIME_ACTUAL and is clamped to
            // 0–3. After UpdateUIColors sets it to 1, it fades to 0 over 2 units, and the bloom
            // follows it on every call.
            brightness_overload= Mathf.Max(0.0f, Mathf.Min(3.0f, brightness_overload-FRAMETIME_ACTUAL*0.5f));
            game_manager.bloom.AdjustBloom(brightness_overload);

            alternate_frame= !alternate_frame;

            // While paused, the stars and the pulse freeze, but the camera, the bloom decay and
            // alternate_frame still update.
            if(paused==false)
            {
                StarfieldUpdate();
                // pulse advances by FRAMETIME_MINIMUM and wraps at TWO_PI; pulse_out maps its sine
                // into the range 0–1.
                pulse=(pulse+FRAMETIME_MINIMUM)%TWO_PI;
                pulse_out= 0.5f+0.5f*Mathf.Sin(pulse);
            }
        }
        /// <summary>
        /// Chooses one of six palettes from the current mode number, then derives all UI colors
        /// from it. Modes 0 to 5 map to palettes 3, 0, 5, 2, 1 and 4, and any other mode falls back
        /// to 3. A palette change sets brightness_overload to 1, which BackgroundUpdate then fades
        /// out.
        /// </summary>
        public void UpdateUIColors()
        {
            // The switch below assigns new_color in every case, including default, so this initial
            // value is always replaced.
            int new_color=old_color;

            switch(GetModeNum())
            {
                case 0:
                    new_color=3;
                break;

                case 1:
                    new_color=0;
                break;

                case 2:
                    new_color=5;
                break;

                case 3:
                    new_color=2;
                break;

                case 4:
                    new_color=1;
                break;

                case 5:
                    new_color=4;
                break;

                default:
                    new_color=3;
                break;
            }

            if(new_color!=old_color)
            {
                brightness_overload=1.0f;
                old_color=new_color;
            }

            // bg_saturation_hi is reset to 1 on each call, and only palette 4 lowers it.
            bg_saturation_hi=1.0f;
            switch(new_color)
            {
                case 0:// Red
                    bg_hue=0.0f;
                    bg_hue_hi=0.16f;
                    bg_saturation=1.0f;
                    bg_value=0.9f;
                break;

                case 1:// Orange
                    bg_hue=0.0f;
                    bg_hue_hi=0.55f;
                    bg_saturation=1.0f;
                    bg_value=0.95f;
                break;

                case 2:// Blue
                    bg_hue=0.580f;
                    bg_hue_hi=0.45f;
                    bg_saturation=1.0f;
                    bg_value=0.9f;
                break;

                case 3:
                    bg_hue= 0.67f;
                    bg_hue_hi= 0.83f;
                    bg_saturation=1.0f;
                    bg_value=1.0f;
                break;

                case 4:// Lava field, fiery but low contrast
                    bg_hue= 0.06f;
                    bg_hue_hi= 0.6f;
                    bg_saturation=1.05f;
                    bg_saturation_hi=0.9f;
                    bg_value=0.85f;
                break;

                case 5:
                    bg_hue=0.78f;
                    bg_hue_hi=0.06f;
                    bg_saturation=0.9f;
                    bg_value=0.9f;
                break;
            }
            // Hyper mode overrides the palette with greys: backdrops and outlines get zero
            // saturation and fixed brightness from 0.025 to 0.4, only the highlights keep color,
            // and bloom noise is turned on. bg_saturation is left at 0 afterward.
            if(hyper_mode==true)
            {
                brighten=false;
                bg_saturation=0.0f;

                C_ui_backdrop0= HSBColor.ConvertToColorBrighten(bg_hue, 0.0f, 0.025f, brighten);
                C_ui_backdrop1= HSBColor.ConvertToColorBrighten(bg_hue, 0.0f, 0.12f, brighten);
                C_ui_backdrop2= HSBColor.ConvertToColorBrighten(bg_hue, 0.0f, 0.2f, brighten);

                C_ui_outline1= HSBColor.ConvertToColorBrighten(bg_hue, 0.0f, 0.3f, brighten);
                C_ui_outline2= HSBColor.ConvertToColorBrighten(bg_hue, 0.0f, 0.4f, brighten);

                C_ui_highlight1= HSBColor.ConvertToColorBrighten(bg_hue, 0.85f, 1.0f, brighten);
                C_ui_highlight2= HSBColor.ConvertToColorBrighten(bg_hue, 0.65f, 1.0f, brighten);
                game_manager.bloom.EnableNoise(true);
            }
            else
            {
                // Normal mode scales the palette's saturation and value per layer; with a bg_value
                // of 0.9, backdrop0 gets 0.18, backdrop1 0.36 and outline2 0.81. The highlights
                // use bg_hue_hi instead of bg_hue.
                brighten=true;
                
                C_ui_backdrop0= HSBColor.ConvertToColorBrighten(bg_hue, bg_saturation*1.0f, bg_value*0.2f, brighten);
                C_ui_backdrop1= HSBColor.ConvertToColorBrighten(bg_hue, bg_saturation*1.0f, bg_value*0.4f, brighten);
                C_ui_backdrop2= HSBColor.ConvertToColorBrighten(bg_hue, bg_saturation*0.95f, bg_value*0.55f, brighten);

                C_ui_outline1= HSBColor.ConvertToColorBrighten(bg_hue, bg_saturation*0.825f, bg_value*0.725f, brighten);
                C_ui_outline2= HSBColor.ConvertToColorBrighten(bg_hue, bg_saturation*0.700f, bg_value*0.9f, brighten);

                C_ui_highlight1= HSBColor.ConvertToColorBrighten(bg_hue_hi, 0.75f*bg_saturation_hi, 0.98f, brighten);
                C_ui_highlight2= HSBColor.ConvertToColorBrighten(bg_hue_hi, 0.5f*bg_saturation_hi, 1.0f, brighten);
                game_manager.bloom.EnableNoise(false);
            }
        }
        /// <summary>
        /// Scatters 512 stars evenly across the horizontal range, places them vertically through
        /// StarfieldY and gives each its own speed. star_pos and star_speed must hold at least 512
        /// entries.
        /// </summary>
        public void StarfieldInit()
        {
            for(int i= 0; i < 512; i++)
            {
                star_pos[i].x= ARENA_CENTER.x+Random.Range(-STAR_RANGE_X, STAR_RANGE_X);
                star_pos[i].y= StarfieldY();
                star_speed[i]= Random.Range(star_speed_min, star_speed_max);
            }
        }
        public void StarfieldUpdate()
        {
            // Story mode moves the stars 1.5 times faster, and hyper mode reverses them at 1.5
            // times, so both together give -2.25 times FRAMETIME_RATIO.
            float speedup= FRAMETIME_RATIO*((game_state == GameState.GS_STORY)? 1.5f : 1.0f)*((hyper_mode)? -1.5f : 1.0f);

            for(int i= 0; i < 512; i++)
            {
                star_pos[i].x+= star_speed[i]*speedup;
                // A star that leaves one side re-enters on the other with a fresh y and speed.
                // Both checks are needed because the sign of speedup flips in hyper mode.
                if(star_pos[i].x < ARENA_CENTER.x-STAR_RANGE_X)
                {
                    star_pos[i].x= ARENA_CENTER.x+STAR_RANGE_X;
                    star_pos[i].y= StarfieldY();
                    star_speed[i]= Random.Range(star_speed_min, star_speed_max);
                }
                else if(star_pos[i].x > ARENA_CENTER.x+STAR_RANGE_X)
                {
                    star_pos[i].x= ARENA_CENTER.x-STAR_RANGE_X;
                    star_pos[i].y= StarfieldY();
                    star_speed[i]= Random.Range(star_speed_min, star_speed_max);
                }
            }
        }
        /// <summary>
        /// Cubing a uniform value in -1 to 1 keeps the range but pulls values toward 0. Any draw
        /// within ±0.5, which is half of all draws, lands within ±0.125, so the stars crowd around
        /// the center line.
        /// </summary>
        public float StarfieldY()
        {
            float out_range= Random.Range(-1.0f, 1.0f);
            out_range=	out_range*out_range*out_range;
            return ARENA_CENTER.y+STAR_RANGE_Y*out_range;
        }
        public void PlayMusicTrack(int track)
        {
            // The second argument is true only in hyper mode during GS_GAMEPLAY.
            audio.PlayMusic(track, (hyper_mode && game_state == GameState.GS_GAMEPLAY));
        }
        public void ResetSoundCounts()
        {
            sound_spawn=0;
            sound_mega_spawn=0;
            sound_hit=0;
            sound_shield=0;
            sound_deflect=0;
            sound_small_explode=0;
            sound_flip=0;
            sound_ammo=0;
            sound_super_full=0;
            sound_warp=0;
        }
        /// <summary>
        /// Creates the stats, achievements and unlocks objects, loads every profile and sets the
        /// defaults. Each LoadStats call falls back on the current field values when a key is
        /// missing, so the order of the loads matters. Profiles 0 to 4 are read in turn to fill
        /// profile_names, then LAST_PROFILE is read again so that its values are the ones left in
        /// memory.
        /// </summary>
        public void InitializeGlobals()
        {
            random= new Random();

            bloom_settings=0;

            // Set up alternations
            alternating= new bool[X_STEPS];
            // One random bool for each of the X_STEPS entries, filled from the last index down.
            for(int i= X_STEPS - 1; i >= 0; i--)
            {
                alternating[i]= RandomBool();
            }

            // Six stats entries, indexed by the mode number that GetModeNum returns, as DeathMenu
            // uses them.
            stats= new Stats[6];
            for(int i= 6 - 1; i >= 0; i--)
                stats[i]= new Stats();

            achievements= new Achievements(this);
            unlocks= new Unlocks(this);
            victory_points=0;

            // Mode 0's high wave starts at start_waves[0]; LoadStats keeps this default when no
            // saved value exists.
            stats[0].high_wave= start_waves[0];

            // Check each player profile in order
            Debug.Log("Loading stats");
            for(int i= 0; i < 5; i++)
            {
                profile_current=i;
                LoadStats();
            }

            // Falls back to profile 0 when LAST_PROFILE was never saved.
            profile_current= PlayerPrefs.GetInt("LAST_PROFILE", 0);
            LoadStats();

            profile_name= profile_names[profile_current];

            achievements.achievement_count= achievements.GetAchievementCount();

            // The upgrade screen opens once mode 0 has passed wave 10, mode 1 has any progress, or
            // hyper mode 0 has any progress.
            upgrade_screen_unlocked= (stats[0].high_wave > 10 || stats[1].high_wave > 0
                || stats[0].high_wave_hyper > 0);

            CompositeScoresUpdate();

            // Initialization
            cheat_inv=false;// Player invulnerability
            trial_mode=false;
            new_game_plus=false;
            score_attack=false;
            pause_hide=false;
            half_speed= true;

            time_bomb=0.0f;
            pulse_out=0.0f;
            pulse=0.0f;

            // Setup vertical scrolling for menus
            menu_camera_offset=SCREEN_CENTER.y;

            // These are half sizes: RectButtonLarge adds 2 and doubles, so button_large gives a
            // 704 by 84 hit box.
            button_large.x= 350.0f;
            button_large.y= 40.0f;
            button_small.x= 250.0f;
            button_small.y= 32.0f;
            button_mini.x= 80.0f;
            button_mini.y= 22.0f;
            button_wave.x= 130.0f;
            button_wave.y= 40.0f;
            button_mode.x= 220.0f;
            button_mode.y= 65.0f;
            button_upgrade.x= US_BUTTON_SIZE;
            button_upgrade.y= US_BUTTON_SIZE;
        }
        /// <summary>
        /// Reads the current profile's records and options from keys prefixed with profile_current;
        /// for example, profile 2 reads "2MODE_WAVE_0". Every read passes the field's current value
        /// as its default, so a missing key leaves that field unchanged. After reading, it applies
        /// the sound, vsync and control settings.
        /// </summary>
        public void LoadStats()
        {
            string p_str= profile_current.ToString();
            // A profile that was never saved gets an empty name.
            profile_names[profile_current]= PlayerPrefs.GetString(p_str+"PROFILE_NAME", string.Empty);
            Debug.Log("Loading profile: "+p_str+" - "+profile_names[profile_current]);

            for(int i= 6 - 1; i >= 0; i--)
            {
                stats[i].high_wave   = PlayerPrefs.GetInt(p_str+"MODE_WAVE_"+i, stats[i].high_wave);
                stats[i].high_wave_hyper = PlayerPrefs.GetInt(p_str+"HYPER_WAVE_"+i, stats[i].high_wave_hyper);
                stats[i].high_score  = PlayerPrefs.GetLong(p_str+"MODE_SCORE_"+i, stats[i].high_score);
                stats[i].high_score_hyper= PlayerPrefs.GetLong(p_str+"HYPER_SCORE_"+i, stats[i].high_score_hyper);
            }
            victory_points  = PlayerPrefs.GetLong(p_str+"VICTORY_POINTS", victory_points);
            high_score_dark  = PlayerPrefs.GetLong(p_str+"HIGH_SCORE_DARK", high_score_dark);
            high_score_normal  = PlayerPrefs.GetLong(p_str+"HIGH_SCORE_NORMAL", high_score_normal);

            for(int i= 10 - 1; i >= 0; i--)
                unlocks.unlock_complete[i]= PlayerPrefs.GetBool(p_str+"UNLOCK"+i, unlocks.unlock_complete[i]);

            for(int i= CrossfireAchievements.NUM_ACHIEVEMENTS - 1; i >= 0; i--)
            {
                achievements.achieve_value[i]  = PlayerPrefs.GetLong(p_str+"ACH_VALUE"+i, achievements.achieve_value[i]);
                achievements.achieve_complete[i]= PlayerPrefs.GetBool(p_str+"ACH_COMPLETE"+i, achievements.achieve_complete[i]);
            }

            // Variety achievements
            for(int i= 3 - 1; i >= 0; i--)
                achievements.items_collected[i] = PlayerPrefs.GetBool(p_str+"ACH_VARIETY_POWERUP"+i, achievements.items_collected[i]);

            for(int i= 0; i < 19; i++)
                achievements.enemy_type_killed[i]   = PlayerPrefs.GetBool(p_str+"ACH_VARIETY_ENEMY"+i, achievements.enemy_type_killed[i]);

            // ace_defeated is filled at i and at i+6, covering indices 0 to 11, so it needs twelve
            // entries, while the normal and dark arrays need six.
            for(int i= 6 - 1; i >= 0; i--)
            {
                achievements.normal_defeated[i] = PlayerPrefs.GetBool(p_str+"ACH_VARIETY_NORMAL"+i, achievements.normal_defeated[i]);
                achievements.dark_defeated[i]   = PlayerPrefs.GetBool(p_str+"ACH_VARIETY_DARK"+i, achievements.dark_defeated[i]);
                achievements.ace_defeated[i]   = PlayerPrefs.GetBool(p_str+"ACH_VARIETY_ACE"+i, achievements.ace_defeated[i]);
                achievements.ace_defeated[i+6]  = PlayerPrefs.GetBool(p_str+"ACH_VARIETY_ACE"+(i+6), achievements.ace_defeated[i+6]);
            }

            // Read options
            mouse_tilt= PlayerPrefs.GetInt(p_str+"OPT_TILT", mouse_tilt);
            // Tilt scales the camera effect; a tilt of 2 gives 1.5 and 1.0.
            game_manager.bloom.SetCameraCraziness(mouse_tilt*0.75f, mouse_tilt*0.5f);

            option_sfx= PlayerPrefs.GetBool(p_str+"OPT_SOUNDFX", option_sfx);
            option_music= PlayerPrefs.GetBool(p_str+"OPT_MUSIC", option_music);
            option_vsync= PlayerPrefs.GetBool(p_str+"OPT_VSYNC", option_vsync);
            auto_upgrade= PlayerPrefs.GetBool(p_str+"OPT_AUTO_UPGRADE", auto_upgrade);
            auto_fire= PlayerPrefs.GetBool(p_str+"OPT_AUTO_FIRE", auto_fire);
            mouse_sensitivity= PlayerPrefs.GetInt(p_str+"OPT_MOUSE_SENS", mouse_sensitivity);
            mouse_control_type= PlayerPrefs.GetInt(p_str+"OPT_TYPE_MOUSE", mouse_control_type);
            gamepad_control_type= PlayerPrefs.GetInt(p_str+"OPT_TYPE_GAMEPAD", gamepad_control_type);
            keyboard_control_type= PlayerPrefs.GetInt(p_str+"OPT_TYPE_KEYBOARD", keyboard_control_type);

            // Apply loaded sound and display settings
            game_manager.audio_layer_script.volume_fx= (option_sfx==true)? 1.0f : 0.0f;
            game_manager.audio_layer_script.music_enabled= option_music;
            // A vSyncCount of 1 syncs to every vertical blank, and 0 turns vsync off.
            QualitySettings.vSyncCount= (option_vsync==true)? 1 : 0;
            SetGamepadControls(gamepad_control_type);
            SetKeyboardControls(keyboard_control_type);
            SetMouseControls(mouse_control_type);
        }
		// Save settings and personal records
        public void SaveStats()
        {
            // Writes under the same profile-prefixed keys that LoadStats reads, so any new record
            // must be added to both, and to DataWipe as well.
            string p_str= profile_current.ToString();
            Debug.Log("Saving profile: "+p_str+" - "+profile_names[profile_current]);
            PlayerPrefs.SetString(p_str+"PROFILE_NAME", profile_names[profile_current]);

            for(int i= 6 - 1; i >= 0; i--)
            {
                PlayerPrefs.SetInt(p_str+"MODE_WAVE_"+i, stats[i].high_wave);
                PlayerPrefs.SetInt(p_str+"HYPER_WAVE_"+i, stats[i].high_wave_hyper);
                PlayerPrefs.SetLong(p_str+"MODE_SCORE_"+i, stats[i].high_score);
                PlayerPrefs.SetLong(p_str+"HYPER_SCORE_"+i, stats[i].high_score_hyper);
            }
            PlayerPrefs.SetLong(p_str+"VICTORY_POINTS", victory_points);
            PlayerPrefs.SetLong(p_str+"HIGH_SCORE_DARK", high_score_dark);
            PlayerPrefs.SetLong(p_str+"HIGH_SCORE_NORMAL", high_score_normal);

            for(int i= 10 - 1; i >= 0; i--)
                PlayerPrefs.SetBool(p_str+"UNLOCK"+i, unlocks.unlock_complete[i]);

            for(int i= CrossfireAchievements.NUM_ACHIEVEMENTS - 1; i >= 0; i--)
            {
                PlayerPrefs.SetLong(p_str+"ACH_VALUE"+i, achievements.achieve_value[i]);
                PlayerPrefs.SetBool(p_str+"ACH_COMPLETE"+i, achievements.achieve_complete[i]);
            }

            // Variety achievements
            for(int i= 3 - 1; i >= 0; i--)
                PlayerPrefs.SetBool(p_str+"ACH_VARIETY_POWERUP"+i, achievements.items_collected[i]);

            for(int i= 0; i < 19; i++)
                PlayerPrefs.SetBool(p_str+"ACH_VARIETY_ENEMY"+i, achievements.enemy_type_killed[i]);

            for(int i= 6 - 1; i >= 0; i--)
            {
                PlayerPrefs.SetBool(p_str+"ACH_VARIETY_NORMAL"+i, achievements.normal_defeated[i]);
                PlayerPrefs.SetBool(p_str+"ACH_VARIETY_DARK"+i, achievements.dark_defeated[i]);
                PlayerPrefs.SetBool(p_str+"ACH_VARIETY_ACE"+i, achievements.ace_defeated[i]);
                PlayerPrefs.SetBool(p_str+"ACH_VARIETY_ACE"+(i+6), achievements.ace_defeated[i+6]);
            }

            // Save options
            PlayerPrefs.SetInt(p_str+"OPT_TILT", mouse_tilt);
            PlayerPrefs.SetBool(p_str+"OPT_SOUNDFX", option_sfx);
            PlayerPrefs.SetBool(p_str+"OPT_MUSIC", option_music);
            PlayerPrefs.SetBool(p_str+"OPT_VSYNC", option_vsync);
            PlayerPrefs.SetBool(p_str+"OPT_AUTO_UPGRADE", auto_upgrade);
            PlayerPrefs.SetBool(p_str+"OPT_AUTO_FIRE", auto_fire);
            PlayerPrefs.SetInt(p_str+"OPT_MOUSE_SENS", mouse_sensitivity);
            PlayerPrefs.SetInt(p_str+"OPT_TYPE_MOUSE", mouse_control_type);
            PlayerPrefs.SetInt(p_str+"OPT_TYPE_GAMEPAD", gamepad_control_type);
            PlayerPrefs.SetInt(p_str+"OPT_TYPE_KEYBOARD", keyboard_control_type);

            // This isn't profile-dependent
            PlayerPrefs.SetInt("LAUNCHER_EFFECTS", PreGame.effects);
            PlayerPrefs.SetInt("LAUNCHER_PARTICLES", PreGame.particles);
            PlayerPrefs.SetInt("LAUNCHER_RESOLUTION", PreGame.res_index);
            PlayerPrefs.SetBool("LAUNCHER_FULLSCREEN", PreGame.fullscreen);
            PreviewLabs.PlayerPrefs.SetBool("LAUNCHER_CUSTOM", PreGame.custom);
            PreviewLabs.PlayerPrefs.SetInt("LAUNCHER_CUSTOM_INDEX", PreGame.custom_index);

            // Remember the last used profile
            PlayerPrefs.SetInt("LAST_PROFILE", profile_current);
            // Flush stores everything set above. LAST_PROFILE is the key InitializeGlobals reads
            // to pick the startup profile.
            PlayerPrefs.Flush();
        }
        // Erase a profile's records, or all stored data
        public void DataWipe(bool delete_all, int p_id)
        {
            // Resets every in-memory record to its starting value whatever p_id is, then either
            // erases all stored keys or overwrites p_id's keys with these values. Options are not
            // reset, so SaveStats writes the current ones under p_id.
            Debug.Log("Wiping profile: "+p_id);
            profile_name= string.Empty;
            profile_names[p_id]= string.Empty;

            for(int i= 6 - 1; i >= 0; i--)
            {
                stats[i].high_wave= 0;
                stats[i].high_wave_hyper= 0;
                stats[i].high_score=0;
                stats[i].high_score_hyper=0;
            }
            // Mode 0 keeps wave 1 as its high wave here, whereas InitializeGlobals uses
            // start_waves[0].
            stats[0].high_wave= 1;
            victory_points= 0;
            high_score_dark= 0;
            high_score_normal= 0;
            CompositeScoresUpdate();

            for(int i= 10 - 1; i >= 0; i--)
                unlocks.unlock_complete[i]= false;

            for(int i= CrossfireAchievements.NUM_ACHIEVEMENTS - 1; i >= 0; i--)
            {
                achievements.achieve_value[i]  = 0;
                achievements.achieve_complete[i]= false;
            }
            // Variety achievements
            for(int i= 3 - 1; i >= 0; i--)
                achievements.items_collected[i]=false;


            for(int i= 0; i < 19; i++)
                achievements.enemy_type_killed[i]=false;

            for(int i= 6 - 1; i >= 0; i--)
            {
                achievements.dark_defeated[i]=false;
                achievements.normal_defeated[i]=false;
                achievements.ace_defeated[i]=false;
                achievements.ace_defeated[i+6]=false;
            }

            if(delete_all)
            {
                // DeleteAll also removes the launcher settings and LAST_PROFILE.
                PlayerPrefs.DeleteAll();
            }
            else
            {
                // profile_current is switched so that SaveStats writes under p_id's prefix, then
                // restored. As a result, SaveStats also stores p_id as LAST_PROFILE.
                int saved_profile= profile_current;
                profile_current=p_id;
                SaveStats();
                profile_current=saved_profile;
            }

            PlayerPrefs.Flush();
        }

        /*
            Debug menu
        */

        public void CheatUnlockAll()
        {
            victory_points+=10000;
        }

        /*
            Extra menu stuff
        */

        // Rect for mouse selection
        public Rect RectButtonLarge(Vector2 center)
        {
            // Builds a hit box centered on the item, using the button's half size plus 2 on each
            // side; button_large gives an x range from center−352 to center+352.
            return new Rect(center.x-(button_large.x+2.0f),
                                center.y-(button_large.y+2.0f),
                                (button_large.x+2.0f)*2.0f,
                                (button_large.y+2.0f)*2.0f);
        }
        /// <summary>
        /// Same as RectButtonLarge but using button_small, which gives a 504 by 68 box.
        /// </summary>
        public Rect RectButtonSmall(Vector2 center)
        {
            return new Rect(center.x-(button_small.x+2.0f),
                                center.y-(button_small.y+2.0f),
                                (button_small.x+2.0f)*2.0f,
                                (button_small.y+2.0f)*2.0f);
        }
    }
}
