/*
 * Draws the three UI layers and provides the hit rectangles for buttons. DrawUIBack, DrawUIFront
 * and DrawUITop each draw one layer. The layer's UIManager sorts its elements by depth, and each
 * element goes to DrawUIElement. That method picks colours from flash, unlocked and alpha, then
 * switches on type to panels, text, or the larger helpers for the HUD, meter, shop, scoreboard,
 * leaderboard, tutorial and story. UIElementExtents gives the half-size an element's panel is
 * drawn at, and the RectButton methods turn the same half-size fields into hit rectangles. The
 * screen's y axis grows downward here.
 */
using UnityEngine;

namespace Crossfire
{
	// Drawing of the three UI layers (0 background/HUD, 1 menu, 2 overlay) and the button hit boxes.
	public partial class CrossfireGame
	{
		// Half-extents of the button backdrops and hit boxes (set in InitializeGlobals, except the icon).
		public Vector2 button_large;
		public Vector2 button_small;
		public Vector2 button_mini;
		public Vector2 button_wave;
		public Vector2 button_mode;
		public Vector2 button_upgrade;
		public Vector2 button_icon = new Vector2(120f, 36f);

		/// <summary>
		/// Cell x offsets in multiples of US_COLUMN_SPACING: the clear cell sits at -202.5 and the
		/// four level cells at -135, -45, 45 and 135.
		/// </summary>
		private static float[] US_CELL_OFFSETS = new float[5] {-4.5f, -3f, -1f, 1f, 3f};
		/// <summary>
		/// Indexed by leaderboard_filter, which must be 0..2.
		/// </summary>
		private static string[] LEADERBOARD_FILTERS = new string[3] {"GLOBAL", "AROUND YOU", "FRIENDS"};

		public Rect RectButtonIcon(Vector2 center)
		{
			return RectButtonHalf(center, button_icon);
		}

		public Rect RectButtonMini(Vector2 center)
		{
			return RectButtonHalf(center, button_mini);
		}

		public Rect RectButtonMode(Vector2 center)
		{
			return RectButtonHalf(center, button_mode);
		}

		public Rect RectButtonWave(Vector2 center)
		{
			return RectButtonHalf(center, button_wave);
		}

		public Rect RectButtonUpgrade(Vector2 center)
		{
			return RectButtonHalf(center, button_upgrade);
		}

		private Rect RectButtonHalf(Vector2 center, Vector2 half)
		{
			// Pads the half-size by 2 on every side; centre (640, 360) with half (120, 36) gives x
			// 518, y 322, width 244 and height 76.
			return new Rect(center.x - (half.x + 2.0f),
							center.y - (half.y + 2.0f),
							(half.x + 2.0f) * 2.0f,
							(half.y + 2.0f) * 2.0f);
		}

		public void DrawUIBack()
		{
			DrawUILayer(0);
		}

		public void DrawUIFront()
		{
			DrawUILayer(1);
		}

		public void DrawUITop()
		{
			DrawUILayer(2);
		}

		private void DrawUILayer(int layer)
		{
			UIManager m = ui_manager[layer];
			// SortByDepth returns how many elements to draw and fills draw_order with their
			// indices in depth order.
			int count = m.SortByDepth();
			float scroll = (layer == 1 && game_state == GameState.GS_MODE_SELECT) ? mode_select_scroll : 0f;
			for (int k = 0; k < count; k++)
			{
				UIElement e = m.ui_element[m.draw_order[k]];
				Vector2 p = e.position;
				// Titles and the backdrop stay put while the chapter cells slide with the page
				// scroll.
				if (e.type != UIElementType.SCREEN_TITLE && e.type != UIElementType.SELECT_BACKDROP)
					p.x += scroll;
				DrawUIElement(e, p);
			}
		}

		public Vector2 UIElementExtents(UIElement e)
		{
			switch (e.type)
			{
				case UIElementType.MEDIUM_MENU_ITEM:
				case UIElementType.PROFILE_NAME:
				case UIElementType.SLIDER_CONTROL:
				case UIElementType.MENU_CRYSTAL:
					return button_large;
				case UIElementType.MINI_ARROW:
					return button_mini;
				case UIElementType.WAVE_ITEM:
				case UIElementType.DIFFICULTY_ITEM:
					return button_wave;
				case UIElementType.MODE_ITEM:
					return button_mode;
				case UIElementType.MENU_SMALL_ITEM:
					return button_icon;
				case UIElementType.MODE_ARROW:
					// A MODE_ARROW without text takes the icon size; display_string must not be
					// null here.
					return e.display_string.Length == 0 ? button_icon : button_small;
			}
			return button_small;
		}

		private void DrawUIElement(UIElement e, Vector2 p)
		{
			// Locked elements draw at 35 percent of their alpha.
			float a = e.alpha * (e.unlocked ? 1f : 0.35f);
			// A special WAVE_ITEM or DIFFICULTY_ITEM keeps the highlight outline even when not
			// flashing.
			bool chosen = e.special && (e.type == UIElementType.WAVE_ITEM || e.type == UIElementType.DIFFICULTY_ITEM);
			Color fill = e.flash ? C_ui_backdrop2 : C_ui_backdrop0;
			Color line = (e.flash || chosen) ? C_ui_highlight1 : C_ui_outline1;
			Color text = e.flash ? C_ui_highlight2 : C_ui_outline2;
			Vector2 half = UIElementExtents(e);
			// Up the screen is negative y: the HUD at y 22 sits above the arena and ARENA_BOTTOM
			// is 675, so down is Vector2.up.
			Vector2 down = Vector2.up;
			// Text is fitted 12 pixels inside each side of the panel.
			float w = half.x * 2f - 24f;
			float text_width;
			string s;

			switch (e.type)
			{
				case UIElementType.BACKGROUND_UI:
					DrawUIHud(a);
					break;
				case UIElementType.POWER_METER:
					DrawUIPowerMeter(e, a);
					break;
				case UIElementType.UPGRADE_PLAYER:
					DrawUIUpgradeShop(e, a);
					break;
				case UIElementType.SCOREBOARD:
					DrawUIScoreboard(p, a);
					break;
				case UIElementType.LEADERBOARD:
					DrawUILeaderboard(p, a);
					break;
				case UIElementType.TUTORIAL:
					DrawUITutorial(e, p, a);
					break;
				case UIElementType.STORY_TEXT:
				case UIElementType.STORY_MAJOR:
					DrawUIStoryLine(e, p, a);
					break;

				case UIElementType.STORY_BARS:
					DrawQuadUIRotated(p - down * 315f, 640f, 45f, 0f, C_ui_backdrop0, a, 64);
					DrawQuadUIRotated(p + down * 315f, 640f, 45f, 0f, C_ui_backdrop0, a, 64);
					DrawQuadUIRotated(p - down * 270f, 640f, 1.5f, 0f, C_ui_outline1, a, 64);
					DrawQuadUIRotated(p + down * 270f, 640f, 1.5f, 0f, C_ui_outline1, a, 64);
					break;
				case UIElementType.SELECT_BACKDROP:
					DrawUIPanel(p, new Vector2(630f, 200f), C_ui_backdrop0, C_ui_outline1, a * 0.6f);
					break;
				case UIElementType.SCREEN_TITLE:
					DrawUIText(e.display_string, p, 34f, C_ui_highlight2, a, 1200f, 0.5f);
					DrawUIText(e.display_string2, p + down * 40f, 18f, text, a, 1200f, 0.5f);
					// With no second line, the third line moves up into its place.
					DrawUIText(e.display_string3, p + down * (e.display_string2.Length == 0 ? 40f : 66f), 18f, text, a, 1200f, 0.5f);
					break;
				case UIElementType.TITLE_CROSSFIRE:
					DrawUIText("SUPER", p - down * 52f, 24f, C_ui_highlight1, a, 0f, 0.5f);
					DrawUIText("CROSSFIRE", p, 72f, C_ui_highlight2, a, 0f, 0.5f);
					break;
				case UIElementType.SMALL_POPUP:
				case UIElementType.POPUP_TEXT:
				case UIElementType.HIDDEN_TEXT_BUTTON:
					DrawUIText(e.display_string, p, 16f, text, a, 1200f, 0.5f);
					DrawUIText(e.display_string2, p + down * 22f, 12f, text, a, 1200f, 0.5f);
					break;
				case UIElementType.MEDIUM_POPUP:
					text_width = Mathf.Max(StringWidth(e.display_string, 24f), Mathf.Max(StringWidth(e.display_string2, 12f), StringWidth(e.display_string3, 12f)));
					// Half width is half the widest line plus 30, capped at 620: a widest line of
					// 300 gives 180.
					DrawUIPanel(p, new Vector2(Mathf.Min(text_width * 0.5f + 30f, 620f), 42f), fill, line, a);
					DrawUIText(e.display_string2, p - down * 24f, 12f, text, a, 1200f, 0.5f);
					DrawUIText(e.display_string, p + down * 2f, 24f, C_ui_highlight2, a, 1200f, 0.5f);
					DrawUIText(e.display_string3, p + down * 28f, 12f, text, a, 1200f, 0.5f);
					break;
				case UIElementType.BIG_POPUP:
					text_width = Mathf.Max(StringWidth(e.display_string, 34f), Mathf.Max(StringWidth(e.display_string2, 16f), StringWidth(e.display_string3, 16f)));
					DrawUIPanel(p, new Vector2(Mathf.Min(text_width * 0.5f + 40f, 620f), 64f), fill, line, a);
					DrawUIText(e.display_string3, p - down * 42f, 16f, text, a, 1200f, 0.5f);
					DrawUIText(e.display_string, p, 34f, C_ui_highlight2, a, 1200f, 0.5f);
					DrawUIText(e.display_string2, p + down * 42f, 16f, text, a, 1200f, 0.5f);
					break;
				case UIElementType.ROUND_BONUS:
					// The label is right-aligned to end 16 left of p, and the value is
					// left-aligned from 16 right of it.
					DrawUIText(e.display_string, p - Vector2.right * 16f, 20f, text, a, 0f, 1f);
					DrawUIText(e.display_string2, p + Vector2.right * 16f, 20f, C_ui_highlight2, a, 0f, 0f);
					break;
				case UIElementType.CONGRATS:
					DrawUIText("CONGRATULATIONS", p, 40f, C_ui_highlight2, a, 1200f, 0.5f);
					DrawUIText(e.display_string + " COMPLETE", p + down * 46f, 20f, text, a, 1200f, 0.5f);
					break;
				case UIElementType.MODE_SCORE:
					DrawUIText("BEST RUN - " + e.display_string, p - Vector2.right * 300f, 16f, text, a, 560f, 0.5f);
					DrawUIText("CHAPTER TOTAL - " + e.display_string2, p + Vector2.right * 300f, 16f, text, a, 560f, 0.5f);
					break;

				case UIElementType.MENU_OPTION:
					// The label ends button_small.x + 20 left of the panel, which is drawn
					// OO_RIGHT to the right of p.
					DrawUIText(e.display_string, p + Vector2.right * (OO_RIGHT - button_small.x - 20f), 20f, text, a, 0f, 1f);
					p.x += OO_RIGHT;
					DrawUIPanel(p, half, fill, line, a);
					DrawUIText(e.display_string2, p, 20f, text, a, w, 0.5f);
					break;
				case UIElementType.MENU_CONTROL:
					DrawUIPanel(p, half, fill, line, a);
					DrawUIText(e.display_string, p, 20f, text, a, w, 0.5f);
					DrawUIText("FIRE - " + e.display_string2, p + down * 52f, 14f, text, a, 1000f, 0.5f);
					DrawUIText("SUPER - " + e.display_string3, p + down * 78f, 14f, text, a, 1000f, 0.5f);
					DrawUIText("WARP - " + e.display_string4, p + down * 104f, 14f, text, a, 1000f, 0.5f);
					break;
				case UIElementType.SLIDER_CONTROL:
					DrawUIPanel(p, half, fill, line, a);
					DrawUIText(e.display_string, p - down * 22f, 14f, text, a, w, 0.5f);
					DrawQuadUIRotated(p + down * 12f, 220f, 2f, 0f, line, a, 64);
					// anim_state4 places the knob on the 440-wide track: 0 at the left end, 1 at
					// the centre and 2 at the right end.
					DrawQuadUIRotated(p + down * 12f + Vector2.right * ((e.anim_state4 - 1f) * 220f), 8f, 14f, 0f, C_ui_highlight2, a, 64);
					break;
				case UIElementType.MINI_ARROW:
					DrawUIPanel(p, half, fill, line, a);
					DrawUIText(e.special2 == 0 ? "<" : ">", p, 22f, text, a, w, 0.5f);
					break;
				case UIElementType.MENU_FORWARD:
					DrawUIPanel(p, half, fill, line, a);
					DrawUIText(e.special ? "<< REWIND" : "FAST FORWARD >>", p, 18f, text, a, w, 0.5f);
					break;
				case UIElementType.MODE_ARROW:
					DrawUIPanel(p, half, fill, line, a);
					// Without text, special picks "< NORMAL" and its absence picks "DARK >".
					s = e.display_string.Length > 0 ? e.display_string : (e.special ? "< NORMAL" : "DARK >");
					DrawUIText(s, p, 20f, text, a, w, 0.5f);
					break;
				case UIElementType.MENU_SMALL_ITEM:
					DrawUIPanel(p, half, fill, line, a);
					DrawUIText(e.display_string2, p - down * 14f, 12f, text, a, w, 0.5f);
					DrawUIText(e.display_string, p + down * 10f, 18f, C_ui_highlight2, a, w, 0.5f);
					break;
				case UIElementType.MENU_PROFILE:
					DrawUIPanel(p, half, fill, line, a);
					s = profile_names[e.special2];
					// An empty profile slot shows EMPTY.
					DrawUIText(s.Length > 0 ? s : "EMPTY", p, 20f, text, a, w, 0.5f);
					break;
				case UIElementType.PROFILE_NAME:
					DrawUIPanel(p, half, fill, line, a);
					// The cursor shows for the first half of every second of state_timer.
					s = profile_name + (Mathf.Repeat(state_timer, 1f) < 0.5f ? "_" : " ");
					// anim_state3 enlarges the name by 20 percent per unit.
					DrawUIText(s, p, 28f * (1f + e.anim_state3 * 0.2f), C_ui_highlight2, a, w, 0.5f);
					break;
				case UIElementType.UNLOCK:
					DrawUIPanel(p, half, fill, line, a);
					DrawUIText(e.display_string, p - down * 10f, 16f, text, a, w, 0.5f);
					s = e.special ? "COMING SOON" : (e.unlocked ? e.display_string2 + " VP" : "UNLOCKED");
					DrawUIText(s, p + down * 15f, 12f, text, a, w, 0.5f);
					break;
				case UIElementType.WAVE_ITEM:
					DrawUIPanel(p, half, fill, line, a);
					DrawUIText("WAVE " + e.display_string, p - down * 10f, 22f, text, a, w, 0.5f);
					DrawUIText(e.display_string2 + " UPGRADE POINTS", p + down * 20f, 11f, text, a, w, 0.5f);
					break;
				case UIElementType.DIFFICULTY_ITEM:
					DrawUIPanel(p, half, fill, line, a);
					DrawUIText(e.display_string, p - down * 10f, 22f, text, a, w, 0.5f);
					DrawUIText(e.display_string2, p + down * 20f, 12f, text, a, w, 0.5f);
					break;
				case UIElementType.MODE_ITEM:
					DrawUIPanel(p, half, fill, line, a);
					// The epilogue cell shows its name alone; every other cell appends special2.
					s = e.display_string == "EPILOGUE" ? e.display_string : e.display_string + " " + e.special2;
					DrawUIText(e.special ? "DARK " + s : s, p - down * 26f, 24f, text, a, w, 0.5f);
					// special3 takes precedence, then unlocked shows the best score, and otherwise
					// the cell reads LOCKED.
					s = e.special3 ? "UNLOCK WITH VICTORY POINTS" : (e.unlocked ? "BEST - " + e.display_string3 : "LOCKED");
					DrawUIText(s, p + down * 18f, 14f, text, a, w, 0.5f);
					break;
				case UIElementType.MENU_ITEM:
					DrawUIPanel(p, half, fill, line, a);
					DrawUIText(e.display_string, p, 20f, text, a, w - 60f, 0.5f);
					// A special2 of 1 adds a VP tag at the panel's left end, 16 in from the edge.
					if (e.special2 == 1)
						DrawUIText("VP", p - Vector2.right * (half.x - 16f), 12f, C_ui_highlight1, a, 0f, 0f);
					break;
				default: // MEDIUM_MENU_ITEM, MENU_CRYSTAL
					DrawUIPanel(p, half, fill, line, a);
					DrawUIText(e.display_string, p, 26f, text, a, w, 0.5f);
					break;
			}
		}

		private void DrawUIPanel(Vector2 pos, Vector2 half, Color fill, Color line, float a)
		{
			// Fill first, then the outline sprite over it at the same size.
			DrawQuadUIRotated(pos, half.x, half.y, 0f, fill, a, 60);
			DrawQuadUIRotated(pos, half.x, half.y, 0f, line, a, 62);
		}

		// Text with its vertical centre at pos.y; align 0 = left edge at pos.x, 0.5 = centred, 1 = right edge.
		// A positive max_w shrinks the text to fit that width.
		private void DrawUIText(string s, Vector2 pos, float size, Color c, float a, float max_w, float align)
		{
			// Null or empty text draws nothing.
			if (string.IsNullOrEmpty(s))
				return;
			float width = StringWidth(s, size);
			if (max_w > 0f && width > max_w)
			{
				// StringWidth is linear in size, so scaling by the ratio fits exactly: width 900
				// with a max of 600 gives two thirds of the size and a width of 600.
				size *= max_w / width;
				width = max_w;
			}
			c.a = a;
			// An align of 0.5 moves the left edge half the width left, which centres the text on
			// pos.x.
			pos.x -= width * align;
			DrawString(s, pos, size, c);
		}

		// Gameplay HUD in the bands above and below the arena.
		private void DrawUIHud(float a)
		{
			Player pl = player_manager.player[0];
			int max = pl.GetHealthMax();
			DrawUIText("SCORE " + ConvertToScore(score_total), new Vector2(20f, 22f), 16f, C_ui_highlight2, a, 0f, 0f);
			// For any max, the label ends 30 pixels left of the leftmost pip's edge; with max 4 it
			// ends at x 1132.
			DrawUIText("ARMOR", new Vector2(1236f - max * 26f, 22f), 14f, C_ui_outline2, a, 0f, 1f);
			for (int i = 0; i < max; i++)
			{
				// Pips run right to left from x 1250 and are lit for every i below the current
				// health.
				DrawQuadUIRotated(new Vector2(1250f - i * 26f, 22f), 10f, 7f, 0f, i < pl.health ? C_ui_highlight1 : C_ui_backdrop2, a, 64);
			}
			DrawUIText(GetWorldName(wave_num) + " - WAVE " + GetWaveNumName(wave_num), new Vector2(20f, ARENA_BOTTOM + 22f), 14f, C_ui_outline2, a, 700f, 0f);
			DrawUIText("CHAPTER " + ConvertToScore(score_chapter), new Vector2(1260f, ARENA_BOTTOM + 22f), 14f, C_ui_outline2, a, 0f, 1f);
		}

		// Super meter segments next to the ship; anim_state is the filling segment (orb_meter).
		private void DrawUIPowerMeter(UIElement e, float a)
		{
			Player pl = player_manager.player[0];
			Vector2 seg_pos = pl.position;
			// The meter sits 48 away from the ship, toward the arena centre.
			seg_pos.y += (seg_pos.y < ARENA_CENTER.y) ? 48f : -48f;
			// Segments are 32 apart and centred on the ship: with 3 segments the first is at x -
			// 32.
			seg_pos.x -= (pl.super_segments - 1) * 16f;
			for (int i = 0; i < pl.super_segments; i++)
			{
				// Segments below segments_full are full, the next one shows anim_state clamped to
				// 0..1, and the rest are empty.
				float f = i < pl.segments_full ? 1f : (i == pl.segments_full ? Mathf.Clamp01(e.anim_state) : 0f);
				DrawQuadUIRotated(seg_pos, 14f, 4f, 0f, C_ui_backdrop2, a * 0.6f, 64);
				if (f > 0f)
				{
					// Full segments turn white while meter_flash is above 0.
					Color clr = i < pl.segments_full ? (pl.meter_flash > 0f ? Color.white : C_ui_highlight1) : C_ui_outline2;
					// A partial bar keeps its left edge: f 0.5 gives a half width of 7 centred 7
					// left of the slot, so it spans from slot - 14 to the slot.
					DrawQuadUIRotated(seg_pos - Vector2.right * (14f * (1f - f)), 14f * f, 4f, 0f, clr, a, 64);
				}
				seg_pos.x += 32f;
			}
		}

		// Two grids of five upgrades: cell 0 clears the upgrade, cells 1-4 are its levels (with their cost).
		private void DrawUIUpgradeShop(UIElement e, float a)
		{
			Player pl = player_manager.player[0];
			DrawUIText("UPGRADE POINTS - " + pl.upgrade_points, new Vector2(SCREEN_CENTER.x, US_ROW_TOP - US_ROW_SPACING * 0.6f),
				22f * (1f + e.anim_state3 * 0.3f), C_ui_highlight2, a, 0f, 0.5f);
			for (int i = 0; i < MAX_UPGRADES; i++)
			{
				// The first half of the upgrades fill the left column, with rows taken from i % 5.
				float x = (i < MAX_UPGRADES / 2) ? US_LEFT_COLUMN : US_RIGHT_COLUMN;
				float y = US_ROW_TOP + US_ROW_SPACING * (i % 5);
				DrawUIText(pl.upgrade_string[i], new Vector2(x + US_COLUMN_SPACING * US_CELL_OFFSETS[0] - US_BUTTON_SIZE, y - US_BUTTON_SIZE - 10f),
					12f, C_ui_outline2, a, 0f, 0f);
				for (int col = 0; col < 5; col++)
				{
					Vector2 cell = new Vector2(x + US_COLUMN_SPACING * US_CELL_OFFSETS[col], y);
					// The clear cell is lit at level 0; level cell c is lit once the level reaches
					// c.
					bool on = col == 0 ? pl.upgrade[i] == 0 : pl.upgrade[i] >= col;
					// menu_selection encodes upgrade and cell as i * 5 + col, so upgrade 7, cell 2
					// is 37.
					bool sel = menu_selection == i * 5 + col;
					DrawUIPanel(cell, button_upgrade, on ? C_ui_backdrop2 : C_ui_backdrop0, sel ? C_ui_highlight1 : C_ui_outline1, a);
					// Cell col shows the cost of level index col - 1.
					DrawUIText(col == 0 ? "0" : pl.UpgradeCostLevel(i, col - 1).ToString(), cell, US_BUTTON_SIZE, on ? C_ui_highlight2 : C_ui_outline2, a, 0f, 0.5f);
				}
			}
		}

		private void DrawUIScoreboard(Vector2 p, float a)
		{
			int n = achievements.achieve_name.Length;
			// Rows per column round up: 19 achievements give 10 rows, the first 10 on the left and
			// 9 on the right.
			int rows = (n + 1) / 2;
			int done = 0;
			for (int i = 0; i < n; i++)
			{
				if (achievements.achieve_complete[i])
					done++;
			}
			DrawUIText("ACHIEVEMENTS - " + done + "/" + n, p - Vector2.up * 270f, 30f, C_ui_highlight2, a, 0f, 0.5f);
			for (int i = 0; i < n; i++)
			{
				bool complete = achievements.achieve_complete[i];
				// Achievement 12 lands in the right column, row 2, at y -215 + 100 = -115 from p.
				Vector2 r = p + new Vector2(i < rows ? -310f : 310f, -215f + (i % rows) * 50f);
				DrawUIPanel(r, new Vector2(300f, 22f), complete ? C_ui_backdrop2 : C_ui_backdrop0, complete ? C_ui_highlight1 : C_ui_outline1, a);
				DrawUIText(achievements.achieve_name[i], r + new Vector2(-288f, -8f), 13f, complete ? C_ui_highlight2 : C_ui_outline2, a, 400f, 0f);
				DrawUIText(achievements.achieve_desc[i], r + new Vector2(-288f, 11f), 9f, C_ui_outline2, a, 576f, 0f);
				// Progress is shown capped at the target.
				long v = achievements.achieve_value[i] < achievements.achieve_target[i] ? achievements.achieve_value[i] : achievements.achieve_target[i];
				string s = complete ? "COMPLETE" : ConvertToScore(v) + "/" + ConvertToScore(achievements.achieve_target[i]);
				DrawUIText(s, r + new Vector2(288f, -8f), 11f, complete ? C_ui_highlight1 : C_ui_outline2, a, 150f, 1f);
			}
		}

		private void DrawUILeaderboard(Vector2 p, float a)
		{
			// Ids from 8 up are dark boards; an id % 8 of 0 is BEST RUN and anything else is
			// CHAPTER TOTAL, so id 9 reads DARK - CHAPTER TOTAL.
			string board = (leaderboard_id >= 8 ? "DARK - " : "NORMAL - ") + (leaderboard_id % 8 == 0 ? "BEST RUN" : "CHAPTER TOTAL");
			DrawUIText(board, p - Vector2.up * 250f, 22f, C_ui_highlight2, a, 600f, 0.5f);
			DrawUIText(LEADERBOARD_FILTERS[leaderboard_filter], p - Vector2.up * 205f, 16f, C_ui_outline2, a, 600f, 0.5f);
			DrawUIPanel(p - Vector2.up * 45f, new Vector2(430f, 140f), C_ui_backdrop0, C_ui_outline1, a);
			for (int r = 0; r < leaderboard_rows.Length; r++)
			{
				// Rows start 160 above p and step 26 down.
				DrawUIText(leaderboard_rows[r], new Vector2(p.x - 410f, p.y - 160f + r * 26f), 15f, C_ui_outline2, a, 820f, 0f);
			}
			if (leaderboard_rows.Length == 0)
				DrawUIText("NO SCORES", p - Vector2.up * 45f, 18f, C_ui_outline2, a, 0f, 0.5f);
			DrawUIText("PAGE " + (leaderboard_page + 1), p + Vector2.up * 110f, 12f, C_ui_outline2, a, 0f, 0.5f);
		}

		private void DrawUITutorial(UIElement e, Vector2 p, float a)
		{
			string title = "UPGRADES";
			string l1 = "EVERY FEW WAVES YOU EARN UPGRADE POINTS";
			string l2 = "SPEND THEM TO IMPROVE YOUR SHIP";
			// Any other special2 keeps the upgrades text.
			switch (e.special2)
			{
				case (int)TutorialScreens.TD_DASH:
					title = "WARP";
					l1 = "PRESS WARP TO JUMP TO THE OPPOSITE BORDER";
					l2 = "WARP AWAY FROM INCOMING FIRE";
					break;
				case (int)TutorialScreens.TD_DASH2:
					title = "WARP OFTEN";
					l1 = "ENEMIES ATTACK FROM BOTH SIDES";
					l2 = "WARP TO DODGE AND TO REACH THEM";
					break;
				case (int)TutorialScreens.TD_SWARM:
					title = "SWARM";
					l1 = "A LARGE SWARM IS COMING";
					l2 = "PRESS SUPER TO CLEAR IT WITH SUPERFIRE";
					break;
				case (int)TutorialScreens.TD_SUPERFIRE:
					title = "SUPERFIRE READY";
					l1 = "GEMS FILL THE SEGMENTS OF YOUR SUPER METER";
					l2 = "PRESS SUPER TO USE A FULL SEGMENT";
					break;
			}
			DrawUIPanel(p, new Vector2(440f, 190f), C_ui_backdrop0, C_ui_highlight1, a);
			DrawUIText(title, p - Vector2.up * 120f, 32f, C_ui_highlight2, a, 840f, 0.5f);
			DrawUIText(l1, p - Vector2.up * 30f, 16f, C_ui_outline2, a, 840f, 0.5f);
			DrawUIText(l2, p + Vector2.up * 10f, 16f, C_ui_outline2, a, 840f, 0.5f);
			DrawUIText("PRESS ANY BUTTON TO CONTINUE", p + Vector2.up * 140f, 14f, C_ui_highlight1, a, 840f, 0.5f);
		}

		// A story line appears once state_timer has reached anim_state4; in the ending it then rolls upward.
		private void DrawUIStoryLine(UIElement e, Vector2 p, float a)
		{
			float t = state_timer - e.anim_state4;
			if (t < 0f)
				return;
			// Fades in over half a second.
			a *= Mathf.Min(1f, t * 2f);
			if (game_state == GameState.GS_ENDING)
			{
				// In the ending the line starts 220 below its place and rises 60 per second.
				p.y += 220f - t * 60f;
				// Alpha falls over the last 60 pixels before the line is 240 above its place: 220
				// - 60t reaches -180 at t about 6.67 and -240 at t about 7.67, where the line is
				// gone.
				a *= Mathf.Clamp01((p.y - (e.position.y - 240f)) / 60f);
				if (a <= 0f)
					return;
			}
			if (e.type == UIElementType.STORY_MAJOR)
			{
				DrawUIText(e.display_string, p, 26f, C_ui_highlight2, a, 1200f, 0.5f);
				// The second line sits 30 below the first.
				DrawUIText(e.display_string2, p + Vector2.up * 30f, 14f, C_ui_outline2, a, 1200f, 0.5f);
			}
			else
			{
				DrawUIText(e.display_string, p, 16f, C_ui_outline2, a, 1200f, 0.5f);
			}
		}
	}
}
