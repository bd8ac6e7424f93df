// Stand-in for Unity 4's UnityEngine.Application (no player here). Quit ends the FrameLoop; the data folder is
// $UNITY_DATA_PATH when set, else ./data; a screenshot has no renderer behind it, so only its name is kept.
using System;

namespace UnityEngine
{
	public static class Application
	{
		public static bool quit_requested;
		public static string last_screenshot;

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = System.IO.Path.Combine(Environment.CurrentDirectory, "data");
				System.IO.Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void Quit()
		{
			quit_requested = true;
		}

		public static void CaptureScreenshot(string filename)
		{
			last_screenshot = filename;
			Debug.Log("screenshot requested: " + filename);
		}
	}
}
