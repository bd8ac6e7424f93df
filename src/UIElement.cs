/*
 * Holds one pooled UI element: its place, draw depth, kind, up to four strings, flags and
 * animation state. UIManager reads and updates these fields each frame.
 */
using UnityEngine;

namespace Crossfire
{
	// One slot of a UIManager pool. A class, so callers can keep a reference and write to it.
	public class UIElement
	{
		public bool active;
		public Vector2 position;
		public int depth;
		public UIElementType type;

		public string display_string = "";
		public string display_string2 = "";
		public string display_string3 = "";
		public string display_string4 = "";

		public bool flash;
		public bool unlocked = true;
		public bool special;
		public int special2;
		public bool special3;

		public float death_timer;
		public float alpha;
		public float anim_state;
		public float anim_state3;
		public float anim_state4;

		/// <summary>
		/// Resets every field, so a reused slot keeps nothing from its last use. display_string4 is
		/// always cleared because only three strings come in.
		/// </summary>
		public void Create(Vector2 pos, int d, UIElementType t, string s1, string s2, string s3)
		{
			active = true;
			position = pos;
			depth = d;
			type = t;
			display_string = s1;
			display_string2 = s2;
			display_string3 = s3;
			display_string4 = "";
			flash = false;
			unlocked = true;
			special = false;
			special2 = 0;
			special3 = false;
			// 0 means untimed; UIManager removes an element only after a positive timer runs out.
			death_timer = 0f;
			// Starts invisible, and UIManager.Update fades it in by 4 per second when animating.
			alpha = 0f;
			anim_state = 0f;
			anim_state3 = 0f;
			anim_state4 = 0f;
		}
	}
}
