/*
 * Holds play-time helpers and counters on the game: angle math, the arena bounds and centre,
 * lookups of the nearest player, and random powerups. The closest-player lookups scan only the
 * live players; when none is alive they return player 0's position. The rainbow cycles hold values
 * in 0..1.
 */
using UnityEngine;

namespace Crossfire
{
    public partial class CrossfireGame
    {
        public const float PI = 3.14159265f;
        public const float HALF_PI = PI * 0.5f;
        public const float TWO_PI = PI * 2f;
        public const float THREE_HALVES_PI = PI * 1.5f;

        // Projectiles die past these margins: x 0..1280, y 45..675 (TOP - BOTTOM).
        public const float BORDER_LEFT_PX = 0f;
        public const float BORDER_RIGHT_PX = 1280f;
        public const float BORDER_BOTTOM_PX = 45f;
        public const float BORDER_TOP_PX = 720f;

        /// <summary>
        /// The centre of the 1280 × 720 screen. AudioLayer pans cues against its x.
        /// </summary>
        public static Vector2 ARENA_CENTER = new Vector2(640f, 360f);

        public RowManager row_manager;

        public Color C_white = Color.white;

        // play and tutorial tracking
        public bool cheat_inv;
        public int hit_count;
        public bool used_warp;
        public int used_warp2;
        public int used_super;
        public int pause_player;
        public float time_bomb;
        public int ach_slowdown_kills;
        public bool ach_no_antishield;

        // HUD flashes set by the player
        public float overlay_fade_warp;
        public float overlay_fade_super;
        public float overlay_fade_pause;

        public float rainbow_super_cycle;
        public float rainbow_shots_cycle;
        public float rainbow_explode_cycle;

        // cues played this frame, reset by ResetSoundCounts
        public int sound_spawn;
        public int sound_mega_spawn;
        public int sound_hit;
        public int sound_shield;
        public int sound_deflect;
        public int sound_small_explode;
        public int sound_flip;
        public int sound_ammo;
        public int sound_super_full;
        public int sound_warp;

        /// <summary>
        /// Rotation 0 points up the screen (-y), PI down (+y).
        /// </summary>
        public Vector2 AngleToVector(float a)
        {
            // a = HALF_PI gives (1, 0), pointing right; a = PI gives (0, 1), pointing down the
            // screen.
            return new Vector2(Mathf.Sin(a), -Mathf.Cos(a));
        }

        public float NextRainbowCycle()
        {
            // Steps by 0.137 on each call and wraps at 1: 0.137, 0.274, and so on; the eighth step
            // from 0.959 reaches 1.096 and wraps to 0.096.
            rainbow_explode_cycle = (rainbow_explode_cycle + 0.137f) % 1f;
            return rainbow_explode_cycle;
        }

        /// <summary>
        /// Whether x is within the band the ship can reach.
        /// </summary>
        public bool InPlayerArea(float x)
        {
            // The margin is the side buffer plus player 0's size, applied equally at both edges.
            float edge = Player.PLAYER_SIDE_BUFFER + player_manager.player[0].size;
            return x >= edge && x <= 1280f - edge;
        }

        public Vector2 ClosestPlayerPosition(Vector2 p)
        {
            Vector2 best = player_manager.player[0].position;
            // A value of -1 means no live player has been found yet. If none is alive, player 0's
            // position is returned even though that player is dead.
            float best_d = -1f;
            for (int i = 0; i < player_manager.num_players; i++)
            {
                if (player_manager.player[i].alive)
                {
                    float d = (player_manager.player[i].position - p).sqrMagnitude;
                    if (best_d < 0f || d < best_d)
                    {
                        best_d = d;
                        best = player_manager.player[i].position;
                    }
                }
            }
            return best;
        }

        public Vector2 ClosestPlayerPositionX(Vector2 p)
        {
            Vector2 best = player_manager.player[0].position;
            float best_d = -1f;
            for (int i = 0; i < player_manager.num_players; i++)
            {
                if (player_manager.player[i].alive)
                {
                    // Compares only the horizontal distance but returns the whole position.
                    float d = Mathf.Abs(player_manager.player[i].position.x - p.x);
                    if (best_d < 0f || d < best_d)
                    {
                        best_d = d;
                        best = player_manager.player[i].position;
                    }
                }
            }
            return best;
        }

        public void SpawnRandomPowerup(Vector2 pos)
        {
            // Unity's integer Random.Range excludes its maximum, hence the + 1, so every item type
            // from POWERUP_BOMB through POWERUP_SHIELD can be picked.
            ItemType t = (ItemType)UnityEngine.Random.Range((int)ItemType.POWERUP_BOMB, (int)ItemType.POWERUP_SHIELD + 1);
            item_manager.CreateItem(pos, t, -1, -1);
        }

        /// <summary>
        /// Enemy HP factor of the current chapter (the spawner's table).
        /// </summary>
        public float GetEnemyHPWorldMod()
        {
            return spawn_manager.GetEnemyHPWorldMod();
        }
    }
}
