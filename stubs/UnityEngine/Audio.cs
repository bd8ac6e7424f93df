// Stand-in for Unity 4's audio (no sound device here): AudioClip keeps only its shape (a created clip is silent),
// AudioSource keeps what a device would (clip, time, volume, pitch, pan, loop, playing or paused) and counts the
// one-shots it plays, and AudioLowPassFilter keeps its cutoff. Nothing drives a source each frame: its time is
// brought up to date from Time.time whenever it is read or changed, at the source's pitch, wrapping when it
// loops and stopping at the clip's end when it does not.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples;
		public int channels;
		public int frequency;

		public float length { get { return (float)samples / frequency; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.channels = channels;
			clip.frequency = frequency;
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		// One-shots played by every source since the start (a test reads it to see that a cue was played).
		public static int one_shot_count;

		public AudioClip clip;
		public float volume = 1f;
		public float pan;
		public bool loop;

		float pitch_value = 1f;
		float position;
		float synced_at;
		bool playing;
		bool paused;

		public float pitch
		{
			get { return pitch_value; }
			set { Sync(); pitch_value = value; }
		}

		public float time
		{
			get { Sync(); return position; }
			set { Sync(); position = value; }
		}

		public bool isPlaying
		{
			get { Sync(); return playing; }
		}

		// As in Unity 4: Play resumes a paused source, otherwise (re)starts the clip from the beginning.
		public void Play()
		{
			Sync();
			if (!paused) position = 0f;
			playing = clip != null;
			paused = false;
		}

		public void Pause()
		{
			Sync();
			paused = playing;
			playing = false;
		}

		public void Stop()
		{
			Sync();
			playing = false;
			paused = false;
			position = 0f;
		}

		public void PlayOneShot(AudioClip one_shot, float volumeScale)
		{
			one_shot_count++;
		}

		void Sync()
		{
			float now = Time.time;
			if (playing)
			{
				position += Mathf.Max(0f, now - synced_at) * pitch_value;
				if (position >= clip.length)
				{
					if (loop)
					{
						position = position % clip.length;
					}
					else
					{
						position = 0f;
						playing = false;
					}
				}
			}
			synced_at = now;
		}
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
	}
}
