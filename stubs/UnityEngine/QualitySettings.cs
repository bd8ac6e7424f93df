// Stand-in for Unity 4's UnityEngine.QualitySettings (no renderer here): keeps what it is set to.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}
}
