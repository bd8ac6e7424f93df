/*
 * Keeps the music player screen's state as fields on the game.
 */
using UnityEngine;

namespace Crossfire
{
    public partial class CrossfireGame
    {
        // Music player state (GS_MUSIC_PLAYER)
        public int mp_track;
        public bool mp_paused;
        /// <summary>
        /// The defaults 2 and 1 match AudioLayer's neutral filter and pitch.
        /// </summary>
        public float mp_filter = 2.0f;
        public float mp_pitch = 1.0f;
        public bool music_was_enabled;
        public int ui_mp_track;
    }
}
