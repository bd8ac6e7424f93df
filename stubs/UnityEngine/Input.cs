// Stand-in for Unity 4's UnityEngine.Input (no device is read here). A host injects input with the Host* methods;
// it takes effect on the next frame that FrameLoop starts, as a key press or a mouse click would.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static Dictionary<KeyCode, int> hold_frames = new Dictionary<KeyCode, int>();
		static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static string typed = "";
		static string frame_text = "";
		static Vector3 mouse = new Vector3(640f, 360f, 0f);
		static Vector3 mouse_last = new Vector3(640f, 360f, 0f);
		static Vector2 mouse_delta = Vector2.zero;

		public static string inputString { get { return frame_text; } }
		public static Vector3 mousePosition { get { return mouse; } }
		public static bool anyKeyDown { get { return pressed.Count > 0; } }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return pressed.Contains(KeyCode.Mouse0 + button); }

		public static float GetAxisRaw(string axis)
		{
			if (axis == "Horizontal") return Pair(KeyCode.RightArrow, KeyCode.D) - Pair(KeyCode.LeftArrow, KeyCode.A);
			if (axis == "Vertical") return Pair(KeyCode.UpArrow, KeyCode.W) - Pair(KeyCode.DownArrow, KeyCode.S);
			if (axis == "Mouse Y") return mouse_delta.y * 0.1f;
			return 0f;
		}

		public static float GetAxis(string axis) { return GetAxisRaw(axis); }

		static float Pair(KeyCode a, KeyCode b)
		{
			if (held.Contains(a) || held.Contains(b)) return 1f;
			return 0f;
		}

		// Host side: hold a key (or KeyCode.Mouse0..6) from the next frame on, for the given number of frames.
		public static void HostHold(KeyCode key, int frames)
		{
			int left;
			hold_frames.TryGetValue(key, out left);
			hold_frames[key] = Mathf.Max(left, frames);
			string c = KeyText(key);
			if (c != "") typed += c;
		}

		public static void HostPress(KeyCode key) { HostHold(key, 1); }
		public static void HostType(string text) { typed += text; }
		public static void HostClick(int button) { HostHold(KeyCode.Mouse0 + button, 1); }

		// Screen position in Unity's convention: pixels from the bottom-left corner.
		public static void HostMouse(float x, float y) { mouse = new Vector3(x, y, 0f); }

		static string KeyText(KeyCode key)
		{
			if (key >= KeyCode.A && key <= KeyCode.Z) return ((char)key).ToString();
			if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9) return ((char)key).ToString();
			if (key == KeyCode.Space || key == KeyCode.Minus || key == KeyCode.Period) return ((char)key).ToString();
			if (key == KeyCode.Return || key == KeyCode.KeypadEnter) return "\n";
			if (key == KeyCode.Backspace) return "\b";
			return "";
		}

		// Called by FrameLoop at the start of each frame.
		public static void BeginFrame()
		{
			HashSet<KeyCode> now = new HashSet<KeyCode>();
			List<KeyCode> keys = new List<KeyCode>(hold_frames.Keys);
			foreach (KeyCode k in keys)
			{
				if (hold_frames[k] > 0)
				{
					now.Add(k);
					hold_frames[k] = hold_frames[k] - 1;
				}
				else
				{
					hold_frames.Remove(k);
				}
			}
			pressed.Clear();
			foreach (KeyCode k in now)
			{
				if (!held.Contains(k)) pressed.Add(k);
			}
			held = now;
			frame_text = typed;
			typed = "";
			mouse_delta = new Vector2(mouse.x - mouse_last.x, mouse.y - mouse_last.y);
			mouse_last = mouse;
		}

		public static void Reset()
		{
			hold_frames.Clear();
			held.Clear();
			pressed.Clear();
			typed = "";
			frame_text = "";
			mouse = new Vector3(640f, 360f, 0f);
			mouse_last = mouse;
			mouse_delta = Vector2.zero;
		}
	}
}
