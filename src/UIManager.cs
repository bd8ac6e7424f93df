using UnityEngine;

namespace Crossfire
{
	// A fixed pool of UI elements for one layer. Slots are never null; a destroyed slot is only marked inactive.
	public class UIManager
	{
		public const int MAX_ELEMENTS = 128;

		public CrossfireGame game;
		public UIElement[] ui_element = new UIElement[MAX_ELEMENTS];
		public int[] draw_order = new int[MAX_ELEMENTS];

		public UIManager(CrossfireGame g)
		{
			game = g;
			for (int i = 0; i < MAX_ELEMENTS; i++)
			{
				ui_element[i] = new UIElement();
			}
		}

		public int CreateUIElement(Vector2 pos, int depth, UIElementType type, string s1 = "", string s2 = "", string s3 = "")
		{
			for (int i = 0; i < MAX_ELEMENTS; i++)
			{
				if (!ui_element[i].active)
				{
					ui_element[i].Create(pos, depth, type, s1, s2, s3);
					return i;
				}
			}
			return -1;
		}

		// Fades elements in, lets the anim_state3 bump settle, and removes timed elements when their time is up.
		public void Update(bool animate)
		{
			float dt = CrossfireGame.FRAMETIME_ACTUAL;
			for (int i = 0; i < MAX_ELEMENTS; i++)
			{
				UIElement e = ui_element[i];
				if (!e.active)
					continue;
				if (animate)
				{
					e.alpha = Mathf.Min(1f, e.alpha + dt * 4f);
					e.anim_state3 = Mathf.Max(0f, e.anim_state3 - dt * 3f);
				}
				if (e.death_timer > 0f)
				{
					e.death_timer -= dt;
					if (e.death_timer <= 0f)
					{
						e.death_timer = 0f;
						e.active = false;
					}
					else
					{
						e.alpha = Mathf.Min(e.alpha, e.death_timer * 4f);
					}
				}
			}
		}

		public void Destroy(int i)
		{
			ui_element[i].active = false;
		}

		public void DestroyAll()
		{
			for (int i = 0; i < MAX_ELEMENTS; i++)
			{
				ui_element[i].active = false;
			}
		}

		public void DestroyType(UIElementType type)
		{
			for (int i = 0; i < MAX_ELEMENTS; i++)
			{
				if (ui_element[i].type == type)
					ui_element[i].active = false;
			}
		}

		public bool TypeExists(UIElementType type)
		{
			for (int i = 0; i < MAX_ELEMENTS; i++)
			{
				if (ui_element[i].active && ui_element[i].type == type)
					return true;
			}
			return false;
		}

		// Fills draw_order with the live elements in ascending depth (creation slot breaks ties); returns the count.
		public int SortByDepth()
		{
			int count = 0;
			for (int i = 0; i < MAX_ELEMENTS; i++)
			{
				if (!ui_element[i].active)
					continue;
				int j = count;
				while (j > 0 && ui_element[draw_order[j - 1]].depth > ui_element[i].depth)
				{
					draw_order[j] = draw_order[j - 1];
					j--;
				}
				draw_order[j] = i;
				count++;
			}
			return count;
		}
	}
}
