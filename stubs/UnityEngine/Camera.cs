// Stand-in for Unity 4's UnityEngine.Camera: there is no renderer here, so a camera draws nothing; its transform keeps
// the position it is given, so a host or test can read where the view would be. The scene has one camera: the last
// one made is Camera.main.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main;

		public Camera()
		{
			main = this;
		}
	}
}
