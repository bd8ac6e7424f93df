/*
 * Names the kinds of camera shake the game can request.
 */
namespace Crossfire {
	public enum CameraShakeType {
		BIG_EXPLOSION, PLAYER_HIT, WARP_FAIL, LASER, ENEMY_DESTROY
	}
}
