// Not part of Unity's API: the host side of the stand-in engine. It plays the Unity player's frame loop: Awake when a
// component is added, Start once before its first Update, then Update and LateUpdate each frame with a fixed
// Time.deltaTime of 1/60. Application.Quit ends the loop.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class FrameLoop
	{
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		public static void Register(MonoBehaviour mb)
		{
			behaviours.Add(mb);
			Send(mb, "Awake");
		}

		static void Send(MonoBehaviour mb, string message)
		{
			MethodInfo m = mb.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			if (m == null) return;
			try
			{
				m.Invoke(mb, null);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		// Runs one frame; returns false once the game has quit.
		public static bool Step()
		{
			if (Application.quit_requested) return false;
			Input.BeginFrame();
			Time.time += Time.deltaTime;
			List<MonoBehaviour> live = new List<MonoBehaviour>(behaviours);
			foreach (MonoBehaviour mb in live)
			{
				if (!mb.started)
				{
					mb.started = true;
					Send(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in live)
			{
				if (mb.enabled && !Application.quit_requested) Send(mb, "Update");
			}
			foreach (MonoBehaviour mb in live)
			{
				if (mb.enabled && !Application.quit_requested) Send(mb, "LateUpdate");
			}
			return !Application.quit_requested;
		}

		public static bool Run(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				if (!Step()) return false;
			}
			return !Application.quit_requested;
		}

		// Forgets every behaviour, the input and the clock, so that a new game can start in the same process.
		public static void Reset()
		{
			behaviours.Clear();
			Input.Reset();
			Time.time = 0f;
			Application.quit_requested = false;
			PreviewLabs.PlayerPrefs.Forget();
		}
	}
}
