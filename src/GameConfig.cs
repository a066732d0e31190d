namespace Renlenia
{
    public static class GameConfig
    {
        /// <summary>
        /// The game server; this machine unless the host points it elsewhere.
        /// </summary>
        public static string Game_Server_Url = "http://127.0.0.1:8080";

        // The outside pages that the menu opens.
        public const string Twitter_Url = "https://twitter.com/intent/tweet";
        public const string Facebook_Url = "https://www.facebook.com/sharer/sharer.php";
        public const string Ca_HP_Url = "https://collabo.example.com/";
        public const string Ca_Twitter_Url = "https://collabo.example.com/twitter";
        public const string Ca_Pixiv_Url = "https://collabo.example.com/pixiv";
        public const string Landalio_HP_Url = "https://landalio.example.com/";
        public const string Inquiry_Url = "https://support.example.com/inquiry";
        public const string Line_Share_Url = "line://msg/text/{0}";  // {0}: the invite code

        private const string Photon_Version = "1.0";

        public static string getPhotonVersion()
        {
            return Photon_Version;
        }
    }
}
