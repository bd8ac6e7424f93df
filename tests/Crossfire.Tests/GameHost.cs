using System;
using System.IO;
using Crossfire;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Crossfire.Tests
{
	// Starts the game as the example host does: GameManager on a GameObject, driven by the stand-in frame loop.
	public static class GameHost
	{
		public static string NewDataFolder()
		{
			// A new folder per call keeps profiles and settings from one test out of the next.
			// Calling Boot again with the same folder is how tests check what survives a restart.
			string path = Path.Combine(Path.GetTempPath(), "crossfire-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		public static CrossfireGame Boot(string data_folder)
		{
			// This is set before the GameManager is added, so the boot that follows uses this
			// folder.
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", data_folder);
			FrameLoop.Reset();
			GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
			// manager.game is read only after these two frames have run.
			FrameLoop.Run(2);
			return manager.game;
		}

		public static CrossfireGame Boot()
		{
			return Boot(NewDataFolder());
		}

		// A fresh start on which the player names a profile ACE and reaches the main menu.
		public static CrossfireGame NewPlayer(string data_folder)
		{
			CrossfireGame game = Boot(data_folder);
			FrameLoop.Run(40);
			Type("ace");
			Press(KeyCode.Return);
			return game;
		}

		public static CrossfireGame NewPlayer()
		{
			return NewPlayer(NewDataFolder());
		}

		public static void Frames(int n)
		{
			FrameLoop.Run(n);
		}

		// Presses a key for one frame, then lets the menus take it and settle.
		public static void Press(KeyCode key)
		{
			Input.HostPress(key);
			FrameLoop.Run(40);
		}

		public static void Type(string text)
		{
			Input.HostType(text);
			FrameLoop.Run(2);
		}
	}
}
