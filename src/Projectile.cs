using System;
using UnityEngine;
using TeamType = Crossfire.EntityBase.TeamType;

namespace Crossfire
{
    /// <summary>
    /// Projectile: The shot the player fires and the bullets enemies fire. Includes some graphics things.
    ///
    /// </summary>
    public class Projectile : EntityBase
    {
        public int proj_num;

        // what does it look like? these BLOCKS all correspond to certain things, but
        // it's easier for me to keep them as this than to make them a number
        public int texture_index;

        // projectile fading (for missile)
        public float alpha;

        // color stuff
        public Color color; // start color
        public Color color2; // destination color (for enemies)
        public Vector2 scale;
        /// <summary>
        /// Create resets this to 0, and only enemy shots apply it in Update.
        /// </summary>
        public float rot_spd;
        public float saturation;
        public float hue_min; // on enemy shots this is the color to go towards
        public float hue_max; // on enemy shots this is the color that is fading out

        // what does it do to stuff it hits
        public float damage;
        /// <summary>
        /// Set true only for missiles, then passed to enemy ApplyDamage.
        /// </summary>
        public bool antishield;

        // countdown for specialized shots (e.g. explosion) to do stuff
        public float timer;

        // is it not visually aligned with its actual movement vector?
        public bool flipped;

        // ignore player collisions?
        // this is used temporarily for if the player's ship lags a little after warping, so it doesn't get destroyed unfairly.
        // This does not affect enemy collisions.
        // What's more, this needs to be false by default and easily able to set false.
        public bool no_collide;

        // what type? see enum in EntityBase for shot types
        public ProjectileType type;

        // which side fired it
        public TeamType team;

        // initial speed
        public float[] shot_speed = { 14.0f, 17.0f, 20.0f, 22.0f, 24.0f };

        // initial length
        public float[] shot_length = { 40f, 45f, 50f, 55f, 60f };

        // damage
        public float[] shot_power = { 12f, 15f, 18f, 22f, 27f } ;

        // default hue (for uniformity!)
        public float[] shot_glow = { 0f, 0.25f, 0.5f, 0.75f, 1f } ;

        // damage
        public float[] beam_power = { 45f, 55f, 65f, 75f, 85f };

        // default hue (for uniformity!)
        public float[] beam_glow = { 0f, 0.25f, 0.5f, 0.75f, 1f};

	    // Use this for initialization
	    public Projectile(CrossfireGame g): base()
	    {
            // send the game class reference through!
            game = g;
	    }

        /// <summary>
        /// Kills this projectile (no alive check needed)
        /// </summary>
        /// <remarks>
        /// Overrides EntityBase's version because it does some cool graphic stuff.
        /// </remarks>
        public void Destroy(bool blocked)
        {
            Vector2 fx_scale = Vector2.zero;
            Vector2 fx_growth = Vector2.zero;
            if (alive)
            {
                // A type with no case here gets no effect but is still marked dead below.
                switch (type)
                {
                    // player vulcan

                    // I think this actually does better with only one sprayer for when it's colliding with something
                    // and not when it hits the edge of the screen.

                    case ProjectileType.PLAYER_VULCAN:
                        // Vulcan spark pulses appear only on unblocked hits. The burst count still
                        // differs between blocked and unblocked.
                        if (!blocked)
                        {
                            fx_scale.x = 7;
                            fx_scale.y = 8;
                            fx_growth.x = .4f;
                            fx_growth.y = .5f;
                            // The hue range is widened by 0.1 on each side so sparks vary more
                            // than the shot itself.
                            game.particle_manager.CreateParticlePulse(ParticleType.SPARK_BURST, position, Vector2.zero, 0, 0, 0, 0, fx_scale * 1.2f, fx_growth * 1.6f, hue_min - 0.1f, hue_max + 0.1f, 0.9f, 0.8f, 1.2f);
                            // can drop another sprayer if we hayz enough particle fps
                            if (!game.slow_frametime)
                            {
                                game.particle_manager.CreateParticlePulse(ParticleType.SPARK_IMPACT, position, Vector2.zero, 0, 0, 0, 0, fx_scale, fx_growth, hue_min - 0.1f, hue_max + 0.1f, 0.7f, 0.8f, 1.0f);
                            }
                        }

                        fx_scale.x = 3;
                        fx_scale.y = 60;
                        fx_growth.x = -.03f;
                        fx_growth.y = -1.5f;
                        game.particle_manager.CreatePulseBurst(
                            ParticleType.BLOCK_2,
                            position,
                            blocked? 3 : 6, // if it hits an enemy it only does 3, which is less frequent than when it hits the walls.
                            4f, 4.5f, .008f,
                            fx_scale, fx_growth,
                            hue_min - .05f, hue_max + .05f, .8f, 1f, .8f, 1f
                            );
                        break;

                    // player missile

                    case ProjectileType.PLAYER_MISSILE:
                        fx_scale.x = 8;
                        fx_scale.y = 8;
                        fx_growth.x = .7f;
                        fx_growth.y = .7f;

                        // Halves the streak count when frames are slow. The second set uses one
                        // more streak.
                        int n = game.slow_frametime ? 2 : 4;

                        fx_scale.x = 3;
                        fx_scale.y = 40;
                        fx_growth.x = -.04f;
                        fx_growth.y = -.8f;

                        game.particle_manager.CreateParticleStreaks(
                            ParticleType.BLOCK_2,
                            position,
                            20,
                            10,
                            n, rotation,
                            fx_scale, fx_growth,
                            2, 7, .015f,
                            hue_min - 0.08f, hue_max + 0.08f, 0.6f, 0.9f, 1f, 1.7f);
                        // This second set is rotated by π, so streaks fly out both forwards and
                        // backwards along the missile's heading.
                        game.particle_manager.CreateParticleStreaks(
                            ParticleType.BLOCK_2,
                            position,
                            20,
                            10,
                            n+1, rotation+3.1415926f,
                            fx_scale, fx_growth,
                            2, 7, .015f,
                            hue_min - 0.08f, hue_max + 0.08f, 0.6f, 0.9f, 1f, 1.7f);
                        break;

                    // reduced enemy default

                    case ProjectileType.ENEMY_REDUCED:
                        fx_scale.x = 20;
                        fx_scale.y = 20;
                        fx_growth.x = 1;
                        fx_growth.y = 1;
                        game.particle_manager.CreateParticlePulse(ParticleType.TRIANGLE_FADE_POP, position, Vector2.zero, 0, 0, 0, 0, fx_scale, fx_growth, hue_min, hue_max, .5f, .8f, 2);
                        // Uses 5 dots instead of 10 under slow frames.
                        game.particle_manager.CreateDotPulse(
                            ParticleType.CIRCLE_FADE,
                            position,
                            game.slow_frametime ? 5 : 10,
                            1, 1.5f, .008f,
                            Vector2.one * 7,
                            -.08f, -.1f,
                            hue_min, hue_max,
                            0.8f, 1.0f,
                            0.7f, 1.0f);
                        break;

                    // default shot

                    case ProjectileType.ENEMY_DEFAULT:
                        // The extra streak is skipped when blocked or when frames are slow, to
                        // save particles.
                        if (!blocked && !game.slow_frametime)
                        {
                            fx_scale.x = 35;
                            fx_scale.y = 12;
                            fx_growth.x = .8f;
                            fx_growth.y = .2f;
                            game.particle_manager.CreateParticlePulse(ParticleType.SPARK_STREAK, position, Vector2.zero, 0, 0, 0, 0, fx_scale, fx_growth, hue_min - 0.04f, hue_max + 0.04f, 0.7f, 0.8f, 1.4f);
                        }
                        fx_scale.x = 20;
                        fx_scale.y = 20;
                        fx_growth.x = 1;
                        fx_growth.y = 1;
                        game.particle_manager.CreateParticlePulse(ParticleType.TRIANGLE_FADE_POP, position, Vector2.zero, 0, 0, 0, 0, fx_scale, fx_growth, hue_min, hue_max, .5f, .8f, 2);
                        // Uses 8 dots instead of 15 under slow frames.
                        game.particle_manager.CreateDotPulse(
                            ParticleType.CIRCLE_FADE,
                            position,
                            game.slow_frametime ? 8 : 15,
                            1, 1.5f, .008f,
                            Vector2.one * 7,
                            -.07f, -.1f,
                            hue_min, hue_max,
                            0.8f, 1.0f,
                            0.7f, 1.0f);
                        break;
                }
                    // Clearing alive and decrementing num_projectiles only inside the alive check
                    // keeps the pool count correct. A second Destroy on an already dead shot, such
                    // as a collision followed by a border exit in the same frame, changes nothing.
                    alive = false;
                    game.projectile_manager.num_projectiles--;
            }
        }

        /// <summary>
        /// Restores an enemy bullet, and gives it normal properties;
        /// it MUST be an enemy bullet to call this function.
        /// </summary>
        /// <param name="pos">The position to restore this bullet to</param>
        /// <param name="rot">The angle the enemy bullet is going.
        /// While this may seem more complicated than just using the
        /// enemie's initial movement vector, other, more complex bullets can't simply be told
        /// "go down." Those bullets probably won't call these functions from the general 
        /// bullet class, but it also alleviates stress related to calculating direction and angles.</param>
        /// <param name="p_num">Bullet number</param>
        /// <remarks>This should be an enemy bullet, ideally from a recycled pool.</remarks>
        public void CreateEnemyProj(Vector2 pos, float rot, int p_num, bool reduced, float spd, float hue, float spread, float sat, float rotspd)
        {
            // The hue range, saturation and speed are set before Create because Create reads
            // hue_min, hue_max and saturation for the colour and multiplies the existing speed. It
            // never sets speed for enemy types.
            hue_min = hue - spread;
            hue_max = hue + spread;
            saturation = sat * 0.9f; // just to make things a little brighter
            speed = spd;

            // The player argument is ignored for enemy types.
            Create(pos, rot, p_num, reduced? ProjectileType.ENEMY_REDUCED : ProjectileType.ENEMY_DEFAULT, 0);
            // color2 is set only here, after Create, so shots created through Create alone keep
            // whatever color2 they had from earlier pool use.
            color2 = HSBColor.ConvertToColor(UnityEngine.Random.Range(hue_min, hue_max), 1.0f, 1.0f);
            rot_spd = rotspd;
            // bullets are faster on higher difficulties
            speed *= game.d_enemy_shots[game.difficulty];
            movement = speed * direction;
        }
        

        /// <summary>
        /// Restores a projectile of any kind for whatever you want.
        /// </summary>
        /// <param name="pos">The position to restore this bullet to</param>
        /// <param name="rot">see CreateEnemyProj</param>
        /// <param name="p_num">Bullet number</param>
        /// <param name="pt">What this bullet does</param>
        public void Create(Vector2 pos, float rot, int p_num, ProjectileType pt, int player)
        {
            // set position
            position = pos;

            // set number
            proj_num = p_num;
            // entity_num mirrors proj_num so base-class code sees the same slot number.
            entity_num = proj_num;

            // projectile's vector/angle/thing
            direction = game.AngleToVector(rot);

            type = pt;

            // wake up
            alive = true;

            // set rot_spd to 0, in case we want a certain bullet to rotate
            rot_spd = 0;

            // other things
            timer = 0;
            // Every reuse from the pool clears no_collide, so a temporary ignore never carries
            // over to the next shot.
            no_collide = false;

            // flipped? this is probably not important except for vulcan shots sometimes...
            if (direction.y > 0)
            {
                // flipped is passed to enemy ApplyDamage, so shots travelling with positive y
                // report as flipped.
                flipped = true;
            }
            else
            {
                flipped = false;
            }
            antishield = false;

            /*
             * 20: Bars Small
             * 19: Bars Short
             * 18: Bar Large
             */
            switch (type)
            {
                case ProjectileType.PLAYER_VULCAN:
                    // four different ships I gotchachyu
                    int speed_level = game.player_manager.player[player].upgrade[6];
                    int power_level = game.player_manager.player[player].upgrade[3];

                    texture_index = 20;

                    speed = shot_speed[speed_level];
                    rotation = rot;
                    size = 20f;
                    scale.x = 13f;
                    // The sprite is 6 longer than the table entry. Speed level 0 gives 46.
                    scale.y = shot_length[speed_level]+6;

                    if (game.rainbow_shots)
                    {
                        // The % 1.0f keeps the hue below 1 as long as the cycle value is
                        // non-negative.
                        hue_min = (game.rainbow_shots_cycle % 1.0f);
                        hue_max = hue_min;
                    }
                    else
                    {
                        hue_min = 0.6f;
                        hue_max = 0.65f;
                    }
                    // Higher power means paler shots. Level 0 gives 0.8 and level 4 gives 0.52.
                    saturation = 0.8f - 0.07f * power_level;
                    damage = shot_power[power_level];

                    team = TeamType.PLAYER;
                    break;

                case ProjectileType.PLAYER_MISSILE:
                    // upgrade[7] indexes beam_power, which also has five entries, so it must stay
                    // within 0 to 4.
                    power_level = game.player_manager.player[player].upgrade[7];

                    texture_index = 19;

                    speed = 25.5f;
                    rotation = rot;
                    size = 25f;
                    scale.x = 14f;
                    scale.y = 90f;

                    if (game.rainbow_super)
                    {
                        // With a full orb meter the hue is just the cycle value. At
                        // orb_meter_active 0.5 and cycle 0.2, the hue is (0.75 + 0.2) % 1 = 0.95.
                        hue_min = ((1.0f - game.player_manager.player[player].orb_meter_active) * 1.5f + (game.rainbow_super_cycle)) % 1.0f;
                        hue_max = hue_min;
                    }
                    else
                    {
                        hue_min = 0.75f;
                        hue_max = 0.95f;
                    }
                    // Level 4 gives 0.8 - 0.32 = 0.48.
                    saturation = 0.8f - 0.08f * power_level;

                    damage = beam_power[power_level];
                    team = TeamType.PLAYER;
                    antishield = true;
                    break;
                case ProjectileType.ENEMY_DEFAULT:
                case ProjectileType.ENEMY_REDUCED:
                    texture_index = 18;

                    // Enemy bullets start at a random angle and then spin by rot_spd each Update.
                    rotation = UnityEngine.Random.Range(0f, Mathf.PI * 2);
                    size = 5f;
                    scale.x = 18f;
                    scale.y = 18f;

                    damage = 20;

                    team = TeamType.ENEMY;
                    break;
            }

            // for fairness! to make up for the fact that it's quite inaccurate to move the bullets center position.
            if (team == TeamType.ENEMY)
            {
                speed *= game.hyper_mode ? 1.2f : 1f;
            }
            else
            {
                // Only player shots get the difficulty damage multiplier. Enemy shot damage stays
                // at the value set above.
                speed *= game.hyper_mode ? 1.1f : 1f;
                // the player will hit harder on higher difficulties AND hyper mode.
                damage *= game.d_damage[game.difficulty];
            }

            movement.x = speed * direction.x;
            movement.y = speed * direction.y;

            // Player shots use brightness 0.9. Enemy shots switch to 1 on their first Update.
            color = HSBColor.ConvertToColor(UnityEngine.Random.Range(hue_min, hue_max), saturation, 0.9f);
        }


        /// <summary>
        /// Update. How many more times do I need to describe the c# entity general homogenous clompability update function.
        /// </summary>
        public void Update()
        {
            // Types not listed here neither move nor check borders.
            switch (type)
            {
                case ProjectileType.PLAYER_VULCAN:
                case ProjectileType.PLAYER_MISSILE:
                    UpdateMotionSimple();
                    CollideWithBordersDie();
                    break;

                case ProjectileType.ENEMY_DEFAULT:
                case ProjectileType.ENEMY_REDUCED:
                    UpdateMotionSimple();
                    CollideWithBordersDie();
                    AddRotation(rot_spd);

                    // Enemy shots pick a new random hue inside their range every frame at full
                    // brightness, which makes them flicker. Player shots keep the single colour
                    // picked in Create.
                    color = HSBColor.ConvertToColor(UnityEngine.Random.Range(hue_min, hue_max), saturation, 1);
                    break;
            }
        }

        /// <summary>
        /// Counts down, etc.
        /// </summary>
        public void MaybeExplode()
        {
            // Create resets timer to 0, so unless a caller sets timer after Create, the first call
            // already destroys the shot.
            timer -= CrossfireGame.FRAMETIME_ACTUAL;
            if (timer < 0)
            {
                Destroy(false);
            }
        }

        public void AddRotation(float r)
        {
            // C# % keeps the sign of the left operand, so a negative rot_spd can leave rotation
            // between -2π and 0.
            rotation = (rotation + r) % (Mathf.PI * 2);
        }

        /// <summary>
        /// Collide with enemies OR player
        /// </summary>
        public void CollideWithThings()
        {
            Vector2 delta = Vector2.zero;
            float dx, dy;
            int row = 0;
           switch (team)
            {
                case TeamType.ENEMY:
                   // no_collide only suppresses hits on the player. Player shots never read it.
                   if (no_collide) break;

                   // Only player 0 is ever tested against enemy shots.
                   for (int i = 0; i < 1; i++)
                   {
                       // The hit radius uses 65% of the ship size. For example, size 20 gives 13.
                       float pcs = game.player_manager.player[i].size * 0.65f; // you rarely ever get hit with the bullet when it visually touches your ship.
                        // A player who is dead, faded below full alpha or warping cannot be hit.
                        if (game.player_manager.player[i].alive
                            && game.player_manager.player[i].alpha >= 1.0f
                            && !game.player_manager.player[i].warping)
                        {
                            // check difference first
                            dx = game.player_manager.player[i].position.x - position.x;
                            dy = game.player_manager.player[i].position.y - position.y;
                            // A cheap box test rejects far pairs before the circle test. Both
                            // compare against the sum of the two sizes.
                            if (Mathf.Abs(dx) < size + pcs && Mathf.Abs(dy) < size + pcs)
                            {
                                // square for formality =/ ... but it's a circle so whatever
                                delta = game.player_manager.player[i].position - position;
                                // Comparing squared distances avoids a square root.
                                if (delta.sqrMagnitude < (size + pcs) * (size + pcs))
                                {
                                        game.player_manager.player[i].ApplyDamage(); // no refactoring obv
                                        Destroy(false);
                                }
                            }
                        }
                    }
                    break;

               case TeamType.PLAYER:
                    // check each enemy and see if this thar projectile has collided with it
                    for (int i = 0; i < EnemyManager.MAX_ENEMIES; i++)
                    {
                        if (game.enemy_manager.enemy[i].alive)
                        {
                            // check difference first
                            dx = game.enemy_manager.enemy[i].position.x - position.x; 
                            dy = game.enemy_manager.enemy[i].position.y - position.y;
                            if (Mathf.Abs(dx) < size + game.enemy_manager.enemy[i].size && Mathf.Abs(dy) < size + game.enemy_manager.enemy[i].size)
                            {
                                // square for formality =/ ... but it's a circle so whatever
                                delta = game.enemy_manager.enemy[i].position - position;
                                if (delta.sqrMagnitude < (size + game.enemy_manager.enemy[i].size) * (size + game.enemy_manager.enemy[i].size))
                                {
                                    // collision. on hit double hit

                                    // put it back to insure we're not hitting a friend
                                    position.x -= movement.x * 0.5f * CrossfireGame.FRAMETIME_RATIO;
                                    position.y -= movement.y * 0.5f * CrossfireGame.FRAMETIME_RATIO;
                                    // This picks the enemy row one step behind the hit, in the
                                    // shot's travel direction. A shot moving up checks row - 1. A
                                    // shot moving down checks row + 1, or row + 2 when the hit
                                    // enemy is mega. For example, a hit on row 3 from below checks
                                    // row 2. Only rows 0 to 5 are searched.
                                    row = game.enemy_manager.enemy[i].row + (movement.y > 0 ? -1 : (game.enemy_manager.enemy[i].mega ? 2 : 1));
                                    if (row >= 0 && row <= 5)
                                    {
                                        // ok so it's not the double hit robot lw
                                        for (int j = 0; j < EnemyManager.MAX_ENEMIES; j++)
                                        {
                                            // Only living enemies on the chosen row are eligible
                                            // for the redirected hit.
                                            if (game.enemy_manager.enemy[j].alive && game.enemy_manager.enemy[j].row == row)
                                            {
                                                // check difference first
                                                dx = game.enemy_manager.enemy[j].position.x - position.x; 
                                                dy = game.enemy_manager.enemy[j].position.y - position.y;
                                                if (Mathf.Abs(dx) < size + game.enemy_manager.enemy[j].size && Mathf.Abs(dy) < size + game.enemy_manager.enemy[j].size)
                                                {
                                                    // square for formality =/ ... but it's a circle so whatever
                                                    delta = game.enemy_manager.enemy[j].position - position;
                                                    if (delta.sqrMagnitude < (size + game.enemy_manager.enemy[j].size) * (size + game.enemy_manager.enemy[j].size))
                                                    {
                                                        // If ApplyDamage returns true, the full impact
                                                        // effect plays. If it returns false, Destroy(true)
                                                        // runs, which for vulcan shots skips the spark
                                                        // pulses and emits 3 bursts instead of 6.
                                                        if (game.enemy_manager.enemy[j].ApplyDamage(damage, flipped, position, antishield))
                                                        {
                                                            Destroy(false);
                                                        }
                                                        else
                                                        {
                                                            Destroy(true);
                                                        }
                                                        // A shot damages at most one enemy per call. When
                                                        // the neighbouring-row enemy takes the hit, the
                                                        // originally overlapped enemy does not.
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    position += movement * 0.5f;

                                    if (game.enemy_manager.enemy[i].ApplyDamage(damage, flipped, position, antishield))
                                    {
                                        Destroy(false);
                                    }
                                    else
                                    {
                                        Destroy(true);
                                    }
                                    // Returns after the first enemy hit so one shot never damages
                                    // two enemies in the same pass.
                                    return;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Destroy when I enter the realm where HUE has power.
        /// </summary>
        public void CollideWithBordersDie()
        {
            float lb = CrossfireGame.BORDER_LEFT_PX + size * 0.5f;
            bool died = false;

            if (position.x < lb)
            {
                // A shot past an edge dies only while moving outward. A shot spawned inside the
                // margin but heading inward survives.
                if (movement.x < 0)
                {
                    died = true;
                }
            }
            else if (position.x > CrossfireGame.BORDER_RIGHT_PX - lb)
            {
                if (movement.x > 0)
                {
                    died = true;
                }
            }

            if (died)
            {
                Destroy(false);
                // Returns early so a shot already killed on a side edge skips the top and bottom
                // test.
                return;
            }

            died = false;
            lb = CrossfireGame.BORDER_BOTTOM_PX + size * 0.5f;

            if (position.y < lb)
            {
                if (movement.y < 0)
                {
                    died = true;
                }
            }
            else if (position.y > CrossfireGame.BORDER_TOP_PX - lb)
            {
                if (movement.y > 0)
                {
                    died = true;
                }
            }

            if (died)
            {
                Destroy(false);
                return;
            }
        }
    }
}
