/*
 * Lists five tutorial screen identifiers as enum values numbered from zero in order.
 */
namespace Crossfire {
	public enum TutorialScreens {
		TD_DASH, TD_DASH2, TD_SWARM, TD_SUPERFIRE, TD_UPGRADE
	}
}
