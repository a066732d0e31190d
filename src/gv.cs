/*
 * Holds the player's session and game state between server replies, as a single component reached
 * through UniqueComponent<gv>. setLogin fills nearly every field from the login reply by replacing
 * whole lists; setFriendList and setFriendInfo later update only the friends. Derived views such
 * as the friend lists by status and the running server clock are computed on each read rather than
 * stored. Menus read these fields: AvatarSelectMenu takes the equipped avatar id and
 * WeaponSelectMenu the owned weapon ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Davinci.Unity.Utils;
using UnityEngine;

namespace Renlenia
{
    /// <summary>
    /// The player's state, as the login reply and later replies leave it.
    /// </summary>
    public class gv : UniqueComponent<gv>
    {
        public const string SPECIFIED_MISSION_SINGLE_RATE_TABLE = "SpecifiedMissionSingle";
        public const string SPECIFIED_MISSION_MULTI_RATE_TABLE = "SpecifiedMissionMulti";
        public const string ANYONE_MISSION_SINGLE_RATE_TABLE = "AnyoneMissionSingle";
        public const string ANYONE_MISSION_MULTI_RATE_TABLE = "AnyoneMissionMulti";

        /// <summary>
        /// Member names must match the strings the server sends, since replies are parsed with
        /// Enum.Parse by name.
        /// </summary>
        public enum UserClass { A, B, C, D, E }
        public enum RankingTypes { RankingMission, EventRanking, TrophyRanking }
        public enum FilterTypes { All, Friend, Team }
        public enum WeaponShopType { Weapon, Ticket }
        public enum MovieAdsType { MenuMission, MissionClear, MissionFailed, ConsumeStaminaAll }

        public class User
        {
            public long Id;
            public string UserName;
            public UserClass Class;
            public DateTime ClassDownDate;
            public string EquippedAvatarId;
            public string InviteCode;
        }

        public class UserInfo
        {
            public long Id;
            public string UserName;
            public int Rank;
        }

        public class Friend
        {
            public enum FriendStatus { Friend, Wait_Accept, Hold_Other_Request }
            public enum ReliefStateType { None, Sent, Received }

            public UserInfo UserInfo;
            public FriendStatus Status;
            public ReliefStateType ReliefState;

            /// <summary>
            /// Reading the wrapper's five properties here is where a missing or mistyped friend
            /// field throws.
            /// </summary>
            public static Friend createFriend(CompleteRewardCodeResponse.FriendDataParam p)
            {
                return new Friend
                {
                    UserInfo = new UserInfo { Id = p.Id, UserName = p.UserName, Rank = p.Rank },
                    Status = p.Status,
                    ReliefState = p.ReliefState
                };
            }
        }

        public class TeamMember
        {
            public long Id;
        }

        public class UserGift
        {
            public long Id;
            public string ItemId;
            public int Count;
            public DateTime GetDate;

            public static UserGift createUserGift(CompleteRewardCodeResponse.GiftParam p)
            {
                return new UserGift { Id = p.Id, ItemId = p.ItemId, Count = p.Count, GetDate = p.GetDate };
            }
        }

        public class UserAvatar
        {
            public string AvatarId;
            public string Name;     // text ids of the avatar's name, maker and effect
            public string Brand;
            public string SpecialEffectTextId;
            public int EffectiveType;
            public int EffectiveValue;

            /// <summary>
            /// The avatar's effect text with its value; type 0 is an avatar without effect.
            /// </summary>
            public static string getAvatarSkillTypeString(int effectiveType, int effectiveValue, string specialEffectTextId)
            {
                // The translated text is used as a format string with the value as {0}, so a text
                // "+{0}%" with value 10 gives "+10%"; an id with no translation is itself used as
                // the format.
                return effectiveType == 0 ? string.Empty : string.Format(Translator.get(specialEffectTextId), effectiveValue);
            }
        }

        public class UserWeapon
        {
            public string WeaponId;
            public int WeaponStrengthenLevel;
            public int WeaponSkillLevel;
        }

        public string SessionId;
        public User user = new User();
        public List<Friend> FriendList = new List<Friend>();
        public List<TeamMember> TeamMemberList = new List<TeamMember>();
        public string TeamDissolutionTime;
        public List<UserGift> UserGiftList = new List<UserGift>();
        public List<UserAvatar> PossessionAvatarList = new List<UserAvatar>();
        public List<UserWeapon> UserWeaponList = new List<UserWeapon>();
        /// <summary>
        /// setLogin leaves IsMyUserWeapon, TrophyAchievedData and IsEnableRecord untouched.
        /// </summary>
        public bool IsMyUserWeapon = true;
        public GetTrophyInfoResponse.TrophyDataParam[] TrophyAchievedData;
        public List<Loginv3Response.DisplayRankingEventRewardParam> RankingEventDisplayReward =
            new List<Loginv3Response.DisplayRankingEventRewardParam>();
        public List<GameEvent> EventList = new List<GameEvent>();
        public HashSet<MovieAdsType> AchievedMovieAds = new HashSet<MovieAdsType>();
        public bool IsEnableRecord;
        public int LineMessageCount;

        /// <summary>
        /// ServerTime and ServerTimeAt form one anchor: the server time and the engine time at
        /// which it arrived. Before Now is first set, the anchor is the device's local time at
        /// creation with engine time 0.
        /// </summary>
        private DateTime ServerTime = DateTime.Now;
        private float ServerTimeAt;

        /// <summary>
        /// The server's time at login, moved on by the engine time since then.
        /// </summary>
        public DateTime Now
        {
            // Time.time counts scaled game seconds, so the clock runs with Time.timeScale; e.g. a
            // login stored at Time.time 12.5 and read at 72.5 gives the server's time plus 60
            // seconds.
            get { return ServerTime.AddSeconds(Time.time - ServerTimeAt); }
            // Setting captures Time.time in the same call, so the anchor is taken when the value
            // is stored, not when the server produced it.
            set { ServerTime = value; ServerTimeAt = Time.time; }
        }

        /// <summary>
        /// The login reply carries every weapon with its details, so both lists are one.
        /// </summary>
        public List<UserWeapon> UserWeaponDetailList { get { return UserWeaponList; } }

        /// <summary>
        /// Each read filters FriendList into a new list, so changing the result does not change
        /// FriendList.
        /// </summary>
        public List<Friend> AcceptedFriends { get { return friendsIn(Friend.FriendStatus.Friend); } }
        public List<Friend> WaitAcceptFriends { get { return friendsIn(Friend.FriendStatus.Wait_Accept); } }
        public List<Friend> HoldOtherRequestFriends { get { return friendsIn(Friend.FriendStatus.Hold_Other_Request); } }

        /// <summary>
        /// Accepted friends, highest rank first.
        /// </summary>
        public List<Friend> RankOrderAcceptedFriends
        {
            // OrderByDescending is stable, so equal ranks keep their FriendList order: ranks 5, 9,
            // 5 come out as 9, then the first 5, then the second.
            get { return AcceptedFriends.OrderByDescending(f => f.UserInfo.Rank).ToList(); }
        }

        private List<Friend> friendsIn(Friend.FriendStatus status)
        {
            return FriendList.Where(f => f.Status == status).ToList();
        }

        public void setLogin(Loginv3Response r)
        {
            // Fields are replaced one by one; since the wrappers parse lazily, a bad field in a
            // user, friend, avatar, weapon, gift or event throws from here and leaves the fields
            // set before it already replaced.
            SessionId = r.SessionId;
            Now = r.Now;
            Loginv3Response.UserParam u = r.User;
            user = new User
            {
                Id = u.Id, UserName = u.UserName, Class = u.Class,
                ClassDownDate = u.ClassDownDate, EquippedAvatarId = u.EquippedAvatarId,
                InviteCode = u.InviteCode
            };
            // Each list is rebuilt as a new instance, so a list obtained before login keeps its
            // old contents.
            FriendList = r.FriendData.Select(Friend.createFriend).ToList();
            TeamMemberList = r.TeamMember.Select(id => new TeamMember { Id = id }).ToList();
            TeamDissolutionTime = r.TeamDissolutionTime;
            PossessionAvatarList = r.Avatar.Select(a => new UserAvatar
                {
                    AvatarId = a.AvatarId, Name = a.Name, Brand = a.Brand, SpecialEffectTextId = a.SpecialEffectTextId,
                    EffectiveType = a.EffectiveType, EffectiveValue = a.EffectiveValue
                }).ToList();
            UserWeaponList = r.Weapon.Select(w => new UserWeapon
                { WeaponId = w.WeaponId, WeaponStrengthenLevel = w.WeaponStrengthenLevel, WeaponSkillLevel = w.WeaponSkillLevel }).ToList();
            // Gifts are stored newest GetDate first.
            UserGiftList = r.Gift.Select(UserGift.createUserGift).OrderByDescending(g => g.GetDate).ToList();
            EventList = r.Event.Select(e => new GameEvent
            {
                EventId = e.EventId, Name = e.Name, Description = e.Description, EventBannerId = e.EventBannerId,
                IsCollabo = e.IsCollabo, StartDate = e.StartDate, EndDate = e.EndDate
            }).ToList();
            AchievedMovieAds = new HashSet<MovieAdsType>(r.AchievedMovieAds);
            // The reward wrappers are kept as they are, so their fields are read from the reply's
            // dictionaries only when used.
            RankingEventDisplayReward = r.DisplayRankingEventReward.ToList();
            LineMessageCount = r.LineMessageCount;
        }

        public void setFriendList(GetFriendListResponse response)
        {
            FriendList = response.FriendData.Select(Friend.createFriend).ToList();
        }

        /// <summary>
        /// Replaces the friend with the same user id, or adds a new one.
        /// </summary>
        public void setFriendInfo(CompleteRewardCodeResponse.FriendDataParam friendData)
        {
            // RemoveAll drops every entry with that id, duplicates included, and Add appends, so
            // an updated friend moves to the end of FriendList and after equal-rank friends in
            // RankOrderAcceptedFriends.
            FriendList.RemoveAll(f => f.UserInfo.Id == friendData.Id);
            FriendList.Add(Friend.createFriend(friendData));
        }

        public void setEnableRecord(bool isEnable)
        {
            IsEnableRecord = isEnable;
        }

        public bool isAchievedMovieAdsStatus(MovieAdsType type)
        {
            return AchievedMovieAds.Contains(type);
        }

        /// <summary>
        /// The collabo event running now, or null.
        /// </summary>
        public GameEvent getCurrentCollaboEvent()
        {
            // Now is read once so every event is compared with the same instant; StartDate is
            // inclusive and EndDate exclusive, and the first match in EventList order wins.
            DateTime now = Now;
            return EventList.FirstOrDefault(e => e.IsCollabo && e.StartDate <= now && now < e.EndDate);
        }
    }
}
