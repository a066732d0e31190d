/*
 * Builds the game server's session calls: each request class names its API and packs its own
 * arguments into a Hashtable, and SessionRequest turns these into a URL and a body. For example,
 * GetFriendListRequest addresses the server URL plus "/GetFriendList" with an empty Data.
 */
using System.Collections;
using Davinci.Unity.Network;
using Davinci.Unity.Utils;

namespace Renlenia
{
    /// <summary>
    /// A call of the game server, as Loginv3Request: SessionId from gv, the call's own fields under Data.
    /// </summary>
    public class SessionRequest : HttpRequest
    {
        public SessionRequest(string api, Hashtable data) : base(GameConfig.Game_Server_Url + "/" + api)
        {
            // The session id is read from gv when the request is built, so a request made before
            // gv.setLogin carries the field's initial null.
            Body["SessionId"] = UniqueComponent<gv>.Instance.SessionId;
            Body["Data"] = data;
        }
    }

    public class GetTrophyInfoRequest : SessionRequest
    {
        public GetTrophyInfoRequest() : base("GetTrophyInfo", new Hashtable()) { }
    }

    public class SetPasswordRequest : SessionRequest
    {
        public SetPasswordRequest(string password) : base("SetPassword", new Hashtable { { "Password", password } }) { }
    }

    public class CompleteRewardCodeRequest : SessionRequest
    {
        public CompleteRewardCodeRequest(string code) : base("CompleteRewardCode", new Hashtable { { "Code", code } }) { }
    }

    public class ChangeAvatarRequest : SessionRequest
    {
        public ChangeAvatarRequest(string avatarId) : base("ChangeAvatar", new Hashtable { { "AvatarId", avatarId } }) { }
    }

    public class GetFriendListRequest : SessionRequest
    {
        public GetFriendListRequest() : base("GetFriendList", new Hashtable()) { }
    }

    public class SendReliefSuppliesRequest : SessionRequest
    {
        /// <summary>
        /// The ids go into Data as the long array given.
        /// </summary>
        public SendReliefSuppliesRequest(long[] userIds) : base("SendReliefSupplies", new Hashtable { { "UserIds", userIds } }) { }
    }

    public class GetRankingDataRequest : SessionRequest
    {
        /// <summary>
        /// Enums go out as their member names, e.g. FilterTypes.Friend as "Friend".
        /// </summary>
        public GetRankingDataRequest(gv.RankingTypes rankingType, gv.FilterTypes filterType, string targetId)
            : base("GetRankingData", new Hashtable
            {
                { "RankingType", rankingType.ToString() },
                { "FilterType", filterType.ToString() },
                { "TargetId", targetId }
            })
        { }
    }
}
