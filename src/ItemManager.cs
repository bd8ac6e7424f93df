/*
 * Keeps a fixed pool of 256 Item objects, all made in the constructor and reused by their alive
 * flag. CreateItem claims the first dead slot. Update advances each live item, then lets it
 * collide with players if it survived. The destroy methods clear items by x range or all at once.
 */
using UnityEngine;

namespace Crossfire {
	public class ItemManager {
		public const int MAX_ITEMS = 256;

		public CrossfireGame game;

		public Item[] item = new Item[MAX_ITEMS];
		public int num_items;

		public ItemManager(CrossfireGame g)
		{
			game = g;

			for (int i = 0; i < MAX_ITEMS; i++)
			{
				item[i] = new Item(g);
			}
		}

		// Returns the item index, or -1 when the pool is full. An item given a grid cell (row > -1) stays locked to it.
		public int CreateItem(Vector2 pos, ItemType type, int row, int column)
		{
			for (int i = 0; i < MAX_ITEMS; i++)
			{
				if (!item[i].alive)
				{
					item[i].Create(pos, i, type, row, column);
					// Row -1 means no grid cell, so such an item is not locked.
					item[i].locked = row > -1;

					num_items++;

					return i;
				}
			}

			// Returned when all 256 slots are alive; nothing is created.
			return -1;
		}

		public int CurrentPowerups()
		{
			int count = 0;

			for (int i = 0; i < MAX_ITEMS; i++)
			{
				// Counts only powerups: ORB and GRAV_NODE items are excluded.
				if (item[i].alive && item[i].type != ItemType.ORB && item[i].type != ItemType.GRAV_NODE)
				{
					count++;
				}
			}

			return count;
		}

		public void Update()
		{
			for (int i = 0; i < MAX_ITEMS; i++)
			{
				if (item[i].alive)
				{
					item[i].Update();

					// Checked again because Update may have killed the item.
					if (item[i].alive)
					{
						item[i].CollideWithPlayers();
					}
				}
			}
		}

		public void DestroyRange(float lt, float rt)
		{
			for (int i = 0; i < MAX_ITEMS; i++)
			{
				// Both bounds are inclusive.
				if (item[i].alive && item[i].position.x >= lt && item[i].position.x <= rt)
				{
					item[i].Destroy(-1);
				}
			}
		}

		/// <summary>
		/// Sets the flags directly without calling Destroy, and resets num_items to 0.
		/// </summary>
		public void DestroyAll()
		{
			for (int i = 0; i < MAX_ITEMS; i++)
			{
				item[i].alive = false;
			}

			num_items = 0;
		}
	}
}
