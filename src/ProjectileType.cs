/*
 * Names four shot kinds, two for players and two for enemies.
 */
namespace Crossfire {
	public enum ProjectileType {
		PLAYER_VULCAN, PLAYER_MISSILE, ENEMY_DEFAULT, ENEMY_REDUCED
	}
}
