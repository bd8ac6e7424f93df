/*
 * Renders each frame by choosing, from game_state and ingame_options, between a menu pass and a
 * gameplay pass. Both passes open with DrawingInit and StartDrawing, close with EndDrawing, and
 * run a fixed sequence of layer calls in between. The gameplay pass adds glow halos and the item,
 * particle, player, projectile and enemy layers between the borders and the front UI, reading live
 * objects straight from the item, projectile, player and enemy managers. Some animation happens
 * here rather than in update code: pause_fade and overlay_victory_pulse are stepped by
 * FRAMETIME_ACTUAL each time their methods run, and many colours, sizes and rotations are
 * re-randomized every frame to produce flicker.
 */
using UnityEngine;
using System;

namespace Crossfire
{
    // CrossfireGame is the primary controller class for the entire game. This class contains all logic
    // for drawing and controlling the game.
    public partial class CrossfireGame
    {
        /// <summary>
        /// Writes left, top, width and height for entries 0 through 78, each index exactly once, so
        /// atlas_coordinates must already be allocated with at least 79 elements. Widths run from
        /// 16 to 384 and several entries are not square (index 9 is 32 by 128, index 60 is 256 by
        /// 64), so when an entry is edited its width and height must be changed as a pair.
        /// </summary>
        public void InitAtlas()
        {
            // Entries in the same column share a left value. For example, entries 2, 1, 66 and 7
            // all sit at left 965 with tops 715, 749, 783 and 817. That is a 34-step pitch for
            // cells 32 high, which leaves a 2-unit gap between neighbours; the same gap shows
            // between columns, since 971 + 32 = 1003 and the next column starts at 1005.
            atlas_coordinates[0].left = 971;
            atlas_coordinates[0].top = 391;
            atlas_coordinates[0].width = 32;
            atlas_coordinates[0].height = 32;
            atlas_coordinates[1].left = 965;
            atlas_coordinates[1].top = 749;
            atlas_coordinates[1].width = 32;
            atlas_coordinates[1].height = 32;
            atlas_coordinates[2].left = 965;
            atlas_coordinates[2].top = 715;
            atlas_coordinates[2].width = 32;
            atlas_coordinates[2].height = 32;
            atlas_coordinates[3].left = 343;
            atlas_coordinates[3].top = 387;
            atlas_coordinates[3].width = 32;
            atlas_coordinates[3].height = 32;
            atlas_coordinates[4].left = 1005;
            atlas_coordinates[4].top = 279;
            atlas_coordinates[4].width = 16;
            atlas_coordinates[4].height = 16;
            atlas_coordinates[5].left = 293;
            atlas_coordinates[5].top = 387;
            atlas_coordinates[5].width = 48;
            atlas_coordinates[5].height = 48;
            atlas_coordinates[6].left = 715;
            atlas_coordinates[6].top = 945;
            atlas_coordinates[6].width = 128;
            atlas_coordinates[6].height = 32;
            atlas_coordinates[7].left = 965;
            atlas_coordinates[7].top = 817;
            atlas_coordinates[7].width = 32;
            atlas_coordinates[7].height = 32;
            atlas_coordinates[8].left = 517;
            atlas_coordinates[8].top = 895;
            atlas_coordinates[8].width = 32;
            atlas_coordinates[8].height = 32;
            atlas_coordinates[9].left = 971;
            atlas_coordinates[9].top = 1;
            atlas_coordinates[9].width = 32;
            atlas_coordinates[9].height = 128;
            atlas_coordinates[10].left = 971;
            atlas_coordinates[10].top = 131;
            atlas_coordinates[10].width = 32;
            atlas_coordinates[10].height = 128;
            atlas_coordinates[11].left = 585;
            atlas_coordinates[11].top = 439;
            atlas_coordinates[11].width = 144;
            atlas_coordinates[11].height = 144;
            atlas_coordinates[12].left = 825;
            atlas_coordinates[12].top = 293;
            atlas_coordinates[12].width = 144;
            atlas_coordinates[12].height = 144;
            atlas_coordinates[13].left = 825;
            atlas_coordinates[13].top = 1;
            atlas_coordinates[13].width = 144;
            atlas_coordinates[13].height = 144;
            atlas_coordinates[14].left = 83;
            atlas_coordinates[14].top = 761;
            atlas_coordinates[14].width = 80;
            atlas_coordinates[14].height = 80;
            atlas_coordinates[15].left = 1;
            atlas_coordinates[15].top = 761;
            atlas_coordinates[15].width = 80;
            atlas_coordinates[15].height = 80;
            atlas_coordinates[16].left = 719;
            atlas_coordinates[16].top = 797;
            atlas_coordinates[16].width = 80;
            atlas_coordinates[16].height = 80;
            atlas_coordinates[17].left = 801;
            atlas_coordinates[17].top = 797;
            atlas_coordinates[17].width = 80;
            atlas_coordinates[17].height = 80;
            atlas_coordinates[18].left = 733;
            atlas_coordinates[18].top = 585;
            atlas_coordinates[18].width = 128;
            atlas_coordinates[18].height = 128;
            atlas_coordinates[19].left = 977;
            atlas_coordinates[19].top = 585;
            atlas_coordinates[19].width = 32;
            atlas_coordinates[19].height = 128;
            atlas_coordinates[20].left = 1;
            atlas_coordinates[20].top = 533;
            atlas_coordinates[20].width = 64;
            atlas_coordinates[20].height = 144;
            atlas_coordinates[21].left = 1005;
            atlas_coordinates[21].top = 131;
            atlas_coordinates[21].width = 16;
            atlas_coordinates[21].height = 128;
            atlas_coordinates[22].left = 971;
            atlas_coordinates[22].top = 261;
            atlas_coordinates[22].width = 32;
            atlas_coordinates[22].height = 128;
            atlas_coordinates[23].left = 1005;
            atlas_coordinates[23].top = 1;
            atlas_coordinates[23].width = 16;
            atlas_coordinates[23].height = 128;
            // Index 24 is the largest rectangle, 384 by 384 starting at 1,1. The column of entries
            // at left 387 (33, 56 and 34) begins two units past its right edge at 385.
            atlas_coordinates[24].left = 1;
            atlas_coordinates[24].top = 1;
            atlas_coordinates[24].width = 384;
            atlas_coordinates[24].height = 384;
            atlas_coordinates[25].left = 213;
            atlas_coordinates[25].top = 533;
            atlas_coordinates[25].width = 48;
            atlas_coordinates[25].height = 48;
            atlas_coordinates[26].left = 1;
            atlas_coordinates[26].top = 679;
            atlas_coordinates[26].width = 64;
            atlas_coordinates[26].height = 64;
            atlas_coordinates[27].left = 883;
            atlas_coordinates[27].top = 715;
            atlas_coordinates[27].width = 80;
            atlas_coordinates[27].height = 80;
            atlas_coordinates[28].left = 883;
            atlas_coordinates[28].top = 797;
            atlas_coordinates[28].width = 80;
            atlas_coordinates[28].height = 80;
            atlas_coordinates[29].left = 411;
            atlas_coordinates[29].top = 813;
            atlas_coordinates[29].width = 80;
            atlas_coordinates[29].height = 80;
            atlas_coordinates[30].left = 679;
            atlas_coordinates[30].top = 147;
            atlas_coordinates[30].width = 144;
            atlas_coordinates[30].height = 144;
            atlas_coordinates[31].left = 825;
            atlas_coordinates[31].top = 147;
            atlas_coordinates[31].width = 144;
            atlas_coordinates[31].height = 144;
            atlas_coordinates[32].left = 533;
            atlas_coordinates[32].top = 293;
            atlas_coordinates[32].width = 144;
            atlas_coordinates[32].height = 144;
            atlas_coordinates[33].left = 387;
            atlas_coordinates[33].top = 1;
            atlas_coordinates[33].width = 144;
            atlas_coordinates[33].height = 144;
            atlas_coordinates[34].left = 387;
            atlas_coordinates[34].top = 293;
            atlas_coordinates[34].width = 144;
            atlas_coordinates[34].height = 144;
            atlas_coordinates[35].left = 533;
            atlas_coordinates[35].top = 147;
            atlas_coordinates[35].width = 144;
            atlas_coordinates[35].height = 144;
            atlas_coordinates[36].left = 293;
            atlas_coordinates[36].top = 439;
            atlas_coordinates[36].width = 144;
            atlas_coordinates[36].height = 144;
            atlas_coordinates[37].left = 147;
            atlas_coordinates[37].top = 387;
            atlas_coordinates[37].width = 144;
            atlas_coordinates[37].height = 144;
            atlas_coordinates[38].left = 493;
            atlas_coordinates[38].top = 813;
            atlas_coordinates[38].width = 80;
            atlas_coordinates[38].height = 80;
            atlas_coordinates[39].left = 247;
            atlas_coordinates[39].top = 813;
            atlas_coordinates[39].width = 80;
            atlas_coordinates[39].height = 80;
            atlas_coordinates[40].left = 329;
            atlas_coordinates[40].top = 813;
            atlas_coordinates[40].width = 80;
            atlas_coordinates[40].height = 80;
            atlas_coordinates[41].left = 165;
            atlas_coordinates[41].top = 813;
            atlas_coordinates[41].width = 80;
            atlas_coordinates[41].height = 80;
            atlas_coordinates[42].left = 719;
            atlas_coordinates[42].top = 715;
            atlas_coordinates[42].width = 80;
            atlas_coordinates[42].height = 80;
            atlas_coordinates[43].left = 877;
            atlas_coordinates[43].top = 439;
            atlas_coordinates[43].width = 144;
            atlas_coordinates[43].height = 144;
            atlas_coordinates[44].left = 1;
            atlas_coordinates[44].top = 387;
            atlas_coordinates[44].width = 144;
            atlas_coordinates[44].height = 144;
            atlas_coordinates[45].left = 801;
            atlas_coordinates[45].top = 715;
            atlas_coordinates[45].width = 80;
            atlas_coordinates[45].height = 80;
            atlas_coordinates[46].left = 603;
            atlas_coordinates[46].top = 585;
            atlas_coordinates[46].width = 128;
            atlas_coordinates[46].height = 128;
            atlas_coordinates[47].left = 213;
            atlas_coordinates[47].top = 585;
            atlas_coordinates[47].width = 128;
            atlas_coordinates[47].height = 128;
            atlas_coordinates[48].left = 583;
            atlas_coordinates[48].top = 945;
            atlas_coordinates[48].width = 64;
            atlas_coordinates[48].height = 64;
            atlas_coordinates[49].left = 575;
            atlas_coordinates[49].top = 813;
            atlas_coordinates[49].width = 128;
            atlas_coordinates[49].height = 64;
            atlas_coordinates[50].left = 197;
            atlas_coordinates[50].top = 715;
            atlas_coordinates[50].width = 128;
            atlas_coordinates[50].height = 96;
            atlas_coordinates[51].left = 343;
            atlas_coordinates[51].top = 585;
            atlas_coordinates[51].width = 128;
            atlas_coordinates[51].height = 128;
            atlas_coordinates[52].left = 679;
            atlas_coordinates[52].top = 293;
            atlas_coordinates[52].width = 144;
            atlas_coordinates[52].height = 144;
            atlas_coordinates[53].left = 533;
            atlas_coordinates[53].top = 1;
            atlas_coordinates[53].width = 144;
            atlas_coordinates[53].height = 144;
            atlas_coordinates[54].left = 731;
            atlas_coordinates[54].top = 439;
            atlas_coordinates[54].width = 144;
            atlas_coordinates[54].height = 144;
            atlas_coordinates[55].left = 679;
            atlas_coordinates[55].top = 1;
            atlas_coordinates[55].width = 144;
            atlas_coordinates[55].height = 144;
            atlas_coordinates[56].left = 387;
            atlas_coordinates[56].top = 147;
            atlas_coordinates[56].width = 144;
            atlas_coordinates[56].height = 144;
            atlas_coordinates[57].left = 1;
            atlas_coordinates[57].top = 843;
            atlas_coordinates[57].width = 144;
            atlas_coordinates[57].height = 48;
            atlas_coordinates[58].left = 473;
            atlas_coordinates[58].top = 585;
            atlas_coordinates[58].width = 128;
            atlas_coordinates[58].height = 128;
            atlas_coordinates[59].left = 67;
            atlas_coordinates[59].top = 533;
            atlas_coordinates[59].width = 144;
            atlas_coordinates[59].height = 128;
            atlas_coordinates[60].left = 259;
            atlas_coordinates[60].top = 895;
            atlas_coordinates[60].width = 256;
            atlas_coordinates[60].height = 64;
            atlas_coordinates[61].left = 1;
            atlas_coordinates[61].top = 895;
            atlas_coordinates[61].width = 256;
            atlas_coordinates[61].height = 64;
            atlas_coordinates[62].left = 575;
            atlas_coordinates[62].top = 879;
            atlas_coordinates[62].width = 256;
            atlas_coordinates[62].height = 64;
            atlas_coordinates[63].left = 863;
            atlas_coordinates[63].top = 585;
            atlas_coordinates[63].width = 112;
            atlas_coordinates[63].height = 128;
            // Indices 64 and 4 are the only 16 by 16 cells. They are stacked at left 1005 with
            // tops 261 and 279, below the two 16 by 128 strips at the same left.
            atlas_coordinates[64].left = 1005;
            atlas_coordinates[64].top = 261;
            atlas_coordinates[64].width = 16;
            atlas_coordinates[64].height = 16;
            atlas_coordinates[65].left = 947;
            atlas_coordinates[65].top = 945;
            atlas_coordinates[65].width = 64;
            atlas_coordinates[65].height = 16;
            atlas_coordinates[66].left = 965;
            atlas_coordinates[66].top = 783;
            atlas_coordinates[66].width = 32;
            atlas_coordinates[66].height = 32;
            atlas_coordinates[67].left = 845;
            atlas_coordinates[67].top = 945;
            atlas_coordinates[67].width = 32;
            atlas_coordinates[67].height = 32;
            atlas_coordinates[68].left = 913;
            atlas_coordinates[68].top = 945;
            atlas_coordinates[68].width = 32;
            atlas_coordinates[68].height = 32;
            atlas_coordinates[69].left = 879;
            atlas_coordinates[69].top = 945;
            atlas_coordinates[69].width = 32;
            atlas_coordinates[69].height = 32;
            atlas_coordinates[70].left = 523;
            atlas_coordinates[70].top = 715;
            atlas_coordinates[70].width = 96;
            atlas_coordinates[70].height = 96;
            atlas_coordinates[71].left = 621;
            atlas_coordinates[71].top = 715;
            atlas_coordinates[71].width = 96;
            atlas_coordinates[71].height = 96;
            atlas_coordinates[72].left = 327;
            atlas_coordinates[72].top = 715;
            atlas_coordinates[72].width = 96;
            atlas_coordinates[72].height = 96;
            atlas_coordinates[73].left = 649;
            atlas_coordinates[73].top = 945;
            atlas_coordinates[73].width = 64;
            atlas_coordinates[73].height = 64;
            atlas_coordinates[74].left = 833;
            atlas_coordinates[74].top = 879;
            atlas_coordinates[74].width = 176;
            atlas_coordinates[74].height = 64;
            atlas_coordinates[75].left = 439;
            atlas_coordinates[75].top = 439;
            atlas_coordinates[75].width = 144;
            atlas_coordinates[75].height = 144;
            atlas_coordinates[76].left = 517;
            atlas_coordinates[76].top = 945;
            atlas_coordinates[76].width = 64;
            atlas_coordinates[76].height = 64;
            atlas_coordinates[77].left = 425;
            atlas_coordinates[77].top = 715;
            atlas_coordinates[77].width = 96;
            atlas_coordinates[77].height = 96;
            atlas_coordinates[78].left = 67;
            atlas_coordinates[78].top = 663;
            atlas_coordinates[78].width = 128;
            // Index 78 is the highest index written. Any code that reads a higher index gets
            // whatever the table held before this method ran.
            atlas_coordinates[78].height = 96;
        }

        // This drawing function distributes drawing to the appropriate state functions.
        public void Draw()
        {
            // Game and menu drawing are done by separate functions because each are very different,
            // and sometimes it is simpler and more accurate to draw items separately that would
            // otherwise have been grouped together.
            switch (game_state)
            {
                // Pure menu screens always go to MenuDraw. A game_state value matched by no case
                // falls through this switch, which has no default, so nothing is drawn that frame.
                case GameState.GS_MAIN_MENU:
                case GameState.GS_MODE_SELECT:
                case GameState.GS_WAVE_SELECT:
                case GameState.GS_STORY:
                case GameState.GS_ENDING:
                case GameState.GS_ACHIEVEMENTS:
                case GameState.GS_LEADERBOARDS:
                case GameState.GS_PROFILE:
                case GameState.GS_MUSIC_PLAYER:
                    MenuDraw();
                    break;

                // When ingame_options is set, these screens go through GameplayDraw, so the arena
                // layers are still drawn under the menu UI; otherwise they use the plain menu
                // pass.
                case GameState.GS_UNLOCKS:
                case GameState.GS_OPTIONS:
                case GameState.GS_CONTROLS:
                case GameState.GS_VICTORY_POINTS:
                case GameState.GS_VICTORY_POINTS2:    
                    // These states can be drawn using both drawing functions, so the code has to check
                    // which state to use when drawing them.
                    if (ingame_options)
                    {
                        GameplayDraw();
                    }
                    else
                    {
                        MenuDraw();
                    }
                    break;

                // GS_GAMEPLAY always uses GameplayDraw, regardless of ingame_options.
                case GameState.GS_GAMEPLAY:
                    GameplayDraw();
                    break;
            }
        }
        
        /// <summary>
        /// Issues the same frame wrapper and layer order as GameplayDraw, minus GlowGame and the
        /// item, particle, player, projectile and enemy layers. A change to the shared sequence
        /// therefore usually has to be made in both methods.
        /// </summary>
        public void MenuDraw()
        {
            // DrawingInit and StartDrawing come first and EndDrawing comes last in both passes, so
            // every layer call in the frame sits between StartDrawing and EndDrawing.
            DrawingInit();
            StartDrawing();

            DrawBordersBack();
            // z_offset is raised by 200 only for DrawUIBack and lowered again immediately. Without
            // the matching subtraction, every later layer in this frame would inherit the shift.
            z_offset += 200f;
            DrawUIBack();
            z_offset -= 200f;
            DrawBorders();
            DrawDebug();
            DrawUIFront();
            // PauseFade both advances pause_fade and applies it, so it must be called exactly once
            // per frame for the fade speed to follow FRAMETIME_ACTUAL. It runs after DrawUIFront
            // and before DrawUITop and DrawVPOverlay.
            PauseFade();
            DrawUITop();
            DrawVPOverlay();

            EndDrawing();
        }
        
        /// <summary>
        /// Same wrapper and UI sequence as MenuDraw, with the gameplay layers inserted between
        /// DrawDebug and DrawUIFront.
        /// </summary>
        public void GameplayDraw()
        {
            DrawingInit();
            StartDrawing();
            
            DrawBordersBack();
            z_offset += 200f;
            DrawUIBack();
            z_offset -= 200f;
            DrawBorders();
            DrawDebug();
            // GlowGame comes before every entity layer, so each halo is issued before the sprite
            // it surrounds. Player shots are issued between players and enemies, and enemy shots
            // after the enemy overlays.
            GlowGame();
            DrawItemsTop();
            DrawParticlesBase();
            DrawPlayersBase();
            DrawProjectilesPlayer();
            DrawEnemiesBase();
            DrawEnemiesTop();
            DrawProjectilesEnemy();
            DrawUIFront();
            PauseFade();
            DrawUITop();
            DrawVPOverlay();

            EndDrawing();
        }

        /// <summary>
        /// Draws one soft halo with sprite index 48 for each live item, each active player
        /// projectile, each live player and each live enemy, with alpha scaled well below 1. Items,
        /// players and enemies are filtered by alive; projectiles come from the first
        /// num_player_projectiles entries of player_sorter with no alive check. glow_mod scales
        /// every halo except those of gravity nodes.
        /// </summary>
        public void GlowGame()
        {
            Color c;
            // Scans every slot up to ItemManager.MAX_ITEMS rather than a live count, so dead slots
            // are passed over by the alive test.
            for (int i = 0; i < ItemManager.MAX_ITEMS; i++)
            {
                if (item_manager.item[i].alive)
                {
                    // Gravity nodes get a tighter halo, 2 times scale at 0.2 of their alpha, and
                    // ignore glow_mod. For example, with item alpha 1 and glow_mod 0.5 this branch
                    // gives 0.2, while the other branch gives 1 × 0.3 × 0.5 = 0.15 at 2.5 times
                    // scale.
                    if (item_manager.item[i].type == ItemType.GRAV_NODE)
                    {
                        c = item_manager.item[i].color;
                        c.a = item_manager.item[i].alpha * 0.2f;
                        DrawQuad(item_manager.item[i].position, item_manager.item[i].scale * 2f, c, 48);
                    }
                    else
                    {
                        c = item_manager.item[i].color;
                        c.a = item_manager.item[i].alpha * 0.3f * glow_mod;
                        DrawQuad(item_manager.item[i].position, item_manager.item[i].scale * 2.5f, c, 48);
                    }
                }
            }

            {
                int index;
                // player_sorter holds indices into projectile. Walking its first
                // num_player_projectiles entries is the same walk DrawProjectilesPlayer uses, so
                // each halo matches a drawn shot. Every projectile halo is a fixed 50 by 50 with
                // alpha 0.3 × glow_mod and no per-projectile fade.
                for (int p = 0; p < projectile_manager.num_player_projectiles; p++)
                {
                    index = projectile_manager.player_sorter[p];
                    c = projectile_manager.projectile[index].color;
                    c.a = 0.3f * glow_mod;
                    DrawQuad(projectile_manager.projectile[index].position,
                        Vector2.one * 50f, c, 48);
                }
            }

            // Players are looped up to num_players, not a fixed maximum. Each live player gets an
            // 80 by 80 halo whose alpha is player alpha × 0.3 × glow_mod.
            for (int i = 0; i < player_manager.num_players; i++)
            {
                if (player_manager.player[i].alive)
                {
                    c = player_manager.player[i].color;
                    c.a = player_manager.player[i].alpha * (0.3f * glow_mod);
                    DrawQuad(player_manager.player[i].position, Vector2.one * 80f, c, 48);
                }
            }

            {
                Enemy e;
                for (int i = 0; i < EnemyManager.MAX_ENEMIES; i++)
                {
                    if (enemy_manager.enemy[i].alive)
                    {
                        e = enemy_manager.enemy[i];

                        // Hue jitters by up to 0.1 either way every frame so the glow shimmers,
                        // saturation is raised by 0.1, and brightness is fixed at 0.7. For
                        // example, enemy alpha 1 with glow_mod 1 gives 0.2 opacity over a 130
                        // square for mega enemies and a 65 square for others.
                        c = HSBColor.ConvertToColor(e.c_hue + UnityEngine.Random.Range(-0.1f, 0.1f), e.c_saturation + 0.1f, 0.7f);
                        c.a = 0.2f * e.alpha * glow_mod;
                        DrawQuad(e.position, Vector2.one * (e.mega ? 130f : 65f), c, 48);
                    }
                }
            }
        }

        /// <summary>
        /// Moves pause_fade toward 0.3 while paused and toward 1 otherwise, at a rate of 2 per
        /// second of FRAMETIME_ACTUAL. With FRAMETIME_ACTUAL at 1/60, each frame steps about 0.033,
        /// so going from 1 down to 0.3 takes 0.35 seconds, and recovering takes the same.
        /// </summary>
        public void PauseFade()
        {
            // && binds tighter than ||, so this reads as paused OR (gameplay state AND pause
            // sub-state). sub_state is only compared to the gameplay pause value while game_state
            // is GS_GAMEPLAY.
            if (paused || game_state == GameState.GS_GAMEPLAY && sub_state == (int)GameplaySubState.GSS_PAUSE)
            {
                // The Max clamp keeps pause_fade at or above 0.3 however long the pause lasts, and
                // the Min below keeps it at or below 1.
                pause_fade = Mathf.Max(0.3f, pause_fade - FRAMETIME_ACTUAL * 2f);
            }
            else
            {
                pause_fade = Mathf.Min(1f, pause_fade + FRAMETIME_ACTUAL * 2f);
            }

            // At exactly 1, FadeQuads is skipped, so frames after a full recovery do no fading
            // work.
            if (pause_fade < 1f)
            {
                FadeQuads(pause_fade);
            }
        }

        /// <summary>
        /// Decays overlay_victory_pulse by 1 per second and draws the banner at opacity min(pulse,
        /// 1). A pulse above 1 therefore holds the banner fully opaque before it fades: a pulse of
        /// 2.5 stays opaque for 1.5 seconds, then fades out over 1 second.
        /// </summary>
        private void DrawVPOverlay()
        {
            Vector2 v = Vector2.zero;
            Color c;

            // This is the score display that appears above the HUD when VP are gained.

            overlay_victory_pulse = Mathf.Max(overlay_victory_pulse - FRAMETIME_ACTUAL * 1f, 0f);
            overlay_fade_victory = Mathf.Min(overlay_victory_pulse, 1f);
            // Below 0.01 the banner is skipped entirely. The Max with 0 above keeps the pulse from
            // ever going negative.
            if (overlay_fade_victory > 0.01f)
            {
                // The banner is centred at x 640, y 20. The backdrop and outline quads share a 200
                // by 18 size, and a narrower 49.5 by 16 piece goes on top, each with its own
                // sprite index and the same fade alpha.
                v.x = 640f;
                v.y = 20f;
                c = C_ui_backdrop0;
                c.a = overlay_fade_victory;
                DrawQuad(v, (Vector2.right * 200f) + (Vector2.up * 18f), c, 60);
                c = C_ui_outline1;
                c.a = overlay_fade_victory;
                DrawQuad(v, (Vector2.right * 200f) + (Vector2.up * 18f), c, 62);
                c = C_ui_outline2;
                c.a = overlay_fade_victory;
                DrawQuad(v, (Vector2.right * 49.5f) + (Vector2.up * 16f), c, 74);
                c = C_ui_highlight2;
                c.a = overlay_fade_victory;
                // The score text is nudged 1 unit in y from the quads' centre, and the string from
                // ConvertToScore is drawn centred at size 14.
                v.y = v.y + 1;
                DrawStringAlignCenter(ConvertToScore(victory_points), v, 14, c);
            }
        }

        /// <summary>
        /// For each live player, this picks a damage flash alpha, then draws either the normal
        /// layer stack or the warp stack. It finishes with the shield effect when shield_timer is
        /// positive. Most layers multiply in the player's alpha, so a fading player fades those
        /// parts together.
        /// </summary>
        private void DrawPlayersBase()
        {
            Color c;

            // This function is a composition of the ship and its shield. It takes damage, the power
            // state and the warp state into account.

            Vector2 cursor_pos = Vector2.zero;
            // flash_alpha is assigned in one of the two branches for every live player, so a value
            // never carries over from the previous player.
            float flash_alpha = 1;
            for (int i = 0; i < player_manager.num_players; i++)
            {
                if (player_manager.player[i].alive)
                {
                    // damage_flash is truncated and taken modulo 6 to index DAMAGE_FLASH, so 13.7
                    // reads entry 1 and any value between 0 and 1 reads entry 0. DAMAGE_FLASH
                    // therefore needs at least 6 entries.
                    if (player_manager.player[i].damage_flash > 0f)
                    {
                        // This is the white flash that plays in rhythm to remind the player they are
                        // taking damage.
                        flash_alpha = Player.DAMAGE_FLASH[(int)player_manager.player[i].damage_flash % 6];
                    }
                    else
                    {
                        flash_alpha = 1f;
                    }
                    if (!player_manager.player[i].warping)
                    {
                        // SHIELD //
                        c = player_manager.player[i].color0;
                        c.a = player_manager.player[i].alpha * (0.5f + player_manager.player[i].pulse_out * 0.1f);
                        // This layer is placed at FlipPosition of the player and drawn with the
                        // opposite flip. Its alpha of 0.5 + 0.1 × pulse_out leaves out
                        // flash_alpha, so it does not blink with damage.
                        DrawQuadFlip(FlipPosition(player_manager.player[i].position), player_manager.player[i].scale, c, 11, !player_manager.player[i].draw_flipped);
                        // The cursor arrow keeps the player's y and takes x from player_mouse. It
                        // uses the player's own flip, not the inverted one used for the layer
                        // above.
                        if (mouse_controls)
                        {
                            // Mouse controls mode projects an arrow where the player's cursor is.
                            c = player_manager.player[i].color0;
                            c.a = player_manager.player[i].alpha * 0.8f;
                            cursor_pos.y = player_manager.player[i].position.y;
                            cursor_pos.x = player_manager.player[i].player_mouse;
                            DrawQuadFlip(cursor_pos, player_manager.player[i].scale, c, 53, player_manager.player[i].draw_flipped);
                        }
                        c = player_manager.player[i].color2;
                        c.a = player_manager.player[i].alpha * flash_alpha;
                        DrawQuadFlip(player_manager.player[i].position, player_manager.player[i].scale, c, 54, player_manager.player[i].draw_flipped);
                        // MAIN BODY //
                        c = player_manager.player[i].color_back;
                        c.a = player_manager.player[i].alpha * flash_alpha;
                        DrawQuadFlip(player_manager.player[i].position, player_manager.player[i].scale, c, 12, player_manager.player[i].draw_flipped);
                        // Power mode replaces the 0.75-strength highlight with a random hue
                        // between 0.65 and 0.95 every frame. Its alpha is never set from the
                        // player's alpha or flash_alpha.
                        if (player_manager.player[i].power_active)
                        {
                            // Power Mode uses strobing rainbow colors to emphasize that the player is
                            // strong.
                            c = HSBColor.ConvertToColor(UnityEngine.Random.Range(0.65f, 0.95f), 0.6f, 1f);
                            DrawQuadFlip(player_manager.player[i].position, player_manager.player[i].scale * 1.03f, c, 53, player_manager.player[i].draw_flipped);
                        }
                        else
                        {
                            // Normally, the highlight is the same color as the rest of the ship.
                            c = player_manager.player[i].color2;
                            // The normal highlight is drawn at 1.03 times scale, with alpha =
                            // alpha × flash_alpha × 0.75.
                            c.a = player_manager.player[i].alpha * flash_alpha * 0.75f;
                            DrawQuadFlip(player_manager.player[i].position, player_manager.player[i].scale * 1.03f, c, 53, player_manager.player[i].draw_flipped);
                        }
                    }
                    else
                    {
                        // WARP EFFECT //
                        c = player_manager.player[i].color0;
                        c.a = player_manager.player[i].alpha * flash_alpha;
                        DrawQuadFlip(player_manager.player[i].position, player_manager.player[i].scale, c, 11, player_manager.player[i].draw_flipped);
                        c = player_manager.player[i].color2;
                        c.a = player_manager.player[i].alpha * flash_alpha * 0.5f;
                        DrawQuadFlip(player_manager.player[i].position, player_manager.player[i].scale * 1.03f, c, 53, player_manager.player[i].draw_flipped);
                        c = player_manager.player[i].color_back;
                        c.a = player_manager.player[i].alpha * (0.5f + player_manager.player[i].pulse_out * 0.1f);
                        DrawQuadFlip(FlipPosition(player_manager.player[i].position), player_manager.player[i].scale, c, 11, !player_manager.player[i].draw_flipped);
                    }
                    // The shield effect is drawn after either branch, so warping players show it
                    // too.
                    if (player_manager.player[i].shield_timer > 0f)
                    {
                        // When a shield is active, the ship is surrounded with a rotated and
                        // color-shifted effect that uses a random alpha to appear to flicker.
                        c = HSBColor.ConvertToColor(UnityEngine.Random.Range(0.025f, 0.3f), 0.8f, 1f);
                        // Once shield_timer drops below 2, the alpha becomes a random 0 to 0.7 of
                        // player alpha each frame; above that it is a steady 0.6.
                        if (player_manager.player[i].shield_timer < 2f)
                        {
                            c.a = player_manager.player[i].alpha * UnityEngine.Random.Range(0f, 0.7f);
                        }
                        else
                        {
                            c.a = player_manager.player[i].alpha * 0.6f;
                        }
                        // Size jitters between 43 and 44, and rotation is a fresh random angle
                        // from 0 to TWO_PI every frame.
                        DrawQuadRotated(player_manager.player[i].position, Vector2.one * UnityEngine.Random.Range(43f, 44f), UnityEngine.Random.Range(0f, TWO_PI), c, 46);
                    }
                }
            }
        }

        /// <summary>
        /// For each live enemy, draws the body via DrawQuadPartial, passing alpha and
        /// texture_index. It then adds either a glow and/or reflection for most types, or a strobe
        /// for SUPERVISOR and MEGASHIELD.
        /// </summary>
        private void DrawEnemiesBase()
        {
            Color c;
            Enemy enemy;
            float size_offset;
            Vector2 scale = Vector2.zero;
            Vector2 enemy_offset = Vector2.zero;

            // This function draws the interior of enemies. Super enemies may also have a glow or a
            // reflection effect around them.

            for (int i = 0; i < EnemyManager.MAX_ENEMIES; i++)
            {
                if (enemy_manager.enemy[i].alive)
                {
                    enemy = enemy_manager.enemy[i];
                    // flash shifts hue randomly by up to 0.2 × flash, lowers saturation by an
                    // extra 0.35 × flash and adds 0.1 × flash to brightness. At flash 1, for
                    // example, saturation is c_saturation − 0.45 and value is 0.95 × c_value +
                    // 0.1.
                    if (enemy.flash > 0f)
                    {
                        c = HSBColor.ConvertToColor(enemy.c_hue + enemy.c_offset + 
                                                    enemy.flash * UnityEngine.Random.Range(-0.2f, 0.2f),
                                                    enemy.c_saturation - 0.1f - enemy.flash * 0.35f,
                                                    enemy.c_value * 0.95f + enemy.flash * 0.1f);
                    }
                    else
                    {
                        c = HSBColor.ConvertToColor(enemy.c_hue + enemy.c_offset, enemy.c_saturation - 0.1f, enemy.c_value * 0.95f);
                    }
                    c.a = enemy.alpha;
                    // Mega enemies get the smaller multiplier, 1.13 against 1.26. The same
                    // smaller-for-mega pattern recurs in the glow, reflection and strobe sizes
                    // below.
                    size_offset = enemy.mega ? 1.13f : 1.26f;
                    if (enemy.type != EnemyType.MEGASPINNER)
                    {
                        // The body is drawn with !enemy.flipped, the opposite of the flag passed
                        // to the reflection and the burner bars.
                        DrawQuadPartial(enemy.position, enemy.scale * size_offset, c, enemy.alpha, enemy.texture_index, !enemy.flipped);
                    }
                    else
                    {
                        // Megaspinners rotate their main body.
                        DrawQuadPartialRotated(enemy.position, enemy.scale * size_offset, enemy.rotation, c, enemy.alpha, enemy.texture_index, !enemy.flipped);
                    }
                    // SUPERVISOR and MEGASHIELD never get the glow or the reflection; every other
                    // type can.
                    if (enemy.type != EnemyType.SUPERVISOR && enemy.type != EnemyType.MEGASHIELD)
                    {
                        // super_fade crossfades the two effects. The glow's alpha is 0.65 × alpha
                        // × super_fade, while the reflection uses 1 − super_fade. At super_fade
                        // 0.4, a reflector shows the glow at 0.26 × alpha and the reflection at
                        // 0.6 × alpha; at 1 the reflection is skipped.
                        if (enemy.super_fade > 0f)
                        {
                            size_offset = enemy.mega ? UnityEngine.Random.Range(1.2f, 1.25f) : UnityEngine.Random.Range(1.3f, 1.36f);
                            c = HSBColor.ConvertToColor(UnityEngine.Random.Range(0.23f, 0.42f) + enemy.flash * UnityEngine.Random.Range(-0.3f, 0.3f), 0.8f, 0.9f);
                            c.a = enemy.alpha * 0.65f * enemy.super_fade;
                            DrawQuad(enemy.position, enemy.scale * size_offset, c, 56);
                        }
                        if (enemy.reflector && enemy.super_fade < 1f)
                        {
                            // The reflection is one third as tall as it is wide. It is offset
                            // along y by +0.9 × scale.y when not flipped and −0.9 × scale.y when
                            // flipped.
                            scale.x = enemy.scale.x * (enemy.mega ? UnityEngine.Random.Range(1.13f, 1.16f) : UnityEngine.Random.Range(1.26f, 1.29f));
                            scale.y = scale.x * 0.333f;
                            enemy_offset.y = (enemy.flipped ? -1f : 1f) * (enemy.scale.y * 0.9f);
                            c = HSBColor.ConvertToColor(UnityEngine.Random.Range(0.1f, 0.2f), 0.75f, 1f);
                            c.a = enemy.alpha * (1f - enemy.super_fade);
                            DrawQuadFlip(enemy.position + enemy_offset, scale, c, 57, enemy.flipped);
                        }
                    }
                    else
                    {
                        // Supervisors and Shields get a strobing effect around them.
                        size_offset = (enemy.mega ? 1.18f : 1.31f) * UnityEngine.Random.Range(1f, 1.06f);
                        // The strobe's hue follows pulse_out and its alpha is a random 0.2 to 0.6
                        // of enemy alpha each frame. Its size is 1.18 or 1.31 times scale,
                        // enlarged by up to a further 6 percent.
                        c = HSBColor.ConvertToColor(0.22f + enemy.pulse_out * 0.2f, 0.9f, 0.8f);
                        c.a = enemy.alpha * UnityEngine.Random.Range(0.2f, 0.6f);
                        DrawQuad(enemy.position, enemy.scale * size_offset, c, 55);
                    }
                }
            }
        }

        /// <summary>
        /// Makes two passes over every enemy slot. The first draws a flash over enemies whose alpha
        /// is below 1; the second draws burner beams and spread flares based on refire. Burner
        /// sparks are spawned from here, so they appear only on frames that run this method.
        /// </summary>
        private void DrawEnemiesTop()
        {
            Color c;
            Enemy enemy;
            Vector2 scale = Vector2.zero;

            // This function draws enemy overlays: the warp-in flash, burner beams and spread
            // charge-ups.

            // Enemies that are still fading in are covered by a bright, stretched flash.
            for (int i = 0; i < EnemyManager.MAX_ENEMIES; i++)
            {
                if (enemy_manager.enemy[i].alive)
                {
                    enemy = enemy_manager.enemy[i];
                    // Opacity is 1 − 0.3 × alpha, and height scales with alpha while width stays
                    // 1.7 × scale.x. At alpha 0.2 the flash is 0.94 opaque and 0.27 × scale.y
                    // tall; at alpha 0.9 it is 0.73 opaque and 1.215 × scale.y tall.
                    if (enemy.alpha < 1f)
                    {
                        c = HSBColor.ConvertToColor(enemy.c_hue + UnityEngine.Random.Range(-0.1f, 0.1f), enemy.c_saturation, 1f);
                        c.a = 1f - enemy.alpha * 0.3f;
                        scale.x = enemy.scale.x * 1.7f;
                        scale.y = enemy.scale.y * enemy.alpha * 1.35f;
                        // Megaspinners pass their rotation so the flash lines up with the rotated
                        // body drawn in DrawEnemiesBase.
                        if (enemy.type != EnemyType.MEGASPINNER)
                        {
                            DrawQuadRotated(enemy.position, scale, 0f, c, 51);
                        }
                        else
                        {
                            DrawQuadRotated(enemy.position, scale, enemy.rotation, c, 51);
                        }
                    }
                }
            }
            // Only burner-type enemies use beams at this time.
            float size_offset;
            // flare_size is 50 by 12 and is shared by the burner hit flare and the spread charge
            // flare.
            Vector2 flare_size = Vector2.right * 50f + Vector2.up * 12f;
            for (int i = 0; i < EnemyManager.MAX_ENEMIES; i++)
            {
                if (enemy_manager.enemy[i].alive)
                {
                    enemy = enemy_manager.enemy[i];
                    if (enemy.type == EnemyType.BURNER || enemy.type == EnemyType.MEGABURNER)
                    {
                        // refire below 60 opens the beam window. From 5 up to 60 the charging
                        // warning is drawn, below 5 the firing beam, and at 60 or above nothing.
                        if (enemy.refire < 60f)
                        {
                            if (enemy.refire < 5f)
                            {
                                // Two bars are drawn; a wider outer one and a thinner one inside of it.
                                size_offset = enemy.refire < 1f ? UnityEngine.Random.Range(0.77f, 0.83f) : 0.4f + (5f - enemy.refire) * 0.1f;
                                size_offset = enemy.fire_time > 0.1f ? size_offset : size_offset * ((0.02f + enemy.fire_time) * 8f);
                                c = HSBColor.ConvertToColor(UnityEngine.Random.Range(0f, 0.08f), 0.9f, 0.9f);
                                c.a = enemy.alpha;
                                // The outer bar and the inner bar, at 0.7 of its width, both end
                                // at beam_hit_pos.
                                DrawBurnerBar(enemy.position, enemy.scale * size_offset, c, enemy.flipped, enemy.beam_hit_pos);
                                c = HSBColor.ConvertToColor(UnityEngine.Random.Range(0.1f, 0.18f), 0.6f, 0.9f);
                                c.a = enemy.alpha;
                                DrawBurnerBar(enemy.position, enemy.scale * (size_offset * 0.7f), c, enemy.flipped, enemy.beam_hit_pos);
                                // scale is reused here as a position, placing the flare at the
                                // enemy's x and the beam's hit y. The flare is doubled in size for
                                // mega burners.
                                scale.x = enemy.position.x;
                                scale.y = enemy.beam_hit_pos;
                                size_offset = UnityEngine.Random.Range(1.1f, 1.3f) * (enemy.mega ? 2f : 1f);
                                DrawQuad(scale, flare_size * size_offset, c, 6);
                                // Sparks are released where the beam hits.
                                if (enemy.mega)
                                {
                                    // Mega burners pass a count of 3 where others pass 1, along
                                    // with larger leading values (35 against 20, 8.5 against 8).
                                    // Both aim along rotation + PI, and spawning repeats every
                                    // frame the firing beam is drawn.
                                    particle_manager.CreateParticleStreaks(ParticleType.CIRCLE_FADE, scale, 35f, 15f, 3, enemy.rotation + PI,
                                        Vector2.one * 8.5f, Vector2.one * -0.25f, 2f, 9f, 0.009f, 0.03f, 0.16f, 0.8f, 0.9f, 1f, 1.5f);
                                }
                                else
                                {
                                    particle_manager.CreateParticleStreaks(ParticleType.CIRCLE_FADE, scale, 20f, 15f, 1, enemy.rotation + PI,
                                        Vector2.one * 8f, Vector2.one * -0.25f, 1f, 7f, 0.009f, 0.03f, 0.16f, 0.8f, 0.9f, 1f, 1.5f);
                                }
                            }
                            else
                            {
                                // While the burner is charging, a single warning bar is drawn to the edge
                                // of the arena.
                                size_offset = enemy.refire < 50f ? UnityEngine.Random.Range(0.225f, 0.3f) : (60f - enemy.refire) * 0.025f;
                                c = HSBColor.ConvertToColor(UnityEngine.Random.Range(0.03f, 0.13f), 0.9f, 0.8f);
                                c.a = enemy.alpha;
                                // beam_hit_pos is set to 45 when flipped and to ARENA_BOTTOM
                                // otherwise, so the warning bar runs to that edge rather than to a
                                // previous hit point.
                                enemy.beam_hit_pos = enemy.flipped ? 45f : ARENA_BOTTOM;
                                DrawBurnerBar(enemy.position, enemy.scale * size_offset, c, enemy.flipped, enemy.beam_hit_pos);
                            }
                        }
                    }
                    else if (enemy.type == EnemyType.SPREAD)
                    {
                        // Spread enemies flare while refire is under 30, at size (40 − refire) ×
                        // 0.03, jittered up to 1.4 times. refire 10 gives 0.9 to 1.26 times the 50
                        // by 12 flare, and refire 29 gives 0.33 to about 0.46.
                        if (enemy.refire < 30f)
                        {
                            c = HSBColor.ConvertToColor(UnityEngine.Random.Range(0.65f, 0.95f), 0.7f, 0.9f);
                            c.a = enemy.alpha * 0.8f;
                            size_offset = (40f - enemy.refire) * 0.03f * UnityEngine.Random.Range(1f, 1.4f);
                            DrawQuad(enemy.position, flare_size * size_offset, c, 6);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both branches hand DrawBarVertical the bar end with the larger y and the length toward
        /// the smaller y. With the enemy at y 300 and hit_pos 600 unflipped, it passes y 600 and
        /// length 300; flipped with hit_pos 45, it keeps y 300 and passes length 255.
        /// </summary>
        private void DrawBurnerBar(Vector2 position, Vector2 scale, Color c, bool flipped, float hit_pos)
        {
            // Drawing one bar of a burner beam stretches it from the enemy to the hit position.
            float length = 0f;
            if (flipped)
            {
                length = position.y - hit_pos;
                // position.y stays the same.
            }
            else
            {
                length = hit_pos - position.y;
                // position is a Vector2 value parameter, so moving it here does not change the
                // enemy's position.
                position.y = hit_pos;
            }
            DrawBarVertical(position, scale, length, c, 48);
        }

        /// <summary>
        /// Draws the first num_player_projectiles entries of player_sorter in sorter order, each
        /// with its own rotation, colour and texture_index. No alive check is made here, so only
        /// entries within that count are drawn.
        /// </summary>
        private void DrawProjectilesPlayer()
        {
            Projectile projectile;
            for (int p = 0; p < projectile_manager.num_player_projectiles; p++)
            {
                projectile = projectile_manager.projectile[projectile_manager.player_sorter[p]];
                DrawQuadRotated(projectile.position, projectile.scale, projectile.rotation,
                    projectile.color, projectile.texture_index);
            }
        }
    }
}
