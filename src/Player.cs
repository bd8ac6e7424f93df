/*
 * Runs one player ship in an arena where the ship rides a bottom or top line, slides sideways,
 * warps vertically to the opposite line, fires spread shots and spends a segmented super meter on
 * missile bursts. Update drives each frame: while no respawn delay is pending it fades the ship
 * in, ticks its timers and the shield countdown, then calls ProcessInput, ShowMoveParticles,
 * UpdateColor, UpdateMotionPlayer and PlayerConstraints in that order. ProcessInput turns mouse or
 * axis input into movement, firing, super use, warps and pause. The `upgrade` levels feed the
 * speed, attraction, super-usage, shot-count, spread and refire tables, and the Upgrade methods
 * buy and refund those levels with `upgrade_points`. Create must run before Update, because the
 * constructor leaves the ship not alive and without a meter element.
 */
using UnityEngine;

namespace Crossfire {
public class Player : EntityBase
{
    // Game Vars
    public int player_num;

    // Display Vars
    public float alpha;
    public Color color_back;
    public Color color0;
    public Color color;
    public Color color2;
    public Color color3;
    public Vector2 scale;
    public float pulse;
    public float pulse_out;
    public float max_v_speed;
    public float max_h_speed;
    public float v_acceleration;
    public bool flipped;
    public bool flipping;
    public bool draw_flipped;
    public bool warping;
    public float warp_refire;
    public float shield_timer;
    public bool normal_controls = true;
    public int shield_count_down = 3;

    public float attraction;

    // Upgrades
    public int[] upgrade = new int[CrossfireGame.MAX_UPGRADES];
    public int upgrade_points;
    /// <summary>
    /// Read as rows of ten, one row per level: the cost of a slot at level L is at slot + 10 * L,
    /// and UpgradeCost clamps L to 3 to match the four rows. For example, NUMBER OF SHOTS (slot 2)
    /// at level 1 is index 12, which costs 5.
    /// </summary>
    public int[] upgrade_cost = new int[40] {4,2,4,3,4,1,1,3,3,1,  5,2,5,3,5,1,1,3,3,1,  6,2,6,4,6,1,1,3,3,1,  6,2,6,5,6,1,1,3,3,1}; 
    /// <summary>
    /// Order gives the slot numbers this class reads: 0 adds health, 1 picks the speed tables, 2
    /// adds shots, 4 shortens refire, 5 widens spread, 7 picks super drain, 8 adds super segments,
    /// and 9 picks attraction.
    /// </summary>
    public string[] upgrade_string = new string[CrossfireGame.MAX_UPGRADES] {"SHIP ARMOR",
                                                      "SHIP SPEED",
                                                      "NUMBER OF SHOTS",
                                                      "SHOT POWER",
                                                      "FIRING RATE",
                                                      "SHOT SPREAD",
                                                      "SHOT SPEED",
                                                      "SUPER POWER",
                                                      "SUPER SEGMENTS",
                                                      "GEM MAGNETISM"};

    public bool power_active;
    /// <summary>
    /// Fill of the segment currently charging, from 0 to 1; UpdateSuperMeter turns a full meter
    /// into one entry of segments_full.
    /// </summary>
    public float orb_meter;

    public int super_segments;
    /// <summary>
    /// Count of charged super segments, capped at super_segments; BeginUsePower spends one per
    /// activation.
    /// </summary>
    public int segments_full;

    public float meter_flash;

    // Damage
    public int health;
    /// <summary>
    /// Counts down in FRAMETIME_RATIO units; while it is above zero ApplyDamage records the hit but
    /// takes no health.
    /// </summary>
    public float damage_flash;
    public static float[] DAMAGE_FLASH = new float[6] {0.8f,0.8f,0,0,0,0.8f};

    /// <summary>
    /// Both values are only zeroed in Respawn.
    /// </summary>
    public float vibr_left;
    public float vibr_right;

    /// <summary>
    /// Index of this ship's power meter in the second UI manager, or -1 once Destroy has released
    /// it; Update writes orb_meter into it only while the index is valid.
    /// </summary>
    public int ui_meter;

    // Movement
    public float refire;
    /// <summary>
    /// The speed tables are indexed by the speed upgrade level upgrade[1], so that level has to
    /// stay within 0..4.
    /// </summary>
    public static float[] MAX_H_SPEED = new float[5] {7.0f,8.5f,10.0f,12.0f,14.0f};
    public static float[] MAX_H_SPEED_MOUSE = new float[5] {8.0f,10.0f,12.0f,15.0f,18.0f};
    public static float[] MAX_V_SPEED = new float[5] {35.0f,40.0f,45.0f,50.0f,55.0f};
    /// <summary>
    /// Margin kept from the arena's 0 and 1280 x edges; it is used both for clamping the ship and
    /// for clamping the mouse target.
    /// </summary>
    public static float PLAYER_SIDE_BUFFER = 80.0f;
    /// <summary>
    /// Keyboard and gamepad top speed is the table value times this factor, e.g. 7 * 1.1 = 7.7 at
    /// speed level 0.
    /// </summary>
    public float accel_factor = 1.1f;
    /// <summary>
    /// Non-zero while waiting to respawn; Update spends it and calls Respawn once it reaches zero.
    /// </summary>
    public float respawn_delay;
    /// <summary>
    /// Health snapshot taken by SaveHealth and restored, capped to the current maximum, by
    /// UpdateHealth.
    /// </summary>
    public int original_health;

    public float warp_effect_counter;

    public int accel_dir;
    public int superfire_count;

    public bool warp_blocked;

    /// <summary>
    /// Both attraction tables are indexed by the magnetism level upgrade[9]; ProcessInput sets
    /// attraction from the second table every frame, and a warp landing sets it to 10 times the
    /// first.
    /// </summary>
    public float[] attraction_upgrade = new float[5] {0.75f,1.0f,1.2f,1.4f,1.6f};
    public float[] attraction_no_fire = new float[5] {7.0f,15.0f,29.0f,44.0f,60.0f};

    public float player_mouse;
    /// <summary>
    /// Screen-pixel distance from the ship to the mouse slider, signed; it drives both the
    /// horizontal push and the mouse speed multiplier.
    /// </summary>
    public float mouse_gap;
    public float mouse_x = Screen.width / 2f;
    public float old_mouse_x = Screen.width / 2f;
    /// <summary>
    /// Converts screen pixels to the 1280-wide arena units, e.g. a 1920-pixel screen gives 0.667;
    /// ProcessInput recomputes it so a resized window is picked up.
    /// </summary>
    public float mouse_scale = 1280f / Screen.width;

    public Vector2 move_vec = Vector2.zero;

    public bool power_alternate;
    public float super_refire;

    /// <summary>
    /// Only stores the game; the ship stays not alive until Create or Respawn runs.
    /// </summary>
    public Player(CrossfireGame g)
    {
        game = g;
        alive = false;
    }
    
    /// <summary>
    /// Initializes a ship for a new run: Respawn resets its transient state, then position and
    /// facing are set from the player number.
    /// </summary>
    public void Create(Vector2 p, int p_num)
    {
        Respawn(p, p_num);

        // When the game asks for fresh upgrades, all levels are zeroed and points are reloaded;
        // otherwise earlier purchases carry over.
        if (game.new_upgrades)
        {
            upgrade_points = game.GetUpgradePoints();

            for (int i = 0; i < CrossfireGame.MAX_UPGRADES; i++) {
                upgrade[i] = 0;
            }
        }
        
        // Runs after any upgrade reset so the armor level counted in the maximum is the current
        // one.
        health = GetHealthMax();

        if (player_num == 0) {
            position = p;
            flipped = false;
            rotation = 0f;
        }
        else {
            // The second player is mirrored about the arena's center line, e.g. p.y = 600 with
            // center y = 360 gives 600 - 2 * 240 = 120, and starts upside down.
            position = p - Vector2.up * 2 * (p.y - CrossfireGame.ARENA_CENTER.y);
            flipped = true;
            rotation = Mathf.PI;
        }
    }

    // Super Gem Constants
    public float[] super_usage = new float[] {0.012f, 0.0115f, 0.011f, 0.0105f, 0.010f};

    /// <summary>
    /// Remaining fuel of an active super, set to 1 by BeginUsePower and drained by UsePower; while
    /// it is above zero normal fire is blocked.
    /// </summary>
    public float orb_meter_active;

    /// <summary>
    /// Resets motion, timers and meters and makes the ship alive, but it leaves health, upgrades,
    /// flipped and x position untouched, so a respawned ship keeps its side.
    /// </summary>
    public void Respawn(Vector2 p, int p_num)
    {
        player_num = p_num;
        entity_num = player_num;
        
        // A zero alpha starts the fade-in in Update, which plays the spawn cue on its first frame.
        alpha = 0f;
        UpdateColor();
        size = 26f;
        scale.x = scale.y = 29f;
        
        direction = Vector2.zero;
        movement = Vector2.zero;
        speed = 0f;

        // Warp is unavailable until this drains in FRAMETIME_RATIO units.
        warp_refire = 5f;

        max_v_speed = 35f;
        max_h_speed = MAX_H_SPEED[0];

        max_speed = max_h_speed;
        // Vertical push per frame during a warp, 35 * 0.2 = 7; UpdateSpeed changes max_v_speed but
        // never this.
        v_acceleration = MAX_V_SPEED[0] * 0.2f;

        flipping = false;
        draw_flipped = false;
        warping = false;

        vibr_left = 0;
        vibr_right = 0;

        refire = 10;

        attraction = 5;
        power_active = false;
        orb_meter = 0f;
        pulse = 0f;
        pulse_out = 0.5f;
        meter_flash = 0f;

        respawn_delay = 0f;
        shield_timer = 0f;

        alive = true;
        
        // Snaps y to the line for the current flipped value before the meter element is placed.
        PlayerConstraints();

        // Base segment count; UpdateSuperMeter raises it to 2 plus the super-segment level on the
        // next input pass.
        super_segments = 2;
        segments_full = 0;

        orb_meter_active = 0f;

        ui_meter = game.ui_manager[1].CreateUIElement(position, 1000, UIElementType.POWER_METER);
    }

    /// <summary>
    /// Plays the non-fatal hit effects and starts the post-hit window, sized from the difficulty
    /// table, during which ApplyDamage takes no more health.
    /// </summary>
    public void DamageMe() {
        game.particle_manager.CreateDotPulse(ParticleType.CIRCLE_FADE, position, 70, 3.5f, 5.0f, 0.005f, Vector2.one * 7, -0.035f, -0.05f, 0.55f, 0.7f, 0.8f, 1f, 0.2f, 0.25f);
        
        game.particle_manager.CreateParticlePulse(54, position, Vector2.zero, 0f, 0f, rotation, 0.0f, scale, scale * 0.02f, 0.5f, 0.76f, 0.8f, 1f, 0.9f);
        game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0f, 0f, rotation, 0.0f, scale, scale * 0.04f, 0.5f, 0.76f, 0.8f, 1f, 0.9f);

        Vector2 mod_1 = Vector2.right * 3.5f + Vector2.up * 50f;
        Vector2 mod_2 = Vector2.right * -0.02f + Vector2.up * -0.5f;
        
        game.particle_manager.CreatePulseBurst(ParticleType.BLOCK_2, position, 50, 6.0f, 8.0f, 0.005f, mod_1, mod_2, 0.55f, 0.7f, 0.7f, 0.9f, 0.18f, 0.2f);
        game.particle_manager.CreatePulseBurst(23, position, 35, 4.0f, 5.0f, 0.0065f, mod_1, mod_2 * 0.5f, 0.55f, 0.7f, 0.7f, 1.0f, 0.2f, 0.25f);

        game.camera.PlayShake(CameraShakeType.BIG_EXPLOSION, 0.75f, true);

        game.audio.PlayCue(19, position);

        damage_flash = game.d_player_flash[game.difficulty];

        // Raises the global brightness to at least 0.5 without lowering a stronger overload
        // already in effect.
        game.brightness_overload = Mathf.Max(game.brightness_overload, 0.5f);
    }

    /// <summary>
    /// Kills the ship with a larger explosion, frees its power meter element and hides it; it does
    /// not set respawn_delay.
    /// </summary>
    public void Destroy()
    {
        alive = false;
        
        game.particle_manager.CreateDotPulse(ParticleType.CIRCLE_FADE, position, 150, 0.5f, 4.0f, 0.007f, Vector2.one * 7.5f, -0.03f, -0.045f, 0.55f, 0.7f, 0.8f, 1.0f, 0.2f, 0.25f);
        game.particle_manager.CreateDotPulse(ParticleType.CIRCLE_FADE, position, 150, 5.0f, 5.5f, 0.006f, Vector2.one * 7.5f, -0.03f, -0.045f, 0.55f, 0.7f, 0.8f, 1.0f, 0.2f, 0.25f);

        //Explosion Inner Core
        game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0f, 0f, rotation, 0.0f, scale, scale * 0.03f, 0.5f, 0.76f, 0.85f, 1f, 0.8f);
        //Explosion Outer Glow
        game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0f, 0f, rotation, 0.0f, scale, scale * 0.05f, 0.5f, 0.76f, 0.8f, 1f, 0.775f);
        //Explosion Lip Outer
        game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0f, 0f, rotation, 0.0f, scale, scale * 0.07f, 0.5f, 0.76f, 0.75f, 1f, 0.75f);

        Vector2 mod_1 = Vector2.right * 3.5f + Vector2.up * 60f;
        Vector2 mod_2 = Vector2.right * -0.02f + Vector2.up * -0.5f;
        game.particle_manager.CreatePulseBurst(22, position, 75, 6.5f, 8.5f, 0.005f, mod_1, mod_2, 0.55f, 0.7f, 0.8f, 0.9f, 0.18f, 0.2f);
        game.particle_manager.CreatePulseBurst(ParticleType.BLOCK_2, position, 80, 3.0f, 6.0f, 0.0065f, mod_1, mod_2 * 0.5f, 0.55f, 0.7f, 0.8f, 1.0f, 0.175f, 0.25f);

        game.camera.PlayShake(CameraShakeType.BIG_EXPLOSION, 1.25f, true);

        game.audio.PlayCue(20, position);

        if(ui_meter > -1) {
            game.ui_manager[1].Destroy(ui_meter);
            ui_meter = -1;
        }

        alpha = 0f;
    }

    // Update is called once per frame
    public void Update()
    {
        // A zero respawn_delay means the ship is active; any other value means it is waiting to
        // respawn.
        if(respawn_delay == 0) {
            // Fade-in runs after spawning and after PlayHeal lowers alpha; damage is blocked
            // throughout, because damage_flash is held at 121 each frame of it.
            if(alpha < 1f) {
                // Exact zero occurs only on the first fade frame after Respawn, Destroy or
                // FakeWarp set it, so the spawn cue plays once.
                if(alpha == 0) {
                    game.audio.PlayCue(21, position);           
                }

                if(alpha > 0f) {
                    // The ring starts at twice the ship scale times (2 - alpha) and shrinks as
                    // alpha climbs, e.g. 58 * 1.5 = 87 at alpha 0.5.
                    game.particle_manager.CreateParticlePulse(13, position, Vector2.zero, 0f, 0f, rotation, 0.0f, scale * 2f * (2f - alpha), scale * -0.08f, 0.6f, 0.66f, 0.8f, 0f, Random.Range(-0.6f, -0.7f));
                }
            
                // Mathf.Min lands alpha on exactly 1, which makes the equality test below true on
                // the single frame the fade completes.
                alpha = Mathf.Min(1f, alpha + 1f * CrossfireGame.FRAMETIME_ACTUAL);

                damage_flash = 121;

                if(alpha == 1f) {
                    game.particle_manager.CreateParticlePulse(13, position, Vector2.zero, 0f, 0f, rotation, 0.0f, scale, scale * 0.02f, 0.5f, 0.76f, 0.8f, 0.8f, 1.4f);
                }
            }

            // Advances a fixed 0.05 radians per frame, not scaled by frame time, and wraps at 2π;
            // pulse_out then swings between 0 and 1 for the color cycle.
            pulse = (pulse + 0.05f) % (2 * Mathf.PI);
            pulse_out = 0.5f + Mathf.Sin(pulse) * 0.5f;
            refire = Mathf.Max(0, refire - 1f * CrossfireGame.FRAMETIME_RATIO);

            meter_flash = Mathf.Max(0f, meter_flash - CrossfireGame.FRAMETIME_ACTUAL * 0.75f);

            damage_flash = Mathf.Max(0, damage_flash - CrossfireGame.FRAMETIME_RATIO);

            // The shield lasts 11 seconds from StartShieldTimer, and while it runs each frame
            // clears a radius of 50 around the ship through PlayerSplash.
            if(shield_timer > 0) {
                shield_timer = Mathf.Max(0f, shield_timer - CrossfireGame.FRAMETIME_ACTUAL);

                if(shield_timer > 0) {
                    game.projectile_manager.PlayerSplash(position, 50f, true);

                    // shield_count_down steps 3, 2, 1, 0 as the timer falls below 3, 2 and 1
                    // seconds, so a warning burst and cue play once per remaining second.
                    if(shield_timer < shield_count_down) {
                        shield_count_down--;
                        game.particle_manager.CreateGradientPulseOffset(9, position, 20, 40f, 43f, 1f, 1.5f, 0.007f, Vector2.up * 25f + Vector2.right * 4f, Vector2.up * -0.5f + Vector2.right * -0.08f, 1.5f, .15f, .2f, 0.8f, 1f, 0.4f);
                        game.audio.PlayCue(40, position);
                    }
                    
                    game.particle_manager.CreateGradientPulseOffset(9, position, 1, 40f, 43f, 0.1f, 0.5f, 0.005f, Vector2.up * 25f + Vector2.right * 4f, Vector2.up * -0.5f + Vector2.right * -0.08f, 1.5f, .15f, .2f, 0.8f, 1f, 0.5f);
                }
                else {
                    game.particle_manager.CreateParticlePulse(48, position, Vector2.zero, 0f, 0f, 0f, 0f, Vector2.one * 40f, Vector2.one * 5f, 0.05f, 0.3f, 0.7f, 0.6f, 1.2f);
                    game.particle_manager.CreateParticlePulse(46, position, Vector2.zero, 0f, 0f, rotation, 1.5f, Vector2.one * 44f, Vector2.one * 1.5f, 0.05f, 0.3f, 0.8f, 0.5f, 1f);

                    game.particle_manager.CreateGradientPulseOffset(9, position, 20, 40f, 43f, 1f, 1.5f, 0.007f, Vector2.up * 25f + Vector2.right * 4f, Vector2.up * -0.5f + Vector2.right * -0.08f, 1.5f, .15f, .2f, 0.8f, 1f, 0.4f);
                    game.particle_manager.CreateGradientPulseOffset(9, position, 40, 40f, 45f, 2f, 6f, 0.005f, Vector2.up * 30f + Vector2.right * 6f, Vector2.up * -0.5f + Vector2.right * -0.08f, 1.5f, .15f, .2f, 0.8f, 1f, 0.25f);
                    
                    game.camera.PlayShake(CameraShakeType.WARP_FAIL, 0.1f, false);

                    game.projectile_manager.PlayerSplash(position, 550f, false);

                    game.audio.PlayCue(26, position);
                }
            }

            // Order matters: input sets movement, motion applies it, and constraints then clamp
            // the new position and may end a warp on the same frame.
            ProcessInput();
            ShowMoveParticles();
            UpdateColor();
            UpdateMotionPlayer();
            PlayerConstraints();

            // Draws the opposite orientation while warping, because flipped is toggled when the
            // warp starts but the ship only lands later.
            if(flipped && !warping || !flipped && warping) {
                draw_flipped = true;
            }
            else {
                draw_flipped = false;
            }

            if(ui_meter > -1) {
                game.ui_manager[1].ui_element[ui_meter].anim_state = orb_meter;
            }
        }
        else {
            // The countdown is clamped at zero, so after Respawn the next Update takes the active
            // branch.
            respawn_delay = Mathf.Max(0, respawn_delay - CrossfireGame.FRAMETIME_ACTUAL);

            if(respawn_delay <= 0) {
                // Respawns at the arena center x; the y is snapped to the side given by the
                // unchanged flipped flag.
                Respawn(CrossfireGame.ARENA_CENTER, player_num);
            }
        }
    }

    /// <summary>
    /// Gives 11 seconds of shield and rearms the three-step countdown used in Update.
    /// </summary>
    public void StartShieldTimer() {
        shield_timer = 11f;
        shield_count_down = 3;

        game.audio.PlayCue(27, position);
    }

    /// <summary>
    /// SaveHealth and UpdateHealth form a pair around upgrade changes.
    /// </summary>
    public void SaveHealth() {
        original_health = health;
    }

    public void UpdateHealth() {
        // Restores the saved health but never above the new maximum, e.g. saved 5 with a maximum
        // lowered to 4 gives 4; it never raises health above the snapshot.
        health = Mathf.Min(GetHealthMax(), original_health);
    }

    public int GetHealthMax() {
        // Difficulty base health plus one per armor level.
        return game.d_player_health[game.difficulty] + upgrade[0];
    }

    /// <summary>
    /// Called each input pass so that changes to the segment level take effect at once.
    /// </summary>
    public void UpdateSuperMeter() {
        super_segments = 2 + upgrade[8];
        // Drops charged segments that exceed a lowered segment count.
        segments_full = Mathf.Min(super_segments, segments_full);

        // With every segment charged there is nothing to fill, so the partial meter is discarded;
        // otherwise a full meter becomes a segment, e.g. 2 segments with 1 full and orb_meter 1.0
        // give 2 full and orb_meter 0.
        if(segments_full == super_segments) {
            orb_meter = 0;
        }
        else if(orb_meter >= 1.0f) {
            segments_full++;
            orb_meter = 0;
        }
    }

    /// <summary>
    /// All five colors shift hue with pulse_out, so they cycle together with the pulse.
    /// </summary>
    public void UpdateColor() {
        color_back = HSBColor.ConvertToColor(0.6f + pulse_out * 0.06f, 1f, 0.3f);
        color0 = HSBColor.ConvertToColor(0.6f + pulse_out * 0.04f, 0.9f, 0.5f);

        color = HSBColor.ConvertToColor(0.65f - pulse_out * 0.06f, 0.8f, 0.5f + 0.5f);
        color2 = HSBColor.ConvertToColor(0.65f - pulse_out * 0.06f, 0.6f, 0.5f + 0.5f);
        color3 = HSBColor.ConvertToColor(0.6f + pulse_out * 0.1f, 0.2f, 1.0f);
    }

    /// <summary>
    /// Lowering alpha below 1 reruns Update's fade-in from 0.75 without the spawn cue, holding
    /// damage off until it ends.
    /// </summary>
    public void PlayHeal() {
        alpha = Mathf.Min(0.75f, alpha);
    }

    /// <summary>
    /// Charges the cost for the current level, then raises the level; UpgradeRemove refunds the
    /// same amount.
    /// </summary>
    public bool UpgradeAdd(int u) {
        if((upgrade_points >= UpgradeCost(u, false)) && upgrade[u] < game.MaxUpgrade()) {
            upgrade_points -= UpgradeCost(u, false);

            upgrade[u]++;

            return true;
        }
            
        return false;
    }

    /// <summary>
    /// Same test as UpgradeAdd without spending anything.
    /// </summary>
    public bool CanUpgradeAdd(int u) {
        if((upgrade_points >= UpgradeCost(u, false)) && upgrade[u] < game.MaxUpgrade()) {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// `next` previews the following level; the result is clamped to 3 because the cost table has
    /// four level rows, e.g. level 3 with next set still reads row 3.
    /// </summary>
    public int UpgradeCost(int upgrade_slot, bool next) {
        int level = Mathf.Min(upgrade[upgrade_slot] + (next ? 1 : 0), 3);

        return UpgradeCostLevel(upgrade_slot, level);
    }

    public int UpgradeCostLevel(int upgrade_slot, int level) {
        return upgrade_cost[upgrade_slot + CrossfireGame.MAX_UPGRADES *  level];
    }

    /// <summary>
    /// Sums what each purchased level cost, matching UpgradeAdd, e.g. armor at level 2 costs 4 + 5
    /// = 9.
    /// </summary>
    public int UpgradeSpent() { 
        int sum = 0;

        for(int i = 0; i < CrossfireGame.MAX_UPGRADES; i++) {
            for(int j = 1; j <= upgrade[i]; j++) {
                sum += UpgradeCostLevel(i, j - 1);
            }
        }

        return sum;
    }

    /// <summary>
    /// Sums costs from `level` down to the current level, stopping with 0 once level drops below
    /// it, e.g. slot 2 at level 1 with level 2 gives 6 + 5 = 11.
    /// </summary>
    public int TotalCost(int upgrade_slot, int level) {
        if (level < upgrade[upgrade_slot])
            return 0;

        return UpgradeCostLevel(upgrade_slot, level) + TotalCost(upgrade_slot, level - 1);
    }

    /// <summary>
    /// Lowers the level first so that the refund reads the same cost row that UpgradeAdd charged,
    /// e.g. armor 2 to 1 returns 5.
    /// </summary>
    public bool UpgradeRemove(int u) {
        if (upgrade[u] > 0) {
            upgrade[u]--;

            upgrade_points += UpgradeCost(u, false);

            return true;
        }
            
        return false;
    }

    /// <summary>
    /// Spawns the warp trail and consumes the one-frame flipping flag set when a warp starts.
    /// </summary>
    public void ShowMoveParticles() {
        if(warping) {
            warp_effect_counter += CrossfireGame.FRAMETIME_RATIO;

            // Emits a trail roughly every half unit of frame ratio; the streak count grows by one
            // per two speed levels by integer division.
            if(warp_effect_counter >= 0.5f) {
                warp_effect_counter = 0;
                game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0f, 0f, rotation, 0.0f, scale, Vector2.one * -0.01f, 0.58f, 0.67f, 0.9f, 0.55f, 3f);

                Vector2 mod_1 = Vector2.right * 3.5f + Vector2.up * 50f;
                Vector2 mod_2 = Vector2.right * -0.02f + Vector2.up * -0.5f;

                game.particle_manager.CreateParticleStreaks(ParticleType.BLOCK_2, position, 25f, 20f, 3 + upgrade[1] / 2, rotation, mod_1, mod_2, 2f, 10f, 0.015f, 0.55f, 0.7f, 0.8f, 1f, 1.25f, 2f);
            }
        }

        if(flipping) {
            flipping = false;

            game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0f, 0f, rotation, 0.0f, scale, Vector2.one * 0.5f, 0.6f, 0.66f, 0.8f, 0.55f, 1.02f);
            game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0f, 0f, rotation, 0.0f, scale, Vector2.one * 1.0f, 0.6f, 0.66f, 0.8f, 0.55f, 1.01f);
            game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0f, 0f, rotation, 0.0f, scale, Vector2.one * 1.5f, 0.6f, 0.66f, 0.8f, 0.55f, 1f);
        }
    }

    /// <summary>
    /// Pins the ship to its line when not warping, ends a warp when it reaches the target line and
    /// keeps x inside the side margins.
    /// </summary>
    public void PlayerConstraints() {
        if (!warping) { 
            movement.y = 0f;

            if (flipped) { 
                // With size 26 the top line is y = 71 and the bottom line is ARENA_BOTTOM - 26; y
                // grows downward.
                position.y = 45f + size;
            }
            else { 
                position.y = CrossfireGame.ARENA_BOTTOM - size;
            }
        }
        else { 
            // The 0.1 tolerance lets the ship sit exactly on a line without counting as overshoot;
            // landing ends the warp only at the line that matches the already toggled flipped
            // flag.
            if (position.y < 45f + size - 0.1f) { 
                position.y = 45f + size;

                if(flipped) {
                    warping = false;
                    rotation = Mathf.PI;
                    WarpHitEffects();
                }
            }
            else if (position.y > CrossfireGame.ARENA_BOTTOM - size + 0.1f) { 
                position.y = CrossfireGame.ARENA_BOTTOM - size;

                if(!flipped) { 
                    warping = false;
                    rotation = 0f;
                    WarpHitEffects();
                }
            }
        }
            
        bool fix_x = false;
        float clamped_x = position.x;

        // With size 26 the allowed x range is 106 to 1174; hitting either edge also zeroes
        // sideways movement so SetMoveSpeed's easing starts fresh.
        if(position.x < 0f + size + PLAYER_SIDE_BUFFER) {
            fix_x = true;
            clamped_x = 0f + size + PLAYER_SIDE_BUFFER;
        }
        else if(position.x > 1280f - size - PLAYER_SIDE_BUFFER) {
            fix_x = true;
            clamped_x = 1280f - size - PLAYER_SIDE_BUFFER;
        }

        if(fix_x) {
            movement.x = 0f;
            position.x = clamped_x;
        }
    }

    /// <summary>
    /// Plays warp-style effects, then hides the ship and takes it out of play at the arena center
    /// x.
    /// </summary>
    public void FakeWarp() {
        game.particle_manager.CreateParticlePulse(48, position, Vector2.zero, 0, 0, 0, 0, scale, Vector2.one * 1.7f, 0.55f, 0.75f, 0.7f, 0.7f, 1.2f);
        game.particle_manager.CreateParticlePulse(48, position, Vector2.zero, 0, 0, 0, 0, scale * 0.5f, Vector2.one * 3, 0.55f, 0.75f, 0.7f, 0.7f, 1.2f);

        game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0, 0, rotation, 0.0f, scale, Vector2.one * 0.2f, 0.58f, 0.68f, 0.8f, 0.9f, 1.1f);
        game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0, 0, rotation, 0.0f, scale, Vector2.one * 0.4f, 0.58f, 0.68f, 0.8f, 0.85f, 1.1f);
        game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0, 0, rotation, 0.0f, scale, Vector2.one * 0.6f, 0.58f, 0.68f, 0.8f, 0.8f, 1.1f);
        game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0, 0, rotation, 0.0f, scale * 1.1f, Vector2.one, 0.58f, 0.68f, 0.8f, 1.0f, 1.1f);
    
        game.camera.PlayShake(CameraShakeType.BIG_EXPLOSION, 0.6f, true);

        game.audio.PlayCue(38, position);

        alpha = 0f;
        position.x = CrossfireGame.ARENA_CENTER.x;
        alive = false;
    }

    /// <summary>
    /// Landing effects from a warp: bursts, a shake, a boost to attraction for that frame and
    /// refire and warp cooldowns of 12.
    /// </summary>
    public void WarpHitEffects() {
        game.particle_manager.CreateParticlePulse(48, position, Vector2.zero, 0, 0, 0, 0, scale, Vector2.one * 1.7f, 0.55f, 0.75f, 0.7f, 0.7f, 1.2f);

        Vector2 mod_1 = Vector2.up * 45f + Vector2.right * 3f;
        Vector2 mod_2 = Vector2.zero;
        mod_2.x = -0.04f;
        mod_2.y = -1f;

        game.particle_manager.CreateParticleStreaks(ParticleType.BLOCK_2, position, 30, 20, 20, Mathf.PI, mod_1, mod_2, 2.5f, 6.5f, 0.005f, 0.55f, 0.7f, 0.8f, 1.5f, 1.5f, 2.5f);
        game.particle_manager.CreateParticleStreaks(ParticleType.BLOCK_2, position, 30, 20, 20, 0, mod_1, mod_2, 2.5f, 6.5f, 0.005f, 0.55f, 0.7f, 0.8f, 1.5f, 1.5f, 2.5f);

        mod_1.y = 55f;
        game.particle_manager.CreateParticleStreaks(9, position, 30, 30, 10, 0, mod_1, mod_2, 0, 0, 0.005f, 0.55f, 0.7f, 0.8f, 1.5f, 1.5f, 2.0f);
    
        game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0, 0, rotation, 0.0f, scale, Vector2.one * 0.2f, 0.58f, 0.68f, 0.8f, 0.9f, 1.1f);
        game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0, 0, rotation, 0.0f, scale, Vector2.one * 0.4f, 0.58f, 0.68f, 0.8f, 0.85f, 1.1f);
        game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0, 0, rotation, 0.0f, scale, Vector2.one * 0.6f, 0.58f, 0.68f, 0.8f, 0.8f, 1.1f);
         
        game.audio.PlayCue(37, position);

        game.camera.PlayShake(CameraShakeType.PLAYER_HIT, 1.0f, false);

        attraction = 10f * attraction_upgrade[upgrade[9]];
        refire = 12;

        warp_refire = 12;

        // With unlock 6 the landing also clears a 70-wide column through projectiles and enemies,
        // drawn as a tall thin wipe; without it only a small splash around the ship is cleared.
        if(game.unlocks.unlock_complete[6]) {
            Vector2 wipe_p = position;
            wipe_p.y = CrossfireGame.ARENA_CENTER.y * 0.6f;

            Vector2 wipe_scale = 630f * Vector2.up;
            wipe_scale.x = 9f;
				
            game.particle_manager.CreateParticlePulse(59, wipe_p, Vector2.zero, 0, 0, rotation, 0.0f, wipe_scale, Vector2.right * 3f, 0.58f, 0.68f, 0.9f, 0.8f, 2.5f);
            game.particle_manager.CreateParticlePulse(59, wipe_p, Vector2.zero, 0, 0, rotation, 0.0f, wipe_scale, Vector2.right * 1.25f, 0.58f, 0.68f, 0.8f, 0.8f, 1.9f);

            game.projectile_manager.WarpWipe(position.x, 70f);
            game.enemy_manager.WarpWipe(position.x, 70f);
        }
        else {
            game.projectile_manager.PlayerSplash(position, 45f, false);
        }
    }

    /// <summary>
    /// Splits movement into a unit direction and a speed, clamps the speed and adds the result,
    /// scaled by FRAMETIME_RATIO, to position.
    /// </summary>
    public void UpdateMotionPlayer() {
            // A NaN component would spread to the position, so motion is reset instead.
            if (!float.IsNaN(movement.x) && !float.IsNaN(movement.y))
                speed = movement.magnitude;
            else { 
                movement = Vector2.zero;
                speed = 0f;
            }

            direction = movement;

            if (speed > 0f) { 
                direction.x = movement.x / speed;
                direction.y = movement.y / speed;
            }
            else { 
                direction.x = 0f;
                direction.y = 0f;
            }

            //Max Speed Logic
            max_speed = warping ? max_v_speed : max_h_speed;

            if (max_speed > 0f && speed > max_speed) {
                speed = max_speed;
            }

            if (speed < min_speed) {
                speed = min_speed;
            }

            movement.x = direction.x * speed;
            movement.y = direction.y * speed;

        position.x += movement.x * CrossfireGame.FRAMETIME_RATIO;
        position.y += movement.y * CrossfireGame.FRAMETIME_RATIO;
    }

    /// <summary>
    /// Hits count only during sub_state 3, without the invincibility cheat and with no shield;
    /// hit_count rises even when the post-hit window absorbs the damage.
    /// </summary>
    public void ApplyDamage() {
        if(game.sub_state == 3 && !game.cheat_inv && shield_timer <= 0f) {
            game.hit_count++;

            if(damage_flash <= 0f) {
                health--;

                // At zero health the ship is destroyed, otherwise it gets the shorter hit effect
                // and a new damage window.
                if(health <= 0) {
                    Destroy();
                }
                else {
                    DamageMe();
                }
            }
        }
    }

    /// <summary>
    /// Eases sideways velocity toward the target, keeping 65% of the old value and adding 35% of
    /// the target, e.g. from 0 toward 7.7 gives 2.695 and then 4.447.
    /// </summary>
    public void SetMoveSpeed(float spd) {
        float target = spd * max_h_speed;

        movement.x = movement.x * quick_out + target * quick_in;
    }

    public void UpdateSpeed() {
        // Mouse top speed grows with distance to the cursor, e.g. level 0 with a 200-pixel gap
        // gives 8 * max(1, 2) = 16.
        if(game.mouse_controls) {
            max_h_speed = Player.MAX_H_SPEED_MOUSE[upgrade[1]] * Mathf.Max(1, Mathf.Abs(mouse_gap * MOUSE_ACCEL[upgrade[1]]));
        }
        else {
            max_h_speed = Player.MAX_H_SPEED[upgrade[1]] * accel_factor;
        }

        max_v_speed = Player.MAX_V_SPEED[upgrade[1]];
    }

    public static float quick_in = 0.35f;
    /// <summary>
    /// Static initializers run in textual order, so quick_in is already 0.35 and this is 0.65.
    /// </summary>
    public static float quick_out = 1f - quick_in;

    public static float[] MOUSE_ACCEL = new float[5] { 0.010f, 0.015f, 0.020f, 0.025f, 0.030f};

    /// <summary>
    /// Reads this frame's input and applies it in order: speed caps, movement, super meter, super
    /// and normal fire, warp, then pause.
    /// </summary>
    public void ProcessInput() {
        Vector2 accel = Vector2.zero;

        old_mouse_x = mouse_x;
        mouse_x = game.camera.mouse_slider_x;
        if(game.mouse_controls) {
            mouse_scale = 1280f / Screen.width;

            // player_mouse is the mouse target in arena units, clamped to the same side margins as
            // the ship.
            player_mouse = Mathf.Clamp(mouse_x * mouse_scale, 0f + size + PLAYER_SIDE_BUFFER, 1280f - size - PLAYER_SIDE_BUFFER);
            float player_screen_x = position.x / mouse_scale;

            // The gap is measured in screen pixels, so the ship position is converted back from
            // arena units first.
            mouse_gap = mouse_x - player_screen_x;

            accel.x = mouse_gap * 0.030f;
        }
        else {
            // Applies a 0.2 dead zone and rescales the rest to 0..1, e.g. 0.6 becomes 0.5 and 0.1
            // becomes 0.
            accel.x = Mathf.Clamp(Input.GetAxisRaw ("Horizontal"), -1, 1);

            if (accel.x > 0) {
                accel.x = Mathf.Max(0f, (Mathf.Abs(accel.x) - 0.2f) / 0.8f);
            }
            else {
                accel.x = -Mathf.Max(0f, (Mathf.Abs(accel.x) - 0.2f) / 0.8f);
            }
        }

        UpdateSpeed();

        // Warping pushes along y only, toward the top line when flipped and toward the bottom
        // otherwise, and sideways input is ignored for the whole warp.
        if(warping) {
            if (flipped) {
                AddMotion(v_acceleration * -1f * Vector2.up);
            }
            else
                AddMotion(v_acceleration * 1f * Vector2.up);
        }
        else {
            SetMoveSpeed(accel.x);
        }

        attraction = attraction_no_fire[upgrade[9]];

        UpdateSuperMeter();

        // A new super can start only after the previous one has fully drained.
        if(game.PressedSuperFire() && orb_meter_active <= 0) {
            game.overlay_fade_super = 1f;
            if(segments_full > 0) {
                BeginUsePower();

                game.used_super++;
            }
            else {
                OutOfAmmoPulse();
            }
        }

        if(orb_meter_active > 0) {
            UsePower();
            power_active = true;
        }
        else {
            power_active = false;
        }

        if(game.PressingFire()) {
            // Normal shots are suppressed while warping or while a super is firing.
            if(!warping && !power_active) {
                MaybeFire();
            }
        }

        // A warp needs the cooldown to have drained; movement.x is zeroed so the ship travels
        // straight up or down.
        if(game.PressedWarp() && warp_refire <= 0 && !warping) {
            game.overlay_fade_warp = 1f;
            warp_blocked = false;
            movement.x = 0;
            warping = true;

            game.used_warp = true;
            game.used_warp2++;

            // Rotation keeps the pre-warp facing because flipped is toggled only afterward; the
            // landing in PlayerConstraints sets the new facing.
            rotation = flipped ? Mathf.PI : 0;
            flipped = !flipped;
            flipping = true;

            game.enemy_manager.PlayerWarp(this);

            game.audio.PlayCue(38, position);

            game.achievements.AchieveAdd(0);
        }
        warp_refire = Mathf.Max(0f, warp_refire - 1f * CrossfireGame.FRAMETIME_RATIO);

        if(game.PressedPause()) {
            // Pausing works during sub_state 3, or during sub_state 4 unless it is the final wave.
            if(game.sub_state == 3 || (game.sub_state == 4 && !game.FinalWave())) {
                game.overlay_fade_pause = 1;
                game.audio.PlayCueUI(35);
                game.paused = true;
                game.pause_player = player_num;
            }
        }
    }

    /// <summary>
    /// Fires at most one missile per Update, alternating 35 units to the right and left, with the
    /// cue only on right-side shots.
    /// </summary>
    public void UsePower() {
        super_refire -= CrossfireGame.FRAMETIME_ACTUAL;

        if(super_refire <= 0) {
            // The super-power level lowers the drain per missile, so a full meter lasts about 84
            // missiles at 0.012 and 100 at 0.010.
            float usage = super_usage[upgrade[7]];

            Vector2 offset_dir = Vector2.right * 35f;

            if (power_alternate) { 
                game.projectile_manager.CreateProjectile(position + offset_dir, rotation, ProjectileType.PLAYER_MISSILE, player_num);

                game.audio.PlayCue(18, position);
            } else { 
                game.projectile_manager.CreateProjectile(position - offset_dir, rotation, ProjectileType.PLAYER_MISSILE, player_num);
            }

            power_alternate = !power_alternate;

            game.camera.PlayShake(CameraShakeType.LASER, 0.1f, true);

            orb_meter_active = Mathf.Max(0f, orb_meter_active - usage);

            if(orb_meter_active <= 0)
                OutOfAmmoPulse();

            // Resetting to a constant rather than adding keeps a long frame from firing a backlog.
            super_refire = 0.015833333f;
        }
    }

    /// <summary>
    /// Grants four charged segments, capped at super_segments, and drops any partial charge.
    /// </summary>
    public void AddMaxPower() {
        orb_meter = 0f;
        segments_full += 4;

        if(segments_full >= super_segments) {
            orb_meter = 0f;
            segments_full = super_segments;
        }
    }

    /// <summary>
    /// Only the partial meter is filled here, capped at 1; turning it into a segment waits for
    /// UpdateSuperMeter on the next input pass.
    /// </summary>
    public void AddPower(float pow) {
        if(super_segments > segments_full) {
            orb_meter = Mathf.Min(1f, orb_meter + pow);

            if(orb_meter >= 1f && game.sound_super_full < 1) {
                game.sound_super_full++;
                game.audio.PlayCue(28, position);
            }
        }

        // meter_flash rises 25 times faster than the meter, e.g. pow 0.02 adds 0.5, and Update
        // fades it back down.
        meter_flash = Mathf.Min(1f, meter_flash + pow * 25f);

        // The game-wide sound counters let only one pickup and one full-meter cue through while
        // they are below 1, and each played cue raises its counter.
        if(game.sound_ammo < 1) {
            game.sound_ammo++;
            game.audio.PlayCuePitched(30, position, orb_meter);
        }
    }

    /// <summary>
    /// Spends one charged segment and sets orb_meter_active to 1, which makes ProcessInput call
    /// UsePower until it drains.
    /// </summary>
    public void BeginUsePower() {
        segments_full--;
        game.camera.PlayShake(CameraShakeType.PLAYER_HIT, 0.5f, false);

        if(game.unlocks.unlock_complete[9]) {
            Vector2 fire = Vector2.zero;
            
            fire.y = flipped ? 10 : -10;

            float angle_offset = -Mathf.PI / 3f;

            // With unlock 9 it first fires 21 missiles stepping π/30 from -π/3, so the fan ends at
            // π/3 and is even around the facing.
            for(int j = 0; j < 21; j++) {
                if(game.rainbow_super) {
                    orb_meter_active = 0.5f + j * 0.05f;
                }
                game.projectile_manager.CreateProjectile(position + fire, rotation + angle_offset, ProjectileType.PLAYER_MISSILE, player_num);
                angle_offset += Mathf.PI / 30f;
            }
            
        }

        orb_meter_active = 1f;
    }

    /// <summary>
    /// Plays the empty-meter feedback only when the ship is fully faded in.
    /// </summary>
    public void OutOfAmmoPulse() {
        if(alpha > 0.99f) {
            game.particle_manager.CreateParticlePulse(53, position, Vector2.zero, 0f, 0f, rotation, 0f, scale, Vector2.one * 1.2f, 0.7f, 0.95f, 0.8f, 0.6f, 1.6f);
            game.particle_manager.CreateParticlePulse(48, position, Vector2.zero, 0f, 0f, rotation, 0f, scale, Vector2.one * 2.4f, 0.7f, 0.95f, 0.8f, 0.7f, 1.8f);
						
            game.camera.PlayShake(CameraShakeType.PLAYER_HIT, 0.25f, false);

            game.audio.PlayCue(29, position);
        }
    }

    /// <summary>
    /// Fires a volley when refire has drained, then sets refire to 9 minus the firing-rate level.
    /// </summary>
    public void MaybeFire() {
        if(refire <= 0) {
            float spread;
            float rot_new;

            Vector2 offset_point = Vector2.zero;
            offset_point.y = flipped ? 20f : -20f;

            // Volley size is 2 shots, or 3 with unlock 8, plus one per shot-count level.
            int fire_times = (game.unlocks.unlock_complete[8] ? 3 : 2) + upgrade[2];

            // The spread level is divided by the volley size, so larger volleys fan each shot by a
            // smaller step.
            spread = upgrade[5] * 6f / fire_times;

            ProjectileType type = ProjectileType.PLAYER_VULCAN;

            for(int j = 0; j < fire_times; j++) {
                if(game.rainbow_shots) {
                    game.rainbow_shots_cycle = (game.rainbow_shots_cycle + 0.012f) % 1.0f;
                }
                // The index is centered on the middle of the volley, e.g. 3 shots sit at -11, 0
                // and 11, and the offsets are mirrored when flipped.
                offset_point.x = (0.5f + fire_times * -0.5f + j) * (flipped ? -11f : 11f);

                // With spread level 2 and 3 shots, spread is 4 and the angles are -0.08, 0 and
                // 0.08 radians off the facing.
                rot_new = (0.5f + fire_times * -0.5f + j) * 0.02f * spread;


                game.projectile_manager.CreateProjectile(position + offset_point, rotation + rot_new, type, player_num);
            }

            refire = 9f - upgrade[4];
            
            game.audio.PlayCue(17, position);
        }
    }
}
}
