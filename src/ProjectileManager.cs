/*
 * Keeps a ring of 1024 Projectile objects made up front and reused by their alive flag. FreeSlot
 * searches from next_free, so new shots cycle through the array rather than always filling the
 * lowest slot. Update moves each live shot, then collides survivors. SortProjectiles splits live
 * shots by team into index lists for drawing, and the destroy methods clear enemy shots by circle,
 * column, x range or all at once.
 */
using UnityEngine;
using TeamType = Crossfire.EntityBase.TeamType;

namespace Crossfire
{
    /// <summary>
    /// Pool of every shot in play, player and enemy alike.
    /// </summary>
    public class ProjectileManager
    {
        /// <summary>
        /// Both create methods return -1 once every slot is alive.
        /// </summary>
        public const int MAX_PROJECTILES = 1024;

        public CrossfireGame game;

        public Projectile[] projectile = new Projectile[MAX_PROJECTILES];
        public int num_projectiles;

        // alive shots of each side, filled by SortProjectiles for drawing
        public int[] player_sorter = new int[MAX_PROJECTILES];
        public int num_player_projectiles;
        public int[] enemy_sorter = new int[MAX_PROJECTILES];
        public int num_enemy_projectiles;

        /// <summary>
        /// Where the next search begins: one past the slot last handed out, wrapping at the end.
        /// </summary>
        private int next_free;

        public ProjectileManager(CrossfireGame g)
        {
            game = g;
            for (int i = 0; i < MAX_PROJECTILES; i++)
            {
                projectile[i] = new Projectile(g);
            }
        }

        private int FreeSlot()
        {
            for (int n = 0; n < MAX_PROJECTILES; n++)
            {
                // Example: with next_free 1022, slot 1022 alive and 1023 dead, slot 1023 is
                // returned and next_free wraps to 0.
                int i = (next_free + n) % MAX_PROJECTILES;
                if (!projectile[i].alive)
                {
                    next_free = (i + 1) % MAX_PROJECTILES;
                    return i;
                }
            }
            // Reached only when all slots are alive; next_free is left unchanged.
            return -1;
        }

        public int CreateProjectile(Vector2 pos, float rot, ProjectileType type, int player)
        {
            int i = FreeSlot();
            if (i > -1)
            {
                projectile[i].Create(pos, rot, i, type, player);
                // Counts successful creations only; a full pool leaves it as is.
                num_projectiles++;
            }
            return i;
        }

        public int CreateEnemyProjectile(Vector2 pos, float rot, bool reduced, float speed, float hue, float spread, float sat, float rot_speed)
        {
            int i = FreeSlot();
            if (i > -1)
            {
                projectile[i].CreateEnemyProj(pos, rot, i, reduced, speed, hue, spread, sat, rot_speed);
                num_projectiles++;
            }
            return i;
        }

        public void Update()
        {
            for (int i = 0; i < MAX_PROJECTILES; i++)
            {
                if (projectile[i].alive)
                {
                    projectile[i].Update();
                    // Checked again because Update may have destroyed the shot.
                    if (projectile[i].alive)
                    {
                        projectile[i].CollideWithThings();
                    }
                }
            }
        }

        public void SortProjectiles()
        {
            // Both counts restart at 0, so each call rebuilds the lists from scratch.
            num_player_projectiles = 0;
            num_enemy_projectiles = 0;
            for (int i = 0; i < MAX_PROJECTILES; i++)
            {
                if (projectile[i].alive)
                {
                    // Any team other than PLAYER goes to the enemy list.
                    if (projectile[i].team == TeamType.PLAYER)
                    {
                        player_sorter[num_player_projectiles] = i;
                        num_player_projectiles++;
                    }
                    else
                    {
                        enemy_sorter[num_enemy_projectiles] = i;
                        num_enemy_projectiles++;
                    }
                }
            }
        }

        /// <summary>
        /// Destroys enemy shots within radius of pos (shield, shield end blast, warp landing).
        /// </summary>
        public void PlayerSplash(Vector2 pos, float radius, bool blocked)
        {
            for (int i = 0; i < MAX_PROJECTILES; i++)
            {
                if (projectile[i].alive && projectile[i].team == TeamType.ENEMY)
                {
                    Vector2 d = projectile[i].position - pos;
                    // Squared distances avoid a square root. With radius 50 the test is below
                    // 2500, so a shot exactly on the rim is kept.
                    if (d.sqrMagnitude < radius * radius)
                    {
                        // The blocked flag is passed straight to each destroyed shot.
                        projectile[i].Destroy(blocked);
                    }
                }
            }
        }

        /// <summary>
        /// Destroys enemy shots in a full-height column around x.
        /// </summary>
        public void WarpWipe(float x, float half_width)
        {
            for (int i = 0; i < MAX_PROJECTILES; i++)
            {
                if (projectile[i].alive && projectile[i].team == TeamType.ENEMY
                    && Mathf.Abs(projectile[i].position.x - x) < half_width)
                {
                    projectile[i].Destroy(false);
                }
            }
        }

        public void DestroyEnemyAll()
        {
            for (int i = 0; i < MAX_PROJECTILES; i++)
            {
                if (projectile[i].alive && projectile[i].team == TeamType.ENEMY)
                {
                    projectile[i].Destroy(false);
                }
            }
        }

        public void DestroyRange(float lt, float rt)
        {
            for (int i = 0; i < MAX_PROJECTILES; i++)
            {
                // Hits shots of both teams; both bounds are inclusive.
                if (projectile[i].alive && projectile[i].position.x >= lt && projectile[i].position.x <= rt)
                {
                    projectile[i].Destroy(false);
                }
            }
        }

        /// <summary>
        /// Silent clear, no effects.
        /// </summary>
        public void DestroyAll()
        {
            for (int i = 0; i < MAX_PROJECTILES; i++)
            {
                // Sets the flags directly, so no Destroy runs for any shot. next_free stays where
                // it is, which is fine because FreeSlot scans the whole ring.
                projectile[i].alive = false;
            }
            num_projectiles = 0;
            num_player_projectiles = 0;
            num_enemy_projectiles = 0;
        }
    }
}
