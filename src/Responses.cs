/*
 * Turns decoded server replies into typed objects. Each response constructor reads its top-level
 * keys from Result at once, while lists of objects become ResponseParam wrappers whose properties
 * look up their own dictionary only when read. So a missing top-level key or a wrongly typed list
 * element fails while the response is built, but a bad field inside an object fails wherever that
 * property is first read. ErrorCode and the two exception types give WebAPI the codes it rethrows
 * as their own types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Davinci;
using Davinci.Extensions;
using Davinci.Unity.Network;
using UnityEngine;

namespace Renlenia
{
    /// <summary>
    /// One object of a reply. Like LaunchResponse's params, each property reads Data when it is read.
    /// </summary>
    public class ResponseParam
    {
        /// <summary>
        /// Data holds one decoded object; it can be set from outside but read only by subclasses,
        /// so callers reach its values through the typed properties. Each read repeats the lookup
        /// and cast; nothing is cached.
        /// </summary>
        public Dictionary<string, object> Data { protected get; set; }

        /// <summary>
        /// Numbers are expected boxed as long: unboxing needs the exact type, so a boxed int or
        /// double throws InvalidCastException, and a missing key throws KeyNotFoundException.
        /// </summary>
        protected long L(string key) { return (long)Data[key]; }
        /// <summary>
        /// Unboxes as long first and only then narrows, because a direct (int) unbox of a boxed
        /// long throws; the narrowing has no range check, so in the default unchecked context a
        /// value past int range keeps only its low 32 bits.
        /// </summary>
        protected int I(string key) { return (int)(long)Data[key]; }
        protected string S(string key) { return (string)Data[key]; }
        protected DateTime D(string key) { return toDate(Data[key]); }
        /// <summary>
        /// Enum.Parse matches member names case-sensitively and also takes a numeric string; a name
        /// the enum lacks throws ArgumentException, so each enum in gv must list every name the
        /// server sends.
        /// </summary>
        protected T E<T>(string key) where T : struct { return Enum.Parse<T>((string)Data[key]); }

        public static DateTime toDate(object value)
        {
            // The value must be a string; parsing uses the invariant culture so the device's
            // locale cannot change how the server's date text is read.
            return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
        }

        /// <summary>The list under key, each element wrapped in a T.</summary>
        public static T[] toParams<T>(Dictionary<string, object> result, string key) where T : ResponseParam, new()
        {
            // Each element must be a Dictionary<string, object> or the cast throws; the array is
            // built at once, but every element's fields stay unread until used, and an empty list
            // under the key gives an empty array.
            return result.ToList(key).Select(x => new T { Data = (Dictionary<string, object>)x }).ToArray();
        }
    }

    public class Loginv3Response : SuccessResponse
    {
        public class UserParam : ResponseParam
        {
            public long Id { get { return L("Id"); } }
            public string UserName { get { return S("UserName"); } }
            public gv.UserClass Class { get { return E<gv.UserClass>("Class"); } }
            public DateTime ClassDownDate { get { return D("ClassDownDate"); } }
            public string EquippedAvatarId { get { return S("EquippedAvatarId"); } }
            public string InviteCode { get { return Data.ContainsKey("InviteCode") ? S("InviteCode") : null; } }   //招待コード (無ければnull)
        }

        public class AvatarParam : ResponseParam
        {
            public string AvatarId { get { return S("AvatarId"); } }
            public string Name { get { return S("Name"); } }
            public string Brand { get { return S("Brand"); } }
            public string SpecialEffectTextId { get { return S("SpecialEffectTextId"); } }
            /// <summary>
            /// Read through I, so it must arrive as a boxed long; gv.UserAvatar treats type 0 as an
            /// avatar without an effect.
            /// </summary>
            public int EffectiveType { get { return I("EffectiveType"); } }
            public int EffectiveValue { get { return I("EffectiveValue"); } }
        }

        public class WeaponParam : ResponseParam
        {
            public string WeaponId { get { return S("WeaponId"); } }
            public int WeaponStrengthenLevel { get { return I("WeaponStrengthenLevel"); } }
            public int WeaponSkillLevel { get { return I("WeaponSkillLevel"); } }
        }

        public class EventParam : ResponseParam
        {
            public string EventId { get { return S("EventId"); } }
            public string Name { get { return S("Name"); } }
            public string Description { get { return S("Description"); } }
            public string EventBannerId { get { return S("EventBannerId"); } }
            /// <summary>
            /// Read with a direct bool cast, so the value must arrive as a boxed bool.
            /// </summary>
            public bool IsCollabo { get { return (bool)Data["IsCollabo"]; } }
            public DateTime StartDate { get { return D("StartDate"); } }
            public DateTime EndDate { get { return D("EndDate"); } }
        }

        public class DisplayRankingEventRewardParam : ResponseParam
        {
            public int Type { get { return I("Type"); } }
            public string Name { get { return S("Name"); } }
            public int Count { get { return I("Count"); } }
            public int RankFrom { get { return I("RankFrom"); } }
            public int RankTo { get { return I("RankTo"); } }
            public string ItemId { get { return S("ItemId"); } }
        }

        /// <summary>
        /// Every key read here except LineMessageCount must be present, or construction throws
        /// KeyNotFoundException; the order of steps only decides which missing key is reported
        /// first.
        /// </summary>
        public Loginv3Response(WWW www) : base(www)
        {
            // gv.setLogin keeps this id, and every SessionRequest sends it back.
            SessionId = (string)Result["SessionId"];
            // Parsed right away so gv can anchor its running clock to it.
            Now = ResponseParam.toDate(Result["Now"]);
            // The user object is wrapped, not read, so its own fields are checked only when
            // gv.setLogin copies them.
            User = new UserParam { Data = (Dictionary<string, object>)Result["User"] };
            // Friends share their wrapper with CompleteRewardCodeResponse, GetFriendListResponse
            // and SendReliefSuppliesResponse, so gv.Friend.createFriend serves all of them.
            FriendData = ResponseParam.toParams<CompleteRewardCodeResponse.FriendDataParam>(Result, "FriendData");
            // Each id must be a boxed long; the ids are copied into a plain array rather than
            // wrapped.
            TeamMember = Result.ToList("TeamMember").Select(x => (long)x).ToArray();
            TeamDissolutionTime = (string)Result["TeamDissolutionTime"];
            Avatar = ResponseParam.toParams<AvatarParam>(Result, "Avatar");
            Weapon = ResponseParam.toParams<WeaponParam>(Result, "Weapon");
            Gift = ResponseParam.toParams<CompleteRewardCodeResponse.GiftParam>(Result, "Gift");
            Event = ResponseParam.toParams<EventParam>(Result, "Event");
            // Parsed eagerly unlike the wrapped lists, so an unknown ad type name fails the whole
            // login reply.
            AchievedMovieAds = Result.ToList("AchievedMovieAds").Select(x => Enum.Parse<gv.MovieAdsType>((string)x)).ToArray();
            DisplayRankingEventReward = ResponseParam.toParams<DisplayRankingEventRewardParam>(Result, "DisplayRankingEventReward");
            // Optional: absent gives 0; when present it must be a boxed long, narrowed to int.
            LineMessageCount = Result.ContainsKey("LineMessageCount") ? (int)(long)Result["LineMessageCount"] : 0;
        }

        public int LineMessageCount { get; set; }   //LINEのお知らせ件数 (無ければ0)

        public string SessionId { get; set; }
        public DateTime Now { get; set; }   //サーバー時刻
        public UserParam User { get; set; }
        public CompleteRewardCodeResponse.FriendDataParam[] FriendData { get; set; }
        public long[] TeamMember { get; set; }  //兵団員のユーザーID
        public string TeamDissolutionTime { get; set; }
        public AvatarParam[] Avatar { get; set; }
        public WeaponParam[] Weapon { get; set; }
        public CompleteRewardCodeResponse.GiftParam[] Gift { get; set; }
        public EventParam[] Event { get; set; }
        public gv.MovieAdsType[] AchievedMovieAds { get; set; }
        public DisplayRankingEventRewardParam[] DisplayRankingEventReward { get; set; }
    }

    public class GetTrophyInfoResponse : SuccessResponse
    {
        public class TrophyDataParam : ResponseParam
        {
            public string TrophyId { get { return S("TrophyId"); } }
            public bool IsAchieved { get { return (bool)Data["IsAchieved"]; } }
        }

        public GetTrophyInfoResponse(WWW www) : base(www)
        {
            // gv.TrophyAchievedData has this same element type, so these wrappers can be stored
            // there without copying.
            TrophyData = ResponseParam.toParams<TrophyDataParam>(Result, "TrophyData");
        }

        public TrophyDataParam[] TrophyData { get; set; }
    }

    public class SetPasswordResponse : SuccessResponse
    {
        public SetPasswordResponse(WWW www) : base(www)
        {
            TransferId = (string)Result["TransferId"];
        }

        public string TransferId { get; set; }  //引き継ぎID
    }

    public class CompleteRewardCodeResponse : SuccessResponse
    {
        public class FriendDataParam : ResponseParam
        {
            public long Id { get { return L("Id"); } }    //フレンドのユーザーID
            public string UserName { get { return S("UserName"); } }
            public int Rank { get { return I("Rank"); } }
            /// <summary>
            /// Status and ReliefState are parsed by name, so a server name such as Wait_Accept must
            /// match the enum member exactly, underscore and case included.
            /// </summary>
            public gv.Friend.FriendStatus Status { get { return E<gv.Friend.FriendStatus>("Status"); } }
            public gv.Friend.ReliefStateType ReliefState { get { return E<gv.Friend.ReliefStateType>("ReliefState"); } }
        }

        public class GiftParam : ResponseParam
        {
            public long Id { get { return L("Id"); } }
            public string ItemId { get { return S("ItemId"); } }
            public int Count { get { return I("Count"); } }
            public DateTime GetDate { get { return D("GetDate"); } }
        }

        public CompleteRewardCodeResponse(WWW www) : base(www)
        {
            FriendData = ResponseParam.toParams<FriendDataParam>(Result, "FriendData");
            Gift = ResponseParam.toParams<GiftParam>(Result, "Gift");
        }

        public FriendDataParam[] FriendData { get; set; }
        public GiftParam[] Gift { get; set; }   //受け取り待ちのギフト全件
    }

    public class ChangeAvatarResponse : SuccessResponse
    {
        public ChangeAvatarResponse(WWW www) : base(www)
        {
            AvatarId = (string)Result["AvatarId"];
        }

        public string AvatarId { get; set; }    //装備中のアバターID
    }

    public class GetFriendListResponse : SuccessResponse
    {
        public GetFriendListResponse(WWW www) : base(www)
        {
            FriendData = ResponseParam.toParams<CompleteRewardCodeResponse.FriendDataParam>(Result, "FriendData");
        }

        public CompleteRewardCodeResponse.FriendDataParam[] FriendData { get; set; }
    }

    public class SendReliefSuppliesResponse : SuccessResponse
    {
        public SendReliefSuppliesResponse(WWW www) : base(www)
        {
            FriendData = ResponseParam.toParams<CompleteRewardCodeResponse.FriendDataParam>(Result, "FriendData");
        }

        public CompleteRewardCodeResponse.FriendDataParam[] FriendData { get; set; }    //送った相手の新しい状態
    }

    public class GetRankingDataResponse : SuccessResponse
    {
        public class RankingParam : ResponseParam
        {
            public int Rank { get { return I("Rank"); } }
            public long UserId { get { return L("UserId"); } }
            public string UserName { get { return S("UserName"); } }
            public long Score { get { return L("Score"); } }
        }

        public GetRankingDataResponse(WWW www) : base(www)
        {
            Ranking = ResponseParam.toParams<RankingParam>(Result, "Ranking");
        }

        public RankingParam[] Ranking { get; set; }
    }

    /// <summary>
    /// The error codes of the game server that the client tells apart.
    /// </summary>
    public static class ErrorCode
    {
        /// <summary>
        /// Only User_Not_Found and Already_Invite_Complete have their own exception types, rethrown
        /// as such by WebAPI.send; the other codes reach callers as plain DavinciExceptions
        /// carrying the code.
        /// </summary>
        public const int User_Not_Found = 1001;
        public const int Already_Invite_Complete = 1002;
        public const int Not_Found_SerialCode = 2001;
        public const int Invalid_Code = 2002;
        public const int Already_Used_SerialCode = 2003;
        public const int Already_Send_Friend_Request = 3001;
        public const int Already_Friend = 3002;
    }

    public class UserNotFoundException : DavinciException
    {
        /// <summary>
        /// The code is fixed here; the raw message and text are passed through from the caught
        /// exception.
        /// </summary>
        public UserNotFoundException(string rawErrorMessage, string text) : base(ErrorCode.User_Not_Found, rawErrorMessage, text) { }
    }

    public class AlreadyInviteCompleteException : DavinciException
    {
        public AlreadyInviteCompleteException(string rawErrorMessage, string text) : base(ErrorCode.Already_Invite_Complete, rawErrorMessage, text) { }
    }
}
