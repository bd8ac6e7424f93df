namespace Crossfire {
	// Atlas slots of the particle textures, as the particle Create methods take them.
	public static class ParticleType {
		/// <summary>
		/// Values are atlas indexes; gaps between them are slots unnamed here.
		/// </summary>
		public const int SPARK_BURST = 0;
		public const int CIRCLE_FADE = 4;
		public const int SPARK_STREAK = 6;
		public const int SPARK_IMPACT = 8;
		public const int BLOCK_2 = 21;
		public const int TRIANGLE_FADE_POP = 47;
	}
}
