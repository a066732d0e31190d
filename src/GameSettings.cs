namespace Renlenia
{
    public static class GameSettings
    {
        public enum GameMode { Normal, Coop }

        public static GameMode Mode = GameMode.Normal;

        /// <summary>
        /// True when the player chose to play the story alone.
        /// </summary>
        public static bool IsChoosePlayingStorySingle;
    }
}
