// Stand-in for Unity 4's UnityEngine.Camera: there is no renderer here, so a camera draws nothing; its transform keeps
// the position it is given, so a host or test can read where the view would be. As in Unity, Camera.main is a camera
// whose GameObject is tagged "MainCamera"; of several, the last one made, as a new game here replaces the old scene.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static List<Camera> cameras = new List<Camera>();

		public Camera()
		{
			cameras.Add(this);
		}

		public static Camera main
		{
			get
			{
				for (int i = cameras.Count - 1; i >= 0; i--)
				{
					// Ignores enabled; Unity returns only an enabled camera.
					if (cameras[i].gameObject.tag == "MainCamera") return cameras[i];
				}
				return null;
			}
		}
	}
}
