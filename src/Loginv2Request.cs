/*
 * Builds a POST-style login request to the game server's Loginv2 endpoint, sending the current
 * session id plus the social platform id and device system info.
 */
namespace Renlenia
{
    public class Loginv2Request : Davinci.Unity.Network.HttpRequest
    {
        public Loginv2Request(string socialPlatformId) : base(string.Concat(GameConfig.Game_Server_Url, "/Loginv2"))
        {
            // The session id is read once, when the request is constructed, so later changes to it
            // are not reflected.
            Body["SessionId"] = Davinci.Unity.Utils.UniqueComponent<gv>.Instance.SessionId;
            Body["Data"] = new System.Collections.Hashtable()
            {
                {"SocialPlatformId", socialPlatformId },
                {"SystemInfo", Davinci.Unity.Extensions.SystemInfoExtensions.ToHashtable() },
            };
        }
    }
}
