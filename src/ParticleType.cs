namespace Crossfire {
	// Atlas slots: the particle Create methods take these where other callers pass literal texture indexes.
	public static class ParticleType {
		public const int SPARK_BURST = 0;
		public const int CIRCLE_FADE = 4;
		public const int SPARK_STREAK = 6;
		public const int SPARK_IMPACT = 8;
		public const int BLOCK_2 = 21;
		public const int TRIANGLE_FADE_POP = 47;
	}
}
