/*
 * Holds the state every game entity shares: owner game, liveness, slot number, motion and size.
 */
using UnityEngine;

namespace Crossfire {
	public class EntityBase {
		public enum TeamType { PLAYER, ENEMY }

		public CrossfireGame game;
		public bool alive;
		public int entity_num;

		public Vector2 position;
		public Vector2 direction;
		public Vector2 movement;
		public float speed;
		public float max_speed;
		public float min_speed;
		public float rotation;
		public float size;

		/// <summary>
		/// Both helpers scale by CrossfireGame.FRAMETIME_RATIO: acceleration adds to movement, and
		/// movement adds to position.
		/// </summary>
		public void AddMotion(Vector2 accel)
		{
			movement += accel * CrossfireGame.FRAMETIME_RATIO;
		}

		public void UpdateMotionSimple()
		{
			position += movement * CrossfireGame.FRAMETIME_RATIO;
		}
	}
}
