// Stand-in for Unity 4's UnityEngine.Debug (no console window here): Log prints a line on standard error.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message)
		{
			Console.Error.WriteLine("log: " + message);
		}
	}
}
