using UnityEngine;

namespace Crossfire
{
    /// <summary>
    /// Pool of effect particles. Every Create* takes the atlas texture index first.
    /// </summary>
    public class ParticleManager
    {
        /// <summary>
        /// Fixed pool of particles; a slot is in use while alive is true.
        /// </summary>
        public const int MAX_PARTICLES = 4096;

        // share of the requested particle counts actually made (PreGame.particles 0 high .. 2 low)
        public static float PARTICLES_FRACTION = 1f;
        /// <summary>
        /// Indexed by PreGame.particles, which must be 0 to 2.
        /// </summary>
        public static float[] PARTICLE_FRACTIONS = { 1f, 0.6f, 0.3f };

        public CrossfireGame game;

        public ParticleStruct[] particle = new ParticleStruct[MAX_PARTICLES];

        private int next_free;

        public ParticleManager(CrossfireGame g)
        {
            game = g;
            for (int i = 0; i < MAX_PARTICLES; i++)
            {
                particle[i].Initialize(g);
            }
            PARTICLES_FRACTION = PARTICLE_FRACTIONS[PreGame.particles];
        }

        public void Update()
        {
            // This is read again every frame so a changed option takes effect without rebuilding
            // the pool.
            PARTICLES_FRACTION = PARTICLE_FRACTIONS[PreGame.particles];
            for (int i = 0; i < MAX_PARTICLES; i++)
            {
                if (particle[i].alive)
                {
                    particle[i].Update();
                }
            }
        }

        public void DestroyAll()
        {
            for (int i = 0; i < MAX_PARTICLES; i++)
            {
                particle[i].alive = false;
            }
        }

        private int Count(int count)
        {
            // For example, 50 at 0.3 gives 15. The minimum is 1, so a request of 1, or even 0,
            // still makes one particle.
            return Mathf.Max(1, Mathf.RoundToInt(count * PARTICLES_FRACTION));
        }

        private void Spawn(int tex, Vector2 pos, Vector2 dir, float speed, float friction, float rot, float rot_speed, Vector2 scale, Vector2 growth, float hue_min, float hue_max, float sat, float alpha, float decay)
        {
            // The search starts at next_free and wraps. If all 4096 slots are alive, the particle
            // is dropped without notice.
            for (int n = 0; n < MAX_PARTICLES; n++)
            {
                int i = (next_free + n) % MAX_PARTICLES;
                if (!particle[i].alive)
                {
                    // The next search starts just past this slot, so a busy pool is not rescanned
                    // from 0 each time.
                    next_free = (i + 1) % MAX_PARTICLES;
                    // CreatePulse takes its arguments in its own order, with decay after speed and
                    // the texture last.
                    particle[i].CreatePulse(pos, dir, speed, decay, friction, rot, rot_speed, scale, growth, hue_min, hue_max, sat, alpha, tex);
                    // The hue is picked uniformly in [hue_min, hue_max], at full brightness.
                    particle[i].color = HSBColor.ConvertToColor(Random.Range(hue_min, hue_max), sat, 1f);
                    // Alpha is eased as 1 - (1 - a)^2, so 0.5 becomes 0.75; 1 or more gives 1.
                    particle[i].color.a = alpha < 1f ? 1f - (1f - alpha) * (1f - alpha) : 1f;
                    return;
                }
            }
        }

        /// <summary>
        /// One particle. Note alpha comes before decay; a negative decay fades in.
        /// </summary>
        public void CreateParticlePulse(int tex, Vector2 pos, Vector2 dir, float speed, float friction, float rot, float rot_speed, Vector2 scale, Vector2 growth, float hue_min, float hue_max, float sat, float alpha, float decay)
        {
            Spawn(tex, pos, dir, speed, friction, rot, rot_speed, scale, growth, hue_min, hue_max, sat, alpha, decay);
        }

        /// <summary>
        /// Radial burst of dots with a uniform growth picked per dot.
        /// </summary>
        public void CreateDotPulse(int tex, Vector2 pos, int count, float spd_min, float spd_max, float friction, Vector2 scale, float grow_min, float grow_max, float hue_min, float hue_max, float sat, float alpha, float decay_min, float decay_max)
        {
            // Growth is Vector2.one times the picked factor, so dots grow evenly in both axes.
            Radial(tex, pos, count, spd_min, spd_max, friction, scale, Vector2.one, grow_min, grow_max, hue_min, hue_max, false, sat, alpha, decay_min, decay_max);
        }

        /// <summary>
        /// DotPulse where each dot keeps its own hue near the given one.
        /// </summary>
        public void CreateRainbowDotPulse(int tex, Vector2 pos, int count, float spd_min, float spd_max, float friction, Vector2 scale, float grow_min, float grow_max, float hue, float sat, float alpha, float decay_min, float decay_max)
        {
            Radial(tex, pos, count, spd_min, spd_max, friction, scale, Vector2.one, grow_min, grow_max, hue, hue, true, sat, alpha, decay_min, decay_max);
        }

        /// <summary>
        /// Radial burst of streaks, each turned along its heading.
        /// </summary>
        public void CreatePulseBurst(int tex, Vector2 pos, int count, float spd_min, float spd_max, float friction, Vector2 scale, Vector2 growth, float hue_min, float hue_max, float sat, float alpha, float decay_min, float decay_max)
        {
            // The factor is fixed at 1, so every streak gets growth exactly as given.
            Radial(tex, pos, count, spd_min, spd_max, friction, scale, growth, 1f, 1f, hue_min, hue_max, false, sat, alpha, decay_min, decay_max);
        }

        /// <summary>
        /// PulseBurst where each streak keeps its own hue near the given one.
        /// </summary>
        public void CreateRainbowBurst(int tex, Vector2 pos, int count, float spd_min, float spd_max, float friction, Vector2 scale, Vector2 growth, float hue, float sat, float alpha, float decay_min, float decay_max)
        {
            Radial(tex, pos, count, spd_min, spd_max, friction, scale, growth, 1f, 1f, hue, hue, true, sat, alpha, decay_min, decay_max);
        }

        // The four radial bursts: growth is growth times a factor picked per particle; rainbow gives each its own hue.
        private void Radial(int tex, Vector2 pos, int count, float spd_min, float spd_max, float friction, Vector2 scale, Vector2 growth, float grow_min, float grow_max, float hue_min, float hue_max, bool rainbow, float sat, float alpha, float decay_min, float decay_max)
        {
            int n = Count(count);
            for (int i = 0; i < n; i++)
            {
                // Rotation equals the heading, so each particle is turned along its path.
                float angle = Random.Range(0f, CrossfireGame.TWO_PI);
                float h_min = hue_min;
                float h_max = hue_max;
                if (rainbow)
                {
                    // Gives hue ±0.15, wrapped into [0, 1) for a hue in 0..1. For example, 0.05 -
                    // 0.15 + 1 = 0.9 and 0.95 + 0.15 + 1 gives 0.1. The +1 keeps the remainder
                    // from going negative.
                    h_min = h_max = (hue_min + Random.Range(-0.15f, 0.15f) + 1f) % 1f;
                }
                Spawn(tex, pos, game.AngleToVector(angle), Random.Range(spd_min, spd_max), friction, angle, 0f, scale,
                    growth * Random.Range(grow_min, grow_max), h_min, h_max, sat, alpha, Random.Range(decay_min, decay_max));
            }
        }

        /// <summary>
        /// Parallel streaks along angle, scattered spread_across sideways and spread_along lengthwise.
        /// </summary>
        public void CreateParticleStreaks(int tex, Vector2 pos, float spread_across, float spread_along, int count, float angle, Vector2 scale, Vector2 growth, float spd_min, float spd_max, float friction, float hue_min, float hue_max, float sat, float alpha, float decay_min, float decay_max)
        {
            Vector2 dir = game.AngleToVector(angle);
            Vector2 side = game.AngleToVector(angle + CrossfireGame.HALF_PI);
            int n = Count(count);
            for (int i = 0; i < n; i++)
            {
                // Only the start point is scattered; every streak moves along the same dir.
                Vector2 p = pos + side * Random.Range(-spread_across, spread_across) + dir * Random.Range(-spread_along, spread_along);
                Spawn(tex, p, dir, Random.Range(spd_min, spd_max), friction, angle, 0f, scale, growth,
                    hue_min, hue_max, sat, alpha, Random.Range(decay_min, decay_max));
            }
        }

        /// <summary>
        /// Ring of particles between radius_min and radius_max moving outward, turned by rot_offset from
        /// their heading (1.5 ~ tangent), hue graded from hue_min at the top to hue_max at the bottom.
        /// </summary>
        public void CreateGradientPulseOffset(int tex, Vector2 pos, int count, float radius_min, float radius_max, float spd_min, float spd_max, float friction, Vector2 scale, Vector2 growth, float rot_offset, float hue_min, float hue_max, float sat, float alpha, float decay)
        {
            int n = Count(count);
            float start = Random.Range(0f, CrossfireGame.TWO_PI);
            for (int i = 0; i < n; i++)
            {
                // The ring is evenly spaced from a random start, so n = 4 puts particles 90°
                // apart.
                float angle = start + i * CrossfireGame.TWO_PI / n;
                Vector2 dir = game.AngleToVector(angle);
                // Angle 0 gives hue_min, angle π gives hue_max, and ±π/2 gives their average.
                float h = hue_min + (hue_max - hue_min) * (0.5f - 0.5f * Mathf.Cos(angle));
                Spawn(tex, pos + dir * Random.Range(radius_min, radius_max), dir, Random.Range(spd_min, spd_max), friction, angle + rot_offset, 0f,
                    scale, growth, h, h, sat, alpha, decay);
            }
        }
    }
}
