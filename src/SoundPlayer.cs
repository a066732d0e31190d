using UnityEngine;

namespace Renlenia
{
    public static class SoundPlayer
    {
        /// <summary>
        /// The name of the last sound effect played.
        /// </summary>
        public static string LastPlayed { get; private set; }

        /// <summary>
        /// There is no audio: the sound is kept as the last played and logged.
        /// </summary>
        public static void playGameSFX(string name, bool loop, float volume)
        {
            LastPlayed = name;
            Debug.Log(string.Format("SFX {0} (loop: {1}, volume: {2})", name, loop, volume));
        }
    }
}
