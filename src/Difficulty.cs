/*
 * Names the three difficulty levels, fixed at 0, 1 and 2.
 */
namespace Crossfire {
	public enum Difficulty {
		D_EASY = 0,
		D_NORMAL = 1,
		D_HARDEST = 2
	}
}
