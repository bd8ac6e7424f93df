using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

namespace Crossfire
{
	// The game's launcher settings, read back at the start from the LAUNCHER_* keys that SaveStats writes.
	public static class PreGame
	{
		public static int effects;
		public static int particles;
		public static int res_index;
		public static bool fullscreen;
		public static bool custom;
		public static int custom_index;

		public static void Load()
		{
			effects = PlayerPrefs.GetInt("LAUNCHER_EFFECTS", effects);
			particles = PlayerPrefs.GetInt("LAUNCHER_PARTICLES", particles);
			res_index = PlayerPrefs.GetInt("LAUNCHER_RESOLUTION", res_index);
			fullscreen = PlayerPrefs.GetBool("LAUNCHER_FULLSCREEN", fullscreen);
			custom = PlayerPrefs.GetBool("LAUNCHER_CUSTOM", custom);
			custom_index = PlayerPrefs.GetInt("LAUNCHER_CUSTOM_INDEX", custom_index);
		}
	}
}
