/*
 * Owns one looping music source with a low-pass filter, plus a small ring of cue sources, and
 * turns the game's requests into their settings. Awake builds the clips, the music object and the
 * cue sources, so every other method depends on it having run first. Each music setter stores one
 * value and then calls ApplyMusicSettings, which recomputes cutoff, pitch and volume from all of
 * the stored state together. Cues rotate through the sources so that several can overlap, and each
 * is panned by its x position in the arena.
 */
using UnityEngine;

namespace Crossfire
{
    // Music and sound cues. The sound files are missing: every track and cue is a silent placeholder clip.
    public class AudioLayer : MonoBehaviour
    {
        public const int NUM_TRACKS = 9;	// chapters 0..5, 6 menus, 7 ending, 8 story
        public const int NUM_CUES = 41;	// cues 0..40 (PlayCue(40) is the highest used)
        public const int NUM_CUE_SOURCES = 4;
        /// <summary>
        /// Lengths in seconds of the clips that Awake generates.
        /// </summary>
        public const float TRACK_LENGTH = 180.0f;
        public const float CUE_LENGTH = 0.5f;
        /// <summary>
        /// Cutoffs are in hertz; CUTOFF_OPEN is also the upper bound that ApplyMusicSettings clamps
        /// to.
        /// </summary>
        public const float CUTOFF_OPEN = 22000.0f;
        public const float CUTOFF_HYPER = 1200.0f;

        public CrossfireGame game;
        public float volume_fx = 1.0f;

        public AudioClip[] music_clips;
        public AudioClip[] cue_clips;
        public AudioSource music_source;
        public AudioLowPassFilter music_filter;
        public AudioSource[] cue_sources;

        string[] track_names = { "CHAPTER 1", "CHAPTER 2", "CHAPTER 3", "CHAPTER 4", "CHAPTER 5", "???",
            "MAIN MENU", "ENDING", "STORY" };
        bool music_on = true;
        /// <summary>
        /// Starts at 6, the menu track. PlayCurrentTrack replays whatever track PlayMusic was last
        /// given.
        /// </summary>
        int current_track = 6;
        bool music_hyper;
        float music_volume = 1.0f;
        float filter_amount;
        /// <summary>
        /// A custom_filter of 2 and a custom_pitch of 1 are the neutral values: at 2 the player's
        /// term in the cutoff exponent is zero.
        /// </summary>
        float custom_filter = 2.0f;
        float custom_pitch = 1.0f;
        /// <summary>
        /// Index of the cue source the next cue will use. It wraps modulo NUM_CUE_SOURCES.
        /// </summary>
        int next_cue_source;

        /// <summary>
        /// Turning music off stops it at once. Turning it on does not start it; a later PlayMusic
        /// or UnPauseMusic call does.
        /// </summary>
        public bool music_enabled
        {
            get { return music_on; }
            set
            {
                music_on = value;
                if (!music_on)
                {
                    music_source.Stop();
                }
            }
        }

        void Awake()
        {
            music_clips = new AudioClip[NUM_TRACKS];
            for (int i = 0; i < NUM_TRACKS; i++)
            {
                // Clip names come from the index, for example music_6 for track 6.
                music_clips[i] = Placeholder("music_" + i, TRACK_LENGTH);
            }
            cue_clips = new AudioClip[NUM_CUES];
            for (int i = 0; i < NUM_CUES; i++)
            {
                cue_clips[i] = Placeholder("cue_" + i, CUE_LENGTH);
            }

            // The low-pass filter acts on every source of its object, so the music gets an object of its own.
            GameObject music_object = new GameObject("Music");
            music_source = music_object.AddComponent<AudioSource>();
            music_source.loop = true;
            music_filter = music_object.AddComponent<AudioLowPassFilter>();

            cue_sources = new AudioSource[NUM_CUE_SOURCES];
            for (int i = 0; i < NUM_CUE_SOURCES; i++)
            {
                // The cue sources sit on this component's own object, away from the music object's
                // filter, so cues are never low-passed.
                cue_sources[i] = gameObject.AddComponent<AudioSource>();
            }
            // Gives the filter its starting cutoff: with filter_amount 0 and custom_filter 2 it is
            // 22000 × 0.01^0 = 22000 Hz.
            ApplyMusicSettings();
        }

        AudioClip Placeholder(string clip_name, float seconds)
        {
            // The length is in samples of mono audio at 44100 Hz: a 0.5 s cue is 22050 samples and
            // a 180 s track is 7938000.
            return AudioClip.Create(clip_name, (int)(seconds*44100), 1, 44100, false, false);
        }

        public void PlayCueUI(int cue)
        {
            PlayCueSource(cue, 0.0f, 1.0f);
        }

        public void PlayCue(int cue, Vector2 position)
        {
            PlayCueSource(cue, CuePan(position), 1.0f);
        }

        // pitch_up 0..1 raises the cue by up to an octave (the orb meter's fill)
        public void PlayCuePitched(int cue, Vector2 position, float pitch_up)
        {
            PlayCueSource(cue, CuePan(position), 1.0f + pitch_up);
        }

        float CuePan(Vector2 position)
        {
            // Maps x across the arena to a pan of -0.5..0.5: x 0 gives -0.5, x 640 gives 0 and x
            // 1280 gives 0.5. Positions outside the arena are clamped.
            return Mathf.Clamp((position.x - CrossfireGame.ARENA_CENTER.x)/CrossfireGame.ARENA_CENTER.x, -1.0f, 1.0f)*0.5f;
        }

        void PlayCueSource(int cue, float pan, float pitch)
        {
            // With the effects volume at zero or below, nothing plays and the source index does
            // not advance.
            if (volume_fx <= 0.0f)
            {
                return;
            }
            AudioSource source = cue_sources[next_cue_source];
            // Round robin: the fifth cue goes back to the first source.
            next_cue_source = (next_cue_source + 1)%NUM_CUE_SOURCES;
            source.pan = pan;
            source.pitch = pitch;
            source.PlayOneShot(cue_clips[cue], volume_fx);
        }

        public void PlayMusic(int track, bool hyper)
        {
            current_track = track;
            music_hyper = hyper;
            ApplyMusicSettings();
            // Only a different clip stops and reloads the source. Asking for the track already
            // loaded keeps its playback position, while the hyper flag and the filter are still
            // updated.
            if (music_source.clip != music_clips[track])
            {
                music_source.Stop();
                music_source.clip = music_clips[track];
            }
            // With music off the clip is still assigned, so a later UnPauseMusic or PlayMusic can
            // start it.
            if (!music_on)
            {
                music_source.Stop();
            }
            else if (!music_source.isPlaying)
            {
                music_source.Play();
            }
        }

        public void PlayCurrentTrack(bool hyper)
        {
            PlayMusic(current_track, hyper);
        }

        public void PauseMusic()
        {
            music_source.Pause();
        }

        public void UnPauseMusic()
        {
            // While music is off, a paused source stays paused.
            if (music_on)
            {
                music_source.Play();
            }
        }

        public void StopMusic()
        {
            music_source.Stop();
        }

        public void RewindMusic(float amount)
        {
            // Rewinding stops at the start rather than wrapping.
            music_source.time = Mathf.Max(0.0f, music_source.time - amount);
        }

        public void FastForwardMusic(float amount)
        {
            // Fast-forwarding wraps around the clip: at 170 s into a 180 s clip, adding 20 gives
            // 10 s.
            music_source.time = (music_source.time + amount)%music_source.clip.length;
        }

        public string GetTrackName(int track)
        {
            return track_names[track];
        }

        public void SetTrackName(int track, string track_name)
        {
            track_names[track] = track_name;
        }

        // Music player: filter 0..2 (2 = open), pitch 0..2 (1 = normal)
        public void CustomFilter(float filter)
        {
            custom_filter = filter;
            ApplyMusicSettings();
        }

        public void CustomPitch(float pitch)
        {
            custom_pitch = pitch;
            ApplyMusicSettings();
        }

        // The game's filter: amount 0 = none, 1 = muffled; hyper = the dark low-pass. Clears the music player's settings.
        public void AdjustMusicFilter(float amount, bool hyper)
        {
            filter_amount = amount;
            music_hyper = hyper;
            custom_filter = 2.0f;
            custom_pitch = 1.0f;
            ApplyMusicSettings();
        }

        public void AdjustMusicVolume(float volume)
        {
            music_volume = Mathf.Clamp01(volume);
            ApplyMusicSettings();
        }

        void ApplyMusicSettings()
        {
            // Each whole unit of the exponent divides the base by 100. With filter_amount 1 and
            // the player's filter at 2, not hyper: 22000 × 0.01 = 220 Hz. Hyper with amount 0
            // gives 1200 Hz. The player's filter at 0 with amount 0 gives an exponent of 1, so 220
            // Hz.
            float cutoff = (music_hyper ? CUTOFF_HYPER : CUTOFF_OPEN)*Mathf.Pow(0.01f, filter_amount + (2.0f - custom_filter)*0.5f);
            // The clamp keeps the cutoff between 10 Hz and 22000 Hz. For example, hyper with
            // amount 1 and the player's filter at 0 gives 1200 × 0.0001 = 0.12 Hz, which is raised
            // to 10.
            music_filter.cutoffFrequency = Mathf.Clamp(cutoff, 10.0f, CUTOFF_OPEN);
            music_source.pitch = custom_pitch;
            music_source.volume = music_volume;
        }
    }
}
