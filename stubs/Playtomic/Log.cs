// Stand-in for the Playtomic analytics service (an outside service that cannot be reached here): it counts the
// calls and sends nothing.
namespace Playtomic
{
	public static class Log
	{
		public static int plays;
		public static int sends;

		public static void Play()
		{
			plays++;
		}

		public static void ForceSend()
		{
			sends++;
		}
	}
}
