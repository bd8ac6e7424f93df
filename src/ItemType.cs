/*
 * Lists the five item kinds, numbered 0 through 4.
 */
namespace Crossfire {
	public enum ItemType {
		ORB = 0,
		POWERUP_BOMB = 1,
		POWERUP_ORB = 2,
		POWERUP_SHIELD = 3,
		GRAV_NODE = 4
	}
}
