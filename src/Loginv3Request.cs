/*
 * Builds a login request to the game server's Loginv3 endpoint, sending the current session id
 * with the social platform id and a system info table.
 */
using System.Collections;
using Davinci.Unity.Extensions;
using Davinci.Unity.Network;
using Davinci.Unity.Utils;

namespace Renlenia
{
    public class Loginv3Request : HttpRequest
    {
        public Loginv3Request(string socialPlatformId) : base(GameConfig.Game_Server_Url + "/Loginv3")
        {
            Body["SessionId"] = UniqueComponent<gv>.Instance.SessionId;
            // The login fields are nested under Data, apart from the top-level SessionId.
            Body["Data"] = new Hashtable
            {
                {"SocialPlatformId", socialPlatformId},
                {"SystemInfo", SystemInfoExtensions.ToHashtable()}
            };
        }
    }
}
