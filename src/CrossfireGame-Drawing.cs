/*
 * Builds a fixed pool of quads once and refills it every frame. DrawingInit allocates the vertex,
 * UV, colour and index arrays and converts the atlas and glyph pixel rectangles to UVs, so it has
 * to run before any drawing. Each frame, StartDrawing resets quadIndex and the z offset. The draw
 * methods then add quads; text goes through DrawString, which turns each character into one quad
 * from its glyph slot. EndDrawing blanks whatever the previous frame used beyond this frame's
 * count and passes the arrays to render_layer. quadIndex is the state they all share: the number
 * of quads drawn so far this frame.
 */
using UnityEngine;

namespace Crossfire
{
    // The drawing core: one dynamic mesh of quads, textured from one 1024x1024 atlas, handed to the
    // RenderLayer once per frame.
    public partial class CrossfireGame
    {
        /// <summary>
        /// A sprite's rectangle in atlas pixels, with top measured down from the atlas's top edge.
        /// </summary>
        public struct AtlasCoordinates
        {
            public int left;
            public int top;
            public int width;
            public int height;
        }

        /// <summary>
        /// A glyph's rectangle relative to the font slot's corner, with its placement offsets and
        /// advance, all in font pixels at FONT_CAP_HEIGHT size.
        /// </summary>
        public struct CharInfo
        {
            public int x;
            public int y;
            public int width;
            public int height;
            public int xoffset;
            public int yoffset;
            public int xadvance;
        }

        public const int NUM_ATLAS_SLOTS = 79;
        public const int NUM_TEXT_CHARS = 128;
        public const int FONT_SLOT = 24;
        public const float ATLAS_SIZE = 1024f;
        public const float FONT_CAP_HEIGHT = 52f;
        public const float ARENA_BOTTOM = 675f;

        public RenderLayer render_layer;

        public Vector3[] vertices;
        public Vector2[] UVs;
        public Color[] colors;
        public int[] triangles;
        public int quadIndex;
        /// <summary>
        /// 16383 quads take 65532 vertices, which stays under the 65536 that 16-bit mesh indices
        /// can address.
        /// </summary>
        public int numTotalQuads = 16383;
        /// <summary>
        /// Quad count of the previous frame; EndDrawing clears the quads from this frame's count up
        /// to it.
        /// </summary>
        public int last_quad_count;
        public float z_offset;
        public float z_offset_inc = -0.001f;
        public bool drawing_initialized;

        // Slots 0..78 are the atlas sprites; slot NUM_ATLAS_SLOTS + c is the glyph of character c.
        public AtlasCoordinates[] atlas_coordinates = new AtlasCoordinates[NUM_ATLAS_SLOTS];
        public CharInfo[] char_infos = new CharInfo[NUM_TEXT_CHARS];
        /// <summary>
        /// 79 sprite slots plus 128 glyph slots gives 207 entries.
        /// </summary>
        public Vector2[] atlas_left_top = new Vector2[NUM_ATLAS_SLOTS + NUM_TEXT_CHARS];
        public Vector2[] atlas_right_bottom = new Vector2[NUM_ATLAS_SLOTS + NUM_TEXT_CHARS];

        public float pause_fade = 1f;
        public float overlay_fade_victory;
        public float glow_mod = 1f;
        public float brightness_overload;
        public float pulse;
        public float pulse_out;
        public bool alternate_frame;
        public bool border_fade_out;
        public float border_fade = 1f;

        public int old_color;
        public float bg_hue;
        public float bg_hue_hi;
        public float bg_saturation;
        public float bg_saturation_hi;
        public float bg_value;
        public bool brighten;
        public Color C_ui_backdrop0;
        public Color C_ui_backdrop1;
        public Color C_ui_backdrop2;
        public Color C_ui_outline1;
        public Color C_ui_outline2;
        public Color C_ui_highlight1;
        public Color C_ui_highlight2;

        public Vector2[] star_pos = new Vector2[512];
        public float[] star_speed = new float[512];
        public float star_speed_min = 0.5f;
        public float star_speed_max = 4f;

        public void DrawingInit()
        {
            // A repeat call returns here and leaves the arrays and UVs untouched.
            if (drawing_initialized)
                return;
            drawing_initialized = true;

            vertices = new Vector3[numTotalQuads * 4];
            UVs = new Vector2[numTotalQuads * 4];
            colors = new Color[numTotalQuads * 4];
            triangles = new int[numTotalQuads * 6];
            // The index pattern never changes: quad q owns vertices 4q..4q+3 and draws triangles
            // (4q, 4q+1, 4q+2) and (4q, 4q+2, 4q+3), so quad 1 gives 4,5,6 and 4,6,7.
            for (int q = 0; q < numTotalQuads; q++)
            {
                triangles[q * 6] = q * 4;
                triangles[q * 6 + 1] = q * 4 + 1;
                triangles[q * 6 + 2] = q * 4 + 2;
                triangles[q * 6 + 3] = q * 4;
                triangles[q * 6 + 4] = q * 4 + 2;
                triangles[q * 6 + 5] = q * 4 + 3;
            }

            // These must come before the two loops below, which read the tables they fill.
            InitAtlas();
            InitCharInfo();
            for (int i = 0; i < NUM_ATLAS_SLOTS; i++)
            {
                SetAtlasUV(i, atlas_coordinates[i].left, atlas_coordinates[i].top, atlas_coordinates[i].width, atlas_coordinates[i].height);
            }
            for (int c = 0; c < NUM_TEXT_CHARS; c++)
            {
                // A glyph's UV rectangle is the font slot's corner plus the glyph's own offset
                // inside it.
                SetAtlasUV(NUM_ATLAS_SLOTS + c, atlas_coordinates[FONT_SLOT].left + char_infos[c].x,
                    atlas_coordinates[FONT_SLOT].top + char_infos[c].y, char_infos[c].width, char_infos[c].height);
            }
        }

        private void SetAtlasUV(int slot, int left, int top, int width, int height)
        {
            atlas_left_top[slot].x = left / ATLAS_SIZE;
            // V runs upward while atlas rows run downward, hence the 1 minus; a sprite at top 0
            // with height 64 gets v from 1 down to 0.9375.
            atlas_left_top[slot].y = 1f - top / ATLAS_SIZE;
            atlas_right_bottom[slot].x = (left + width) / ATLAS_SIZE;
            atlas_right_bottom[slot].y = 1f - (top + height) / ATLAS_SIZE;
        }

        public void StartDrawing()
        {
            // Must run before the frame's first draw, since EndDrawing takes quadIndex as the
            // frame's quad count.
            quadIndex = 0;
            z_offset = 0f;
        }

        public void EndDrawing()
        {
            // Quads used last frame but not this one are collapsed and made transparent.
            for (int i = quadIndex * 4; i < last_quad_count * 4; i++)
            {
                // Does nothing when this frame used at least as many quads as the last; with 300
                // last frame and 250 now, vertices 1000..1199 are cleared.
                vertices[i] = Vector3.zero;
                colors[i].a = 0f;
            }
            last_quad_count = quadIndex;
            // The whole arrays go over every frame, the blanked tail included.
            render_layer.InitializeArryas(vertices, UVs, colors, triangles);
        }

        public void FadeQuads(float fade)
        {
            // Scales all four channels, alpha included, of the quads drawn so far this frame only,
            // so it fades what was drawn before the call and nothing after it.
            for (int i = 0; i < quadIndex * 4; i++)
            {
                colors[i] = colors[i] * fade;
            }
        }

        public void DrawQuad(Vector2 position, Vector2 scale, Color color, int tex_index)
        {
            DrawQuadFlip(position, scale, color, tex_index, false);
        }

        public void DrawQuadRotated(Vector2 position, Vector2 scale, float rotation, Color color, int tex_index)
        {
            // The scale's x and y go over as separate extents, and the colour's alpha as the alpha
            // argument.
            DrawQuadUIRotated(position, scale.x, scale.y, rotation, color, color.a, tex_index);
        }

        // Mirror about the arena centre line (the shield drawn at the opposite border).
        public Vector2 FlipPosition(Vector2 p)
        {
            // A point d above the centre line comes back d below it; x is untouched.
            p.y = 2f * ARENA_CENTER.y - p.y;
            return p;
        }

        public float WeightedAverage(float a, float b, float w)
        {
            // Linear blend with no clamping: w 0 gives a, 1 gives b and 0.5 the midpoint.
            return a + (b - a) * w;
        }

        // Text: size is the height of the capitals in pixels. pos.x is the left edge and pos.y the
        // vertical centre of the capitals. The font has upper-case glyphs only.
        public void DrawString(string s, Vector2 pos, float size, Color clr)
        {
            // k converts font pixels to screen pixels: size 26 gives k 0.5.
            float k = size / FONT_CAP_HEIGHT;
            // Raises the capitals' centre by half the cap height plus 29 font pixels, scaled by k,
            // to reach the top of the glyph cells, which each yoffset is measured from; at size 52
            // that is pos.y - 55.
            float top = pos.y - (29f + FONT_CAP_HEIGHT * 0.5f) * k;
            Vector2 center = Vector2.zero;
            Vector2 half = Vector2.zero;
            string u = s.ToUpperInvariant();
            for (int i = 0; i < u.Length; i++)
            {
                int ch = u[i];
                // Characters from 128 up are dropped with no advance, since char_infos has only
                // 128 entries.
                if (ch >= NUM_TEXT_CHARS)
                    continue;
                // Spaces and empty glyphs draw nothing but still advance the pen.
                if (ch != 32 && char_infos[ch].width > 0)
                {
                    // DrawQuad is given the glyph's centre and half its size, so the centre is the
                    // offset corner plus the half size.
                    half.x = char_infos[ch].width * k * 0.5f;
                    half.y = char_infos[ch].height * k * 0.5f;
                    center.x = pos.x + char_infos[ch].xoffset * k + half.x;
                    center.y = top + char_infos[ch].yoffset * k + half.y;
                    DrawQuad(center, half, clr, NUM_ATLAS_SLOTS + ch);
                }
                pos.x += char_infos[ch].xadvance * k;
            }
        }

        public float StringWidth(string s, float size)
        {
            float width = 0f;
            string u = s.ToUpperInvariant();
            for (int i = 0; i < u.Length; i++)
            {
                // Same filter as DrawString, and it sums the advance of every kept character,
                // including the last one.
                if (u[i] < NUM_TEXT_CHARS)
                    width += char_infos[u[i]].xadvance;
            }
            return width * size / FONT_CAP_HEIGHT;
        }

        public void DrawStringAlignCenter(string s, Vector2 position, float size, Color color)
        {
            position.x -= StringWidth(s, size) * 0.5f;
            DrawString(s, position, size, color);
        }

        public void DrawDebug()
        {
            if (cheats_enabled)
            {
                // quadIndex here counts only the quads drawn before this call.
                DrawString("QUADS " + quadIndex, new Vector2(8f, 14f), 12f, C_ui_highlight2);
            }
        }

        // The starfield and the HUD bands outside the arena.
        public void DrawBordersBack()
        {
            Color c = C_ui_highlight1;
            Vector2 v = Vector2.zero;
            Vector2 s = Vector2.zero;

            // border_fade moves by twice FRAMETIME_ACTUAL per call toward 0 or 1 and stays clamped
            // there; it gates both border methods.
            border_fade = border_fade_out ? Mathf.Max(0f, border_fade - FRAMETIME_ACTUAL * 2f) : Mathf.Min(1f, border_fade + FRAMETIME_ACTUAL * 2f);

            s.y = 1.5f;
            for (int i = 0; i < 512; i++)
            {
                // Only stars inside x -60..1340 and y -5..725 are drawn.
                if (star_pos[i].x > -60f && star_pos[i].x < 1340f && star_pos[i].y > -5f && star_pos[i].y < 725f)
                {
                    // Faster stars are longer: speed 4 gives a half length of 14.
                    s.x = 2f + star_speed[i] * 3f;
                    // Alpha runs from 0.2 at star_speed_min to 0.8 at star_speed_max; speed 2.25
                    // gives 0.5.
                    c.a = 0.2f + 0.6f * (star_speed[i] - star_speed_min) / (star_speed_max - star_speed_min);
                    DrawQuad(star_pos[i], s, c, 65);
                }
            }

            if (border_fade > 0f)
            {
                c = C_ui_backdrop0;
                c.a = border_fade;
                // Each band is 1280 wide and 45 high: one covers y 0..45 and the other runs from
                // ARENA_BOTTOM to 720.
                v.x = s.x = 640f;
                s.y = 22.5f;
                v.y = 22.5f;
                DrawQuad(v, s, c, 64);
                v.y = ARENA_BOTTOM + 22.5f;
                DrawQuad(v, s, c, 64);
            }
        }

        // The arena edges at y 45 and ARENA_BOTTOM: a line and its glow.
        public void DrawBorders()
        {
            Color c;
            Vector2 v = Vector2.right * 640f;
            Vector2 s = Vector2.right * 640f;

            if (border_fade > 0f)
            {
                c = C_ui_highlight1;
                // Glow alpha is border_fade times (0.2 plus a tenth of pulse_out), times glow_mod.
                c.a = border_fade * (0.2f + pulse_out * 0.1f) * glow_mod;
                s.y = 10f;
                v.y = 45f;
                DrawQuad(v, s, c, 48);
                v.y = ARENA_BOTTOM;
                DrawQuad(v, s, c, 48);

                c = C_ui_outline2;
                c.a = border_fade;
                s.y = 2f;
                v.y = 45f;
                DrawQuad(v, s, c, 64);
                v.y = ARENA_BOTTOM;
                DrawQuad(v, s, c, 64);
            }
        }

        public void DrawItemsTop()
        {
            Color c;
            Item item;
            for (int i = 0; i < ItemManager.MAX_ITEMS; i++)
            {
                if (item_manager.item[i].alive)
                {
                    item = item_manager.item[i];
                    c = item.color;
                    c.a = item.alpha;
                    // The item's alpha replaces the colour's own alpha.
                    DrawQuadFlip(item.position, item.scale, c, item.texture_index, item.flipped);
                }
            }
        }

        public void DrawParticlesBase()
        {
            for (int i = 0; i < particle_manager.particle.Length; i++)
            {
                if (particle_manager.particle[i].alive)
                {
                    DrawQuadRotated(particle_manager.particle[i].position, particle_manager.particle[i].scale,
                        particle_manager.particle[i].rotation, particle_manager.particle[i].color, particle_manager.particle[i].tex_index);
                }
            }
        }

        private void DrawProjectilesEnemy()
        {
            Projectile projectile;
            for (int p = 0; p < projectile_manager.num_enemy_projectiles; p++)
            {
                // Only the first num_enemy_projectiles entries of enemy_sorter are used, drawn in
                // that order, each an index into the projectile array.
                projectile = projectile_manager.projectile[projectile_manager.enemy_sorter[p]];
                DrawQuadRotated(projectile.position, projectile.scale, projectile.rotation,
                    projectile.color, projectile.texture_index);
            }
        }
    }
}
