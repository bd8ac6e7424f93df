/*
 * Reads back what was actually drawn. Text matches each quad of the render layer's mesh against
 * the glyph atlas to rebuild the strings inside a screen rectangle. The tests compare those
 * strings, the vertex colours and the quad order with the UI elements' fields. Glyph quads found
 * through Text's list give their colours at index quad * 4. The pool test works on one UIManager
 * directly.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Xunit;

namespace Crossfire.Tests
{
	// The three UI layers as the screens use them, read back from the RenderLayer's mesh.
	public class UITests
	{
		[Fact]
		public void TheItemUnderTheCursorIsDrawnHighlightedAndALockedItemDimmed()
		{
			CrossfireGame game = GameHost.NewPlayer();
			Rect r = game.menu_rect[2];
			// Placing the mouse in the middle of menu item 2 makes it the cursor item; the rect's
			// y counts down from the top, so it is flipped against Screen.height.
			Input.HostMouse(640f, Screen.height - (r.y + r.height / 2f));
			GameHost.Frames(5);

			List<int> play = new List<int>();
			List<int> achievements = new List<int>();
			List<int> music = new List<int>();
			Assert.Equal("PLAY", Text(game, game.menu_rect[0], play));
			Assert.Equal("ACHIEVEMENTS", Text(game, game.menu_rect[2], achievements));
			// Text skips spaces, hence SUPERMUSICPLAYER.
			Assert.Equal("SUPERMUSICPLAYER", Text(game, game.menu_rect[5], music));
			Assert.True(game.ui_manager[1].ui_element[game.menu_ui[2]].flash);
			Color[] c = game.render_layer.mesh.colors;
			// Each colour is read from vertex 0 of the item's first glyph quad: the highlight
			// colour for the cursor item, the outline colour at full alpha for the others, and
			// below half alpha for the locked music player.
			Assert.Equal(game.C_ui_highlight2.r, c[achievements[0] * 4].r);
			Assert.Equal(game.C_ui_outline2.r, c[play[0] * 4].r);
			Assert.Equal(1f, c[play[0] * 4].a);
			Assert.False(game.ui_manager[1].ui_element[game.menu_ui[5]].unlocked);
			Assert.True(c[music[0] * 4].a < 0.5f);
		}

		[Fact]
		public void APopupGivenADeathTimerGoesAfterThatTime()
		{
			CrossfireGame game = GameHost.NewPlayer();
			game.victory_points = 5000;
			GameHost.Press(KeyCode.DownArrow);
			GameHost.Press(KeyCode.Return);
			GameHost.Press(KeyCode.RightArrow);
			GameHost.Press(KeyCode.Return);
			Input.HostPress(KeyCode.Return);
			GameHost.Frames(2);

			UIElement popup = null;
			foreach (UIElement e in game.ui_manager[1].ui_element)
			{
				if (e.active && e.display_string == "UNLOCKED - ORB SHOWER")
					popup = e;
			}
			Assert.NotNull(popup);
			// The death_timer starts near 2.5 seconds. After 135 frames the popup is still drawn,
			// and after 155 the element is inactive and its band of the screen has no glyphs left.
			Assert.InRange(popup.death_timer, 2.4f, 2.5f);
			GameHost.Frames(135);
			Assert.True(popup.active);
			Assert.Equal("UNLOCKED-ORBSHOWER", Text(game, new Rect(0f, popup.position.y - 15f, Screen.width, 30f), null));
			GameHost.Frames(20);
			Assert.False(popup.active);
			Assert.Equal("", Text(game, new Rect(0f, popup.position.y - 15f, Screen.width, 30f), null));
		}

		[Fact]
		public void ALayerIsDrawnInAscendingDepthNotInCreationOrder()
		{
			CrossfireGame game = GameHost.NewPlayer();
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_MODE_SELECT, game.game_state);

			// The backdrop (depth 1000) is created after the screen title (7500).
			List<int> title = new List<int>();
			Assert.Equal("CHAPTERSELECT", Text(game, new Rect(0f, 40f, Screen.width, 40f), title));
			Vector3[] v = game.render_layer.mesh.vertices;
			int backdrop = -1;
			// The first quad 1260 wide is taken as the backdrop; finding it before the title's
			// first glyph shows that the mesh is filled by ascending depth.
			for (int q = 0; q < game.last_quad_count && backdrop < 0; q++)
			{
				if (v[q * 4 + 2].x - v[q * 4].x == 1260f)
					backdrop = q;
			}
			Assert.True(backdrop >= 0 && backdrop < title[0]);
		}

		[Fact]
		public void TheProfileNameIsDrawnAsItIsTyped()
		{
			CrossfireGame game = GameHost.Boot();
			GameHost.Frames(40);
			GameHost.Type("ace");
			Rect box = new Rect(0f, 0f, 0f, 0f);
			foreach (UIElement e in game.ui_manager[1].ui_element)
			{
				if (e.active && e.type == UIElementType.PROFILE_NAME)
					box = game.RectButtonLarge(e.position);
			}
			// StartsWith is used because more than the name may be drawn in the box.
			Assert.StartsWith("ACE", Text(game, box, null));
		}

		[Fact]
		public void APoolSlotIsReusedFreshAndAFullPoolGivesMinusOne()
		{
			CrossfireGame game = GameHost.NewPlayer();
			UIManager layer = game.ui_manager[0];
			int first = layer.CreateUIElement(Vector2.zero, 1, UIElementType.SMALL_POPUP, "A");
			layer.ui_element[first].flash = true;
			layer.ui_element[first].unlocked = false;
			layer.ui_element[first].death_timer = 9f;
			layer.DestroyAll();

			// After DestroyAll the next create takes the same slot, and flash, unlocked,
			// death_timer and display_string2 are reset instead of carried over from the old
			// element.
			Assert.Equal(first, layer.CreateUIElement(Vector2.zero, 1, UIElementType.SMALL_POPUP, "B"));
			UIElement e = layer.ui_element[first];
			Assert.True(e.unlocked && !e.flash && e.death_timer == 0f && e.display_string2 == "");
			int made = 1;
			// CreateUIElement returns -1 once every slot is in use; counting the "B" element, the
			// successful creates equal the pool length.
			while (layer.CreateUIElement(Vector2.zero, 1, UIElementType.SMALL_POPUP) >= 0)
				made++;
			Assert.Equal(layer.ui_element.Length, made);
			layer.DestroyType(UIElementType.SMALL_POPUP);
			Assert.False(layer.TypeExists(UIElementType.SMALL_POPUP));
		}

		// The characters whose glyph quads are centred inside r (screen pixels, y down), in drawing order.
		internal static string Text(CrossfireGame g, Rect r, List<int> quads)
		{
			Vector3[] v = g.render_layer.mesh.vertices;
			Vector2[] uv = g.render_layer.mesh.uv;
			StringBuilder sb = new StringBuilder();
			for (int q = 0; q < g.last_quad_count; q++)
			{
				// Vertices 0 and 2 are opposite corners. Their midpoint is moved from mesh space
				// (origin at the screen centre, y up) into screen pixels with y down through
				// SCREEN_CENTER.
				Vector2 center = new Vector2((v[q * 4].x + v[q * 4 + 2].x) * 0.5f + CrossfireGame.SCREEN_CENTER.x, CrossfireGame.SCREEN_CENTER.y - (v[q * 4].y + v[q * 4 + 2].y) * 0.5f);
				if (!r.Contains(center))
					continue;
				// Glyphs follow the NUM_ATLAS_SLOTS other atlas slots, one per character code;
				// starting at 33 skips the space and lower codes, so spaces never appear in the
				// result.
				for (int c = 33; c < CrossfireGame.NUM_TEXT_CHARS; c++)
				{
					int slot = CrossfireGame.NUM_ATLAS_SLOTS + c;
					// A quad counts as a character only when the UVs at vertices 1 and 3 equal
					// that slot's corners exactly, so quads that aren't glyphs add nothing.
					if (uv[q * 4 + 1].x == g.atlas_left_top[slot].x && uv[q * 4 + 1].y == g.atlas_left_top[slot].y
						&& uv[q * 4 + 3].x == g.atlas_right_bottom[slot].x && uv[q * 4 + 3].y == g.atlas_right_bottom[slot].y)
					{
						sb.Append((char)c);
						if (quads != null)
							quads.Add(q);
						break;
					}
				}
			}
			return sb.ToString();
		}
	}
}
