/*
 * Starts a game through GameHost and reads back the vertex, uv and colour arrays of its render
 * layer's mesh, the way a renderer would see them. Quad q owns vertices q*4 to q*4+3, and only
 * quads below last_quad_count belong to the current frame. Find and Glyphs turn each quad's
 * corners into a screen-pixel centre with Center, then match its uv against an atlas slot. The
 * tests use these to check the main menu text, stars and borders, the blanking of quads left over
 * from a busier frame, gameplay objects and the pause dimming.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Crossfire.Tests
{
	// Reads the mesh the RenderLayer received, as a renderer would.
	public class DrawingTests
	{
		[Fact]
		public void MainMenuMeshHoldsTheGlyphsOfItsStringsTheStarsAndTheBorders()
		{
			CrossfireGame game = GameHost.NewPlayer();
			Mesh mesh = game.render_layer.mesh;
			Vector3[] v = mesh.vertices;
			Vector2[] uv = mesh.uv;

			// Spaces get no quad, so the nine characters of QUIT GAME give eight glyphs, one per
			// letter.
			Assert.Equal(4, Glyphs(game, v, uv, game.menu_rect[0]).Count);	// PLAY
			Assert.Equal(8, Glyphs(game, v, uv, game.menu_rect[6]).Count);	// QUIT GAME
			int stars = 0;
			for (int i = 0; i < game.star_pos.Length; i++)
			{
				// Only stars inside the 1280 x 720 screen are required to have a quad; this Rect
				// includes the left and top edges but not the right and bottom ones.
				if (new Rect(0f, 0f, Screen.width, Screen.height).Contains(game.star_pos[i]))
				{
					Assert.True(Find(game, v, uv, game.star_pos[i], 65) >= 0);
					stars++;
				}
			}
			// Requiring more than 100 on-screen stars keeps the loop above from passing with no
			// stars checked.
			Assert.True(stars > 100);
			// The two borders are looked for at y 45 and at ARENA_BOTTOM, the same lines the ship
			// sits against in the warp test.
			Assert.True(Find(game, v, uv, new Vector2(640f, 45f), 64) >= 0);
			Assert.True(Find(game, v, uv, new Vector2(640f, CrossfireGame.ARENA_BOTTOM), 64) >= 0);
		}

		[Fact]
		public void AQuieterFrameBlanksTheQuadsLeftFromABusierOne()
		{
			CrossfireGame game = GameHost.NewPlayer();
			GameHost.Press(KeyCode.DownArrow);
			GameHost.Press(KeyCode.DownArrow);
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_ACHIEVEMENTS, game.game_state);
			// The achievements screen draws many more quads than the main menu, which gives a tail
			// of stale quads to check.
			int busy = game.last_quad_count;
			GameHost.Press(KeyCode.Escape);

			// After Escape the frame has at least 300 fewer quads, yet the arrays must still reach
			// busy * 4 entries. Every vertex in that tail must be zero with alpha 0, so nothing
			// from the achievements screen stays visible.
			Assert.True(game.last_quad_count < busy - 300);
			Mesh mesh = game.render_layer.mesh;
			Vector3[] v = mesh.vertices;
			Color[] c = mesh.colors;
			for (int i = game.last_quad_count * 4; i < busy * 4; i++)
			{
				Assert.Equal(0f, c[i].a);
				Assert.Equal(Vector3.zero, v[i]);
			}
		}

		[Fact]
		public void PlayDrawsTheShipItsShotsEnemiesTheirBulletsGemsAndParticles()
		{
			CrossfireGame game = ToPlay();
			ProjectileManager pm = game.projectile_manager;
			// Fire is held one frame at a time, for at most 900 frames, until the first enemy
			// bullet exists.
			for (int n = 0; n < 900 && pm.num_enemy_projectiles == 0; n++)
			{
				Input.HostHold(KeyCode.Space, 1);
				GameHost.Frames(1);
			}
			foreach (Enemy e in game.enemy_manager.enemy)
			{
				if (e.alive)
				{
					e.Destroy(false);	// as a shot would: gems and an explosion
					break;
				}
			}
			// One more frame puts the gems and explosion particles from the destroy into the mesh.
			Input.HostHold(KeyCode.Space, 1);
			GameHost.Frames(1);

			Mesh mesh = game.render_layer.mesh;
			Vector3[] v = mesh.vertices;
			Vector2[] uv = mesh.uv;
			Assert.True(Find(game, v, uv, game.player_manager.player[0].position, 12) >= 0);
			Assert.True(pm.num_player_projectiles > 0 && pm.num_enemy_projectiles > 0);
			// The first num_player_projectiles entries of player_sorter index live shots in the
			// shared projectile pool; enemy_sorter does the same for enemy bullets.
			for (int p = 0; p < pm.num_player_projectiles; p++)
				Assert.True(Find(game, v, uv, pm.projectile[pm.player_sorter[p]].position, pm.projectile[pm.player_sorter[p]].texture_index) >= 0);
			for (int p = 0; p < pm.num_enemy_projectiles; p++)
				Assert.True(Find(game, v, uv, pm.projectile[pm.enemy_sorter[p]].position, pm.projectile[pm.enemy_sorter[p]].texture_index) >= 0);
			int enemies = 0, gems = 0, particles = 0;
			foreach (Enemy e in game.enemy_manager.enemy)
			{
				if (!e.alive)
					continue;
				enemies++;
				Assert.True(Find(game, v, uv, e.position, e.texture_index) >= 0);
			}
			foreach (Item it in game.item_manager.item)
			{
				if (!it.alive)
					continue;
				gems++;
				Assert.True(Find(game, v, uv, it.position, it.texture_index) >= 0);
			}
			foreach (ParticleStruct ps in game.particle_manager.particle)
			{
				if (!ps.alive)
					continue;
				particles++;
				Assert.True(Find(game, v, uv, ps.position, ps.tex_index) >= 0);
			}
			// Each kind must have been seen at least once, so none of the loops above passes while
			// checking nothing.
			Assert.True(enemies > 0 && gems > 0 && particles > 0);
		}

		[Fact]
		public void PauseDimsWhatWasDrawnBeforeThePauseMenuButNotThePauseMenu()
		{
			CrossfireGame game = ToPlay();
			Vector2 border = new Vector2(640f, 45f);
			Color[] c = game.render_layer.mesh.colors;
			// Find gives a quad index, and times 4 gives its first vertex, whose alpha is read.
			Assert.Equal(1f, c[Find(game, game.render_layer.mesh.vertices, game.render_layer.mesh.uv, border, 64) * 4].a);

			GameHost.Press(KeyCode.P);
			Mesh mesh = game.render_layer.mesh;
			Vector3[] v = mesh.vertices;
			Vector2[] uv = mesh.uv;
			c = mesh.colors;
			// Find runs again on the new arrays because the pause menu's quads can change the
			// border's index. The border's alpha must be 0.3 to three decimal places.
			Assert.Equal(0.3f, c[Find(game, v, uv, border, 64) * 4].a, 3);
			List<int> resume = Glyphs(game, v, uv, game.menu_rect[0]);
			// Six glyphs are expected, one for each letter of RESUME, the pause menu's first item,
			// and each must keep full alpha.
			Assert.Equal(6, resume.Count);
			foreach (int q in resume)
				Assert.Equal(1f, c[q * 4].a);
		}

		// Main menu, chapter select, wave select, story, then the first wave once its enemies are in.
		private static CrossfireGame ToPlay()
		{
			CrossfireGame game = GameHost.NewPlayer();
			// GameHost.Press already settles 40 frames after each key; the 200 frames afterwards
			// let the wave's enemies arrive.
			for (int i = 0; i < 4; i++)
				GameHost.Press(KeyCode.Return);
			GameHost.Frames(200);
			Assert.Equal(GameState.GS_GAMEPLAY, game.game_state);
			return game;
		}

		private static Vector2 Center(Vector3[] v, int q)
		{
			// The quad's centre is the mean of its four corners. Mesh coordinates have their
			// origin at the screen centre with y up, so a mesh y of 100 becomes SCREEN_CENTER.y -
			// 100 pixels, 100 px above the centre.
			float x = (v[q * 4].x + v[q * 4 + 1].x + v[q * 4 + 2].x + v[q * 4 + 3].x) * 0.25f;
			float y = (v[q * 4].y + v[q * 4 + 1].y + v[q * 4 + 2].y + v[q * 4 + 3].y) * 0.25f;
			return new Vector2(x + CrossfireGame.SCREEN_CENTER.x, CrossfireGame.SCREEN_CENTER.y - y);
		}

		// The first quad centred on pos (screen pixels, y down) whose texture spans the atlas slot's columns.
		private static int Find(CrossfireGame g, Vector3[] v, Vector2[] uv, Vector2 pos, int slot)
		{
			for (int q = 0; q < g.last_quad_count; q++)
			{
				Vector2 d = Center(v, q) - pos;
				// A match needs a centre within half a pixel on each axis, vertex 0's u equal to
				// the slot's left edge and vertex 2's u equal to its right edge, both compared
				// exactly.
				if (Mathf.Abs(d.x) < 0.5f && Mathf.Abs(d.y) < 0.5f && uv[q * 4].x == g.atlas_left_top[slot].x && uv[q * 4 + 2].x == g.atlas_right_bottom[slot].x)
					return q;
			}
			// The result is -1 when no quad matches; the callers assert that it is not.
			return -1;
		}

		// Quads centred inside r whose texture lies in the font's atlas slot.
		private static List<int> Glyphs(CrossfireGame g, Vector3[] v, Vector2[] uv, Rect r)
		{
			List<int> found = new List<int>();
			// Glyphs take only part of the font slot, so their uv is tested to lie inside the slot
			// rather than to equal its edges.
			Vector2 lt = g.atlas_left_top[CrossfireGame.FONT_SLOT];
			Vector2 rb = g.atlas_right_bottom[CrossfireGame.FONT_SLOT];
			for (int q = 0; q < g.last_quad_count; q++)
			{
				Vector2 a = uv[q * 4 + 1];
				Vector2 b = uv[q * 4 + 3];
				// Vertex 1 must lie at or inside the left-top corner and vertex 3 at or inside the
				// right-bottom corner. Here v runs downward, so lt.y is at least rb.y.
				if (r.Contains(Center(v, q)) && a.x >= lt.x && b.x <= rb.x && a.y <= lt.y && b.y >= rb.y)
					found.Add(q);
			}
			return found;
		}
	}
}
