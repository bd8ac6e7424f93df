// Stand-in for Unity 4's UnityEngine.Resources: the game's art is not here, so Load gives a blank placeholder
// material (no shader or texture) under the asked name.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path, Type type)
		{
			return new Material(path);
		}
	}
}
