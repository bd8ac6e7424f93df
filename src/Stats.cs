using UnityEngine;

namespace Crossfire
{
	// A chapter's records: best wave reached and best chapter score, normal and dark.
	public class Stats
	{
		public int high_wave;
		public int high_wave_hyper;
		public long high_score;
		public long high_score_hyper;
	}
}
