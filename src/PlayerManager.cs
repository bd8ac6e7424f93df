/*
 * Owns two Player objects, of which the first num_players (1 by default) take part in the loops.
 * Creating, respawning and destroying first remove the POWER_METER elements on UI layer 1. Update
 * and Killed treat a player as active while it is alive or has a respawn delay pending. The
 * stored_ arrays let StoreMeter save each super meter and RestoreMeter put it back later.
 */
using UnityEngine;

namespace Crossfire {
	public class PlayerManager {
		public const int MAX_PLAYERS = 2;

		public CrossfireGame game;

		/// <summary>
		/// Always holds MAX_PLAYERS objects. Only DestroyAll also touches slots past num_players.
		/// </summary>
		public Player[] player = new Player[MAX_PLAYERS];
		public int num_players = 1;

		// super meter kept across chapters (StoreMeter / RestoreMeter)
		public int[] stored_segments = new int[MAX_PLAYERS];
		public float[] stored_meter = new float[MAX_PLAYERS];

		public PlayerManager(CrossfireGame g)
		{
			game = g;

			for (int i = 0; i < MAX_PLAYERS; i++)
			{
				player[i] = new Player(g);
				// -1 is the same value DestroyAll restores after it removes the meter elements.
				player[i].ui_meter = -1;
			}
		}

		// New ships; upgrades reset only when a new game was chosen (new_upgrades), not on CONTINUE.
		public void CreatePlayers(Vector2 pos)
		{
			game.ui_manager[1].DestroyType(UIElementType.POWER_METER);

			for (int i = 0; i < num_players; i++)
			{
				player[i].Create(pos, i);
			}

			// Cleared after every call, so a later CreatePlayers sees it false unless it is set
			// again in between.
			game.new_upgrades = false;
		}

		// Upgrade waves: the ship fades in again, its super meter kept.
		public void RespawnPlayers(Vector2 pos)
		{
			game.ui_manager[1].DestroyType(UIElementType.POWER_METER);

			for (int i = 0; i < num_players; i++)
			{
				// Read before Respawn and written back after it, so the meter from before the call
				// survives whatever Respawn sets.
				int segments = player[i].segments_full;
				float meter = player[i].orb_meter;

				player[i].Respawn(pos, i);

				player[i].segments_full = segments;
				player[i].orb_meter = meter;
			}
		}

		public void Update()
		{
			for (int i = 0; i < num_players; i++)
			{
				// A dead player with respawn_delay above 0 is still updated.
				if (player[i].alive || player[i].respawn_delay > 0f)
				{
					player[i].Update();
				}
			}
		}

		/// <summary>
		/// True only when no active player is alive or waiting to respawn. With num_players 0 it is
		/// true at once.
		/// </summary>
		public bool Killed()
		{
			for (int i = 0; i < num_players; i++)
			{
				if (player[i].alive || player[i].respawn_delay > 0f)
				{
					return false;
				}
			}

			return true;
		}

		public void DestroyAll()
		{
			game.ui_manager[1].DestroyType(UIElementType.POWER_METER);

			// Loops over MAX_PLAYERS, so an unused second slot is reset too.
			for (int i = 0; i < MAX_PLAYERS; i++)
			{
				player[i].alive = false;
				player[i].respawn_delay = 0f;
				player[i].ui_meter = -1;
			}
		}

		public void SaveHealth()
		{
			for (int i = 0; i < num_players; i++)
			{
				player[i].SaveHealth();
			}
		}

		// Full repair ("SHIP REPAIRED") after an upgrade fill or the shop.
		public void SetHealth()
		{
			for (int i = 0; i < num_players; i++)
			{
				player[i].health = player[i].GetHealthMax();
			}
		}

		public void StoreMeter()
		{
			for (int i = 0; i < num_players; i++)
			{
				// If RestoreMeter runs before any StoreMeter, it writes the arrays' initial zeros.
				stored_segments[i] = player[i].segments_full;
				stored_meter[i] = player[i].orb_meter;
			}
		}

		public void RestoreMeter()
		{
			for (int i = 0; i < num_players; i++)
			{
				player[i].segments_full = stored_segments[i];
				player[i].orb_meter = stored_meter[i];
			}
		}

		public void AddUpgradePoints(int points)
		{
			for (int i = 0; i < num_players; i++)
			{
				// Every active player gets the full amount; it is not split between them.
				player[i].upgrade_points += points;
			}
		}
	}
}
