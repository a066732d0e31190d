/*
 * Drives a MainMenu built from the host's scene through its button, toggle and input handlers, and
 * checks which menus and popups end up active, what the local stub server and stubbed SDKs
 * received, and what changed in the shared gv instance. The constructor resets the engine and
 * network stubs, points the game at a fresh GameServer, registers the two scenes a handler may
 * load, and fills gv with a fixed clock, a user, friends, team members, avatars and weapons. Each
 * test then calls Start to build the menu and run one engine step before it clicks anything, and
 * reaches private fields by reflection through Get and F.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Davinci.Unity.Utils;
using Renlenia.GameRoomMatchMakeHelper;
using Stubs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Renlenia.Tests
{
    /// <summary>The main menu's handlers through its Start, on a menu whose serialized fields are all filled.</summary>
    public class MainMenuTests : IDisposable
    {
        /// <summary>
        /// Covers instance and static members of any visibility, so Get can read the menu's private
        /// serialized fields and tests can set private state such as playedAllAnimationAtLogin and
        /// SelectedMissionId.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// Each test gets its own stub server; its Url goes into GameConfig, and Dispose releases
        /// it.
        /// </summary>
        private readonly GameServer server = new GameServer();
        private readonly gv g;
        /// <summary>
        /// Null until Start runs; every helper that reads a field goes through this instance, so
        /// Start must come before any Click, Views or Rows call.
        /// </summary>
        private MainMenu menu;

        public MainMenuTests()
        {
            // Resets shared engine and Photon state first, so objects, requests and rooms left by
            // an earlier test do not leak into this one.
            Engine.Reset();
            PhotonNetwork.Reset();
            GameConfig.Game_Server_Url = server.Url;
            GameSettings.Mode = GameSettings.GameMode.Normal;
            // Both scenes must be registered; a mission start loads GameMain, and the failure and
            // day-change dialogs load the title scene.
            SceneManager.Register("GameMain", () => { });
            SceneManager.Register(SceneCoordinator.Title_Scene, () => { });
            g = UniqueComponent<gv>.Instance;
            // A fixed clock keeps the class countdown and event dates reproducible.
            g.Now = new DateTime(2030, 1, 1);
            // The user's own id 7 is also in TeamMemberList, which is why partner lists show only
            // 8 and 9. The invite code holds a space, so the LINE test can check that it is
            // URL-encoded.
            g.user = new gv.User { Id = 7, UserName = "me", Class = gv.UserClass.B, ClassDownDate = g.Now.AddDays(1), EquippedAvatarId = "a1", InviteCode = "C 1" };
            // Users 2 and 3 are accepted friends, and 3 already has relief Sent; user 4 is still
            // waiting, so only the waiting tab lists it.
            g.FriendList = new List<gv.Friend> { friend(2, 3, gv.Friend.FriendStatus.Friend, gv.Friend.ReliefStateType.None),
                friend(3, 9, gv.Friend.FriendStatus.Friend, gv.Friend.ReliefStateType.Sent), friend(4, 1, gv.Friend.FriendStatus.Wait_Accept, gv.Friend.ReliefStateType.None) };
            g.TeamMemberList = new[] { 7L, 8L, 9L }.Select(id => new gv.TeamMember { Id = id }).ToList();
            // Exactly two avatars, which keeps the ChangeAvatar button interactable; a later test
            // removes one to disable it.
            g.PossessionAvatarList = new[] { "a1", "a2" }.Select(id => new gv.UserAvatar { AvatarId = id, Name = "@N_" + id, Brand = "@B@", SpecialEffectTextId = "@S@" }).ToList();
            g.UserWeaponList = new List<gv.UserWeapon> { new gv.UserWeapon { WeaponId = "w1" } };
        }

        public void Dispose() { server.Dispose(); }

        /// <summary>
        /// Builds a friend whose display name is "u" plus the id and whose rank is given.
        /// </summary>
        private static gv.Friend friend(long id, int rank, gv.Friend.FriendStatus status, gv.Friend.ReliefStateType relief)
        {
            return new gv.Friend { UserInfo = new gv.UserInfo { Id = id, UserName = "u" + id, Rank = rank }, Status = status, ReliefState = relief };
        }

        /// <summary>A MainMenu as the host's scene holds it.</summary>
        internal static MainMenu Build() { return Example.Scenes.BuildMainMenu(); }

        /// <summary>
        /// Looks the field up on the runtime type of target. If no field has that name, GetField
        /// returns null and the call throws, so a renamed field fails the test at this point.
        /// </summary>
        internal static T Get<T>(object target, string field) { return (T)target.GetType().GetField(field, Any).GetValue(target); }

        /// <summary>
        /// Typed read of a private field of the current menu; the cast throws if the field holds
        /// another type.
        /// </summary>
        private T F<T>(string field) { return Get<T>(menu, field); }

        /// <summary>
        /// The single Engine.Step lets the new menu run its start-up before the test acts, so
        /// badges, buttons and the first view are already set.
        /// </summary>
        private void Start() { menu = Build(); Engine.Step(); }

        /// <summary>
        /// Invokes the button's onClick listeners directly, whether the button is interactable or
        /// not.
        /// </summary>
        private void Click(string button) { F<Button>(button).onClick.Invoke(); }

        private string[] Views()
        {
            // Lists the active views, menus first and then popups, each group in its array order.
            // Tests compare whole arrays, so exactly these views must be active.
            return F<GameObject[]>("Menus").Concat(F<GameObject[]>("Popups")).Where(v => v.activeSelf).Select(v => v.name).ToArray();
        }

        private MessageBox Box { get { return UniqueComponent<MessageBox>.Instance; } }

        /// <summary>
        /// Returns the names of the direct children under the named field, in sibling order. List
        /// nodes are named by id, so this shows both which items are listed and their order.
        /// </summary>
        private string[] Rows(string root)
        {
            var o = F<object>(root);
            // The field may hold either a GameObject or a Component such as AvatarSelectMenu, and
            // both are reduced to their transform.
            var t = o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
            return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject.name).ToArray();
        }

        [Fact]
        public void NavigationPushesReturnsChangesAndOpensAndClosesPopups()
        {
            Start();
            // Mypage is the only view active after start-up.
            Assert.Equal(new[] { "Menu_Mypage" }, Views());
            Click("Other");
            Click("InviteAndCodeButton");
            Click("InputCodeButton");
            Assert.Equal(new[] { "Menu_Other_Invite_And_Code_Input_Code" }, Views());
            // CommonReturn goes back one level from the code input to the invite-and-code menu.
            Click("CommonReturn");
            Assert.Equal(new[] { "Menu_Other_Invite_And_Code" }, Views());
            Click("InviteFriendButton");
            // After InviteFriendButton, switching to Mission and pressing return still ends on
            // Menu_Mission.
            Click("Mission");
            Click("CommonReturn");
            Assert.Equal(new[] { "Menu_Mission" }, Views());
            Click("MissionPartnarSelectTeam");
            Assert.Equal(new[] { "Menu_Mission", "Popup_Mission_Team_Partner_Select" }, Views());
            // Partner candidates are the team members other than the user's own id 7, in list
            // order.
            Assert.Equal(new[] { "8", "9" }, Rows("PartnerNodeRoot"));
            // The close button hides the partner popup and leaves the menu under it active.
            Click("GachaDetailCloseButton");
            Assert.Equal(new[] { "Menu_Mission" }, Views());
        }

        [Fact]
        public void OtherMenuOpensViewsPagesLobiEveryplayAndStoresTheRecordSetting()
        {
            Start();
            // Each pair is reached fresh from the Other menu, so every button is checked from the
            // same starting view.
            foreach (var (button, view) in new[] { ("Community", "Menu_Community"), ("Help", "Menu_Single_Scroll_Window"),
                         ("PrivacyPolicy", "Menu_Other_Privacy_Policy"), ("Credit", "Menu_Other_Credit") })
            {
                Click("Other");
                Click(button);
                Assert.Equal(new[] { view }, Views());
            }
            // The call logs are shared, so the test takes their counts first and checks only what
            // these clicks added.
            int lobi = Kayac.Lobi.SDK.LobiCoreBridge.Asked.Count, everyplay = Everyplay.Asked.Count;
            foreach (var b in new[] { "Inquiry", "ToTwitter", "ToFacebook", "ToLobi", "ToLobiRec", "Everyplay" }) Click(b);
            // Only the first three buttons open URLs, in click order; the Lobi buttons reach the
            // Lobi bridge and Everyplay records one request.
            Assert.Equal(new[] { GameConfig.Inquiry_Url, GameConfig.Twitter_Url, GameConfig.Facebook_Url }, Application.OpenedUrls);
            Assert.Equal(new[] { "OpenLobi", "PresentLobiPlay" }, Kayac.Lobi.SDK.LobiCoreBridge.Asked.Skip(lobi));
            Assert.Equal(everyplay + 1, Everyplay.Asked.Count);
            // Setting the toggle fires its change handler, which writes the record flag into gv.
            F<Toggle>("LobiRecEnable").isOn = true;
            Assert.True(g.IsEnableRecord);
        }

        [Fact]
        public void TransferSendsAPasswordOfFourAndShowsTheIdThenClears()
        {
            server.Reply("/SetPassword", @"{""TransferId"":""T-9""}");
            Start();
            Click("Transfer");
            Assert.Equal(new[] { "Menu_Other_Transfer" }, Views());
            // With the field still empty, the OK button starts out disabled.
            Assert.False(F<Button>("TransferOk").interactable);
            F<InputField>("Password").text = "abcd";
            // Typing four characters makes the button interactable.
            Assert.True(F<Button>("TransferOk").interactable);
            Click("TransferOk");
            // Exactly one request reached the server, and its body carries the typed password.
            Assert.Contains(@"""Password"":""abcd""", server.Requests.Single().Body);
            Assert.Equal("T-9", F<Text>("TransferId").text);
            Assert.Equal("abcd", F<Text>("ResultPassword").text);
            Assert.Contains("Popup_Confirm_Transfer", Views());
            // The loading indicator has been hidden again once the reply has been handled.
            Assert.False(UniqueComponent<NowLoading>.Instance.IsShown);
            Click("ConfirmTransferOk");
            // Confirming clears the typed password and closes the confirm popup, leaving the
            // transfer menu.
            Assert.Equal("", F<InputField>("Password").text);
            Assert.Equal(new[] { "Menu_Other_Transfer" }, Views());
        }

        [Fact]
        public void TransferRefusesThreeCharactersAndReturnsToOtherOnFailure()
        {
            // Any SetPassword request now fails with error code 9.
            server.Fail("/SetPassword", 9);
            Start();
            Click("Transfer");
            F<InputField>("Password").text = "abc";
            Click("TransferOk");
            // Three characters are refused with a message and nothing is sent, even though the
            // button accepts them.
            Assert.Equal("@TEXT_792@", Box.Message);
            Assert.Empty(server.Requests);
            F<InputField>("Password").text = "abcde";
            Click("TransferOk");
            // Five characters do reach the server; the failure shows a titled box, and pressing OK
            // on it returns to the Other menu.
            Assert.Equal("@TEXT_267@", Box.Title);
            Box.select(MessageBox.Selected.Ok);
            Assert.Equal(new[] { "Menu_Other" }, Views());
        }

        [Fact]
        public void InviteOpensLineWithTheCodeAndACodeSetsFriendsAndGiftsNewestFirst()
        {
            server.Reply("/CompleteRewardCode", @"{""FriendData"":[{""Id"":5,""UserName"":""new"",""Rank"":2,""Status"":""Friend"",""ReliefState"":""None""}],
                ""Gift"":[{""Id"":1,""ItemId"":""old"",""Count"":1,""GetDate"":""2029-01-01T00:00:00""},{""Id"":2,""ItemId"":""new"",""Count"":1,""GetDate"":""2029-06-01T00:00:00""}]}");
            Start();
            Click("InviteLINEButton");
            // The user's invite code "C 1" goes into the share URL encoded as "C%201".
            Assert.Equal(string.Format(GameConfig.Line_Share_Url, "C%201"), Application.OpenedUrls.Single());
            F<InputField>("CodeField").text = "X1";
            Click("SendCodeButton");
            Assert.Contains(@"""Code"":""X1""", server.Requests.Single().Body);
            // The friend in the reply is added to gv's friend list.
            Assert.Contains(g.FriendList, f => f.UserInfo.Id == 5);
            Assert.Equal(new[] { "new", "old" }, g.UserGiftList.Select(x => x.ItemId));
            Assert.Equal("@TEXT_583@", Box.Message);
        }

        /// <summary>
        /// Maps each server error code for a reward code to the message the menu shows; several
        /// codes share a message, and 9 stands for any other failure here.
        /// </summary>
        [Theory]
        [InlineData(1001, "@TEXT_198@")]
        [InlineData(1002, "@TEXT_197@")]
        [InlineData(2001, "@TEXT_198@")]
        [InlineData(2002, "@TEXT_198@")]
        [InlineData(2003, "@TEXT_197@")]
        [InlineData(3001, "@TEXT_183@")]
        [InlineData(3002, "@TEXT_178@")]
        [InlineData(9, "@TEXT_181@")]
        public void EachCodeErrorShowsItsMessage(int code, string message)
        {
            server.Fail("/CompleteRewardCode", code);
            Start();
            // The code field stays empty; the stub fails the request whatever the input is.
            Click("SendCodeButton");
            Assert.Equal(message, Box.Message);
            // The loading indicator is hidden again after an error too.
            Assert.False(UniqueComponent<NowLoading>.Instance.IsShown);
        }

        [Fact]
        public void AvatarsListShowTheSelectedAndEquipAnotherThroughTheServer()
        {
            server.Reply("/ChangeAvatar", @"{""AvatarId"":""a2""}");
            Start();
            // Two owned avatars make the button interactable.
            Assert.True(F<Button>("ChangeAvatar").interactable);
            Click("ChangeAvatar");
            Assert.False(UniqueComponent<NowLoading>.Instance.IsShown);
            Assert.Equal(new[] { "Menu_Mypage_Change_Player_Avatar" }, Views());
            // Lists one node per owned avatar, in list order.
            Assert.Equal(new[] { "a1", "a2" }, Rows("AvatarSelectMenu"));
            Assert.Equal("@N_a1", F<Text>("EquipAvatarText").text);
            // The brand text shows a localized string instead of the avatar's own "@B@" brand.
            Assert.Equal("@TEXT_404@", F<Text>("EquipAvatarBrandText").text);
            // While the equipped avatar is selected, the change button is disabled and shows its
            // already-equipped label.
            Assert.False(F<Button>("EquippedChange").interactable);
            Assert.Equal("@TEXT_211@", F<Button>("EquippedChange").GetComponentsInChildren<Text>()[0].text);
            // Pressing the second node, a2, selects an avatar that is not equipped, which enables
            // the button and changes its label.
            F<AvatarSelectMenu>("AvatarSelectMenu").transform.GetChild(1).GetComponent<Button>().onClick.Invoke();
            Assert.True(F<Button>("EquippedChange").interactable);
            Assert.Equal("@TEXT_78@", F<Button>("EquippedChange").GetComponentsInChildren<Text>()[0].text);
            Click("EquippedChange");
            // Equipping sends the chosen id and stores the id from the reply in gv. The button is
            // disabled again because the selection is now the equipped one.
            Assert.Contains(@"""AvatarId"":""a2""", server.Requests.Single().Body);
            Assert.Equal("a2", g.user.EquippedAvatarId);
            Assert.False(F<Button>("EquippedChange").interactable);
        }

        [Fact]
        public void AvatarsNeedTwoAndAFailedEquipGoesToTheTitle()
        {
            server.Fail("/ChangeAvatar", 9);
            Start();
            Click("ChangeAvatar");
            F<AvatarSelectMenu>("AvatarSelectMenu").transform.GetChild(1).GetComponent<Button>().onClick.Invoke();
            Click("EquippedChange");
            Assert.Equal("@TEXT_158@", Box.Message);
            Box.select(MessageBox.Selected.Ok);
            // Pressing OK on the failure message loads the title scene.
            Assert.Equal(SceneCoordinator.Title_Scene, SceneManager.GetActiveScene().name);

            // With one avatar left, a freshly built menu disables the change button.
            g.PossessionAvatarList.RemoveAt(1);
            Start();
            Assert.False(F<Button>("ChangeAvatar").interactable);
        }

        [Fact]
        public void FriendsAreFetchedShownByTabAndSentReliefOrTheMessageWhenNone()
        {
            const string list = @"{""FriendData"":[{""Id"":2,""UserName"":""u2"",""Rank"":3,""Status"":""Friend"",""ReliefState"":""None""},
                {""Id"":3,""UserName"":""u3"",""Rank"":9,""Status"":""Friend"",""ReliefState"":""None""},
                {""Id"":4,""UserName"":""u4"",""Rank"":1,""Status"":""Wait_Accept"",""ReliefState"":""None""}]}";
            server.Reply("/GetFriendList", list);
            // The relief reply is the same list with every None turned into Sent.
            server.Reply("/SendReliefSupplies", list.Replace(@"""None""", @"""Sent"""));
            Start();
            Click("FriendListButton");
            Assert.Equal(new[] { "Menu_Mypage_Friend" }, Views());
            // Opening the friend list fetches it from the server. Only accepted friends are shown,
            // and rank 9 comes before rank 3.
            Assert.Equal(new[] { "3", "2" }, Rows("FriendNodeRoot"));
            Assert.True(F<Button>("SendReliefAllButton").interactable);
            Click("WaitAcceptButton");
            Assert.Equal(new[] { "4" }, Rows("FriendNodeRoot"));
            // The waiting tab shows only user 4, and sending relief to all is disabled there.
            Assert.False(F<Button>("SendReliefAllButton").interactable);
            Click("FriendListButton");
            Click("SendReliefAllButton");
            // Relief is sent to both accepted friends. The fetched list has reset user 3's relief
            // to None, so 3 is included.
            Assert.Contains(@"""UserIds"":[2,3]", server.Requests.Last().Body);
            Assert.Equal(new[] { "3", "2" }, Rows("FriendNodeRoot"));
            Click("SendReliefAllButton");
            // Once every friend's relief is Sent, a second press sends nothing and shows a
            // message.
            Assert.Equal("@TEXT_959@", Box.Message);
        }

        [Fact]
        public void TrophiesRankingsAndEventRewardsAreShownWithoutDuplicates()
        {
            server.Reply("/GetTrophyInfo", @"{""TrophyData"":[{""TrophyId"":""t1"",""IsAchieved"":true}]}");
            server.Reply("/GetRankingData", @"{""Ranking"":[{""Rank"":1,""UserId"":3,""UserName"":""u3"",""Score"":50}]}");
            g.RankingEventDisplayReward = new List<Loginv3Response.DisplayRankingEventRewardParam> { new Loginv3Response.DisplayRankingEventRewardParam
                { Data = new Dictionary<string, object> { { "Type", 1L }, { "Name", "@R@" }, { "Count", 2L }, { "RankFrom", 1L }, { "RankTo", 3L }, { "ItemId", "i9" } } } };
            Start();
            Click("TrophyButton");
            // The trophy fetch fills gv, and an achieved trophy shows with its toggle on.
            Assert.Equal("t1", g.TrophyAchievedData.Single().TrophyId);
            Assert.Equal(new[] { "Menu_Ranking_Trophy" }, Views());
            Assert.True(F<GameObject>("TrophyNodeRoot").transform.GetChild(0).GetComponent<Toggle>().isOn);
            Click("EventRankingButton");
            Assert.Contains(@"""EventRanking""", server.Requests.Last().Body);
            // Each ranking row's text joins rank, user name and score with spaces.
            Assert.Equal("1 u3 50", F<GameObject>("RankingMemberNodeRoot").transform.GetChild(0).GetComponent<Text>().text);
            Click("Mission");
            Click("EventRanking");
            Assert.Equal(new[] { "Menu_Ranking" }, Views());
            // Reaching the event ranking a second way fetches it again, so two event-ranking
            // requests are recorded in all.
            Assert.Equal(2, server.Requests.Count(r => r.Body.Contains(@"""EventRanking""")));
            Click("EventRankingReward");
            Click("EventToRankingRewardButton");
            // The reward list holds one row for the single reward, named by its item id.
            Assert.Equal(new[] { "i9" }, Rows("RankingNodeRoot"));
        }

        [Fact]
        public void CollaboBannerShowsWithItsEventAndLinksElseHides()
        {
            var sprite = new Sprite { name = "banner" };
            // The sprite is registered under the path that the event's banner id maps to, so the
            // button shows this exact instance.
            Resources.Register("Banner/b1", sprite);
            // The event runs from now until one day later, so it counts as current at start-up.
            g.EventList = new List<GameEvent> { new GameEvent { Name = "@E@", EventBannerId = "b1", IsCollabo = true, StartDate = g.Now, EndDate = g.Now.AddDays(1) } };
            Start();
            Assert.True(F<Button>("ToCaEvent").gameObject.activeSelf);
            Assert.Same(sprite, F<Button>("ToCaEvent").GetComponent<Image>().sprite);
            Click("ToCaEvent");
            Assert.Equal(new[] { "Menu_Mission_Event" }, Views());
            Assert.Equal("@E@", F<Text>("EventName").text);
            Click("ToCaAvatarShop");
            Assert.Equal(new[] { "Menu_Shop_Avatar" }, Views());
            foreach (var b in new[] { "ToCaHP", "ToCaTwitter", "ToCaPixiv", "ToCaDeinosHP" }) Click(b);
            // The four link buttons open their URLs in click order.
            Assert.Equal(new[] { GameConfig.Ca_HP_Url, GameConfig.Ca_Twitter_Url, GameConfig.Ca_Pixiv_Url, GameConfig.Landalio_HP_Url }, Application.OpenedUrls);

            g.EventList = new List<GameEvent>();
            // After the event list is emptied, one engine step is enough for the menu to hide the
            // banner.
            Engine.Step();
            Assert.False(F<Button>("ToCaEvent").gameObject.activeSelf);
        }

        [Fact]
        public void BadgesFollowGiftsRequestsReliefAndLineMessages()
        {
            // User 5 holding a request from someone else is what makes both friend badges show.
            g.FriendList.Add(friend(5, 1, gv.Friend.FriendStatus.Hold_Other_Request, gv.Friend.ReliefStateType.None));
            g.UserGiftList = new List<gv.UserGift> { new gv.UserGift(), new gv.UserGift() };
            Start();
            Assert.True(F<GameObject>("GiftBadge").activeSelf);
            // The gift badge text is the number of gifts in gv.
            Assert.Equal("2", F<Text>("GiftBadgeText").text);
            Assert.True(F<GameObject>("BadgeMenuFriendList").activeSelf);
            Assert.True(F<GameObject>("BadgeMenuMypageFriend").activeSelf);
            // With no LINE messages the LINE info button is disabled.
            Assert.False(F<Button>("LineInfoButton").interactable);
            g.UserGiftList.Clear();
            g.FriendList.Clear();
            g.LineMessageCount = 1;
            // The badges follow gv on the next step, without rebuilding the menu.
            Engine.Step();
            Assert.False(F<GameObject>("GiftBadge").activeSelf);
            Assert.False(F<GameObject>("BadgeMenuFriendList").activeSelf);
            Assert.False(F<GameObject>("BadgeMenuMypageFriend").activeSelf);
            Assert.True(F<Button>("LineInfoButton").interactable);
        }

        /// <summary>
        /// 93784 seconds is 26 h 3 min 4 s, and the text counts down from just below that. A
        /// deadline in the past shows 0:00:00, and class E shows no time and hides the label.
        /// </summary>
        [Theory]
        [InlineData(gv.UserClass.B, 93784, "26:03:03", "26:03:02", true)]
        [InlineData(gv.UserClass.E, 93784, "", "", false)]
        [InlineData(gv.UserClass.B, -5, "0:00:00", "0:00:00", true)]
        public void ClassMissionCountsDownEachSecond(gv.UserClass userClass, int seconds, string first, string shown, bool label)
        {
            g.user.Class = userClass;
            g.user.ClassDownDate = g.Now.AddSeconds(seconds);
            Start();
            Click("ClassMissionButton");
            Assert.Equal(new[] { "Menu_Mission_Class_Mission" }, Views());
            Assert.Equal(first, F<Text>("ClassMissionClassDownTimeText").text);
            // Advances engine time by two units, so the countdown text must be updated as time
            // passes and not only when the menu opens.
            Engine.Advance(2);
            Assert.Equal(shown, F<Text>("ClassMissionClassDownTimeText").text);
            Assert.Equal(label, F<Text>("ClassMissionClassDownTimeLabelText").gameObject.activeSelf);
            Click("ClassMissionClassUpButton");
            Assert.Equal(new[] { "Menu_Mission_Detail" }, Views());
            // Both the class-up and story-history buttons switch to their own menu.
            Click("StoryHistoryButton");
            Assert.Equal(new[] { "Menu_Mission_Story_History" }, Views());
        }

        [Fact]
        public void BonusChanceAdMarksTheBonusAndHidesTheButtonWhileCloseGivesNone()
        {
            Start();
            var popup = F<GameObject>("BonusChanceByMovieAds");
            Click("BonusChanceOnMissionMenuButton");
            Assert.True(popup.activeSelf);
            Click("BonusChanceCloseButton");
            // Closing the popup hides it without marking the mission-menu movie bonus as achieved.
            Assert.False(popup.activeSelf || g.isAchievedMovieAdsStatus(gv.MovieAdsType.MenuMission));
            Click("BonusChanceOnMissionMenuButton");
            // The ad log is shared, so the test counts only the ad that this click adds.
            int ads = UnityEngine.Advertisements.Advertisement.Shown.Count;
            Click("BonusChanceShowMovieButton");
            Assert.Equal(ads + 1, UnityEngine.Advertisements.Advertisement.Shown.Count);
            Assert.True(g.isAchievedMovieAdsStatus(gv.MovieAdsType.MenuMission));
            // Watching the ad marks the bonus achieved and hides both the popup and the button
            // that opens it.
            Assert.False(popup.activeSelf || F<Button>("BonusChanceOnMissionMenuButton").gameObject.activeSelf);
        }

        [Fact]
        public void WeaponFilterTakesSlotResetThenBuyModeAndGachaOpensBuyThenDetail()
        {
            Start();
            var select = F<WeaponSelectMenu>("WeaponSelectMenu");
            // The list is set out of order so the filter's sorting shows.
            select.WeaponList = new[] { "w9", "w1" }.Select(id => new gv.UserWeapon { WeaponId = id }).ToList();
            select.IsBuyWeapon = true;
            Click("FilterWeaponButton");
            // In buy mode the filter lists both weapons, sorted by id.
            Assert.Equal(new[] { "w1", "w9" }, Rows("WeaponSelectMenu"));
            select.IsSlotReset = true;
            Click("FilterWeaponButton");
            // With slot reset also on, only w1 remains.
            Assert.Equal(new[] { "w1" }, Rows("WeaponSelectMenu"));
            select.IsBuyWeapon = select.IsSlotReset = false;
            Click("GachaYesButton");
            Assert.False(UniqueComponent<NowLoading>.Instance.IsShown);
            // The gacha yes button switches the select menu into buy mode and opens the weapon
            // detail without leaving the loader shown.
            Assert.True(select.IsBuyWeapon);
            Assert.Equal(new[] { "Menu_Weapon_Detail" }, Views());
            Click("CommonReturn");
            // Returning from the detail leads to the buy-weapon shop menu.
            Assert.Equal(new[] { "Menu_Shop_Buy_Weapon" }, Views());
            Click("CommonReturn");
            Click("FilterWeaponButton");
            // The buy mode set by the gacha is still on after returning, so the filter again lists
            // only w1.
            Assert.Equal(new[] { "w1" }, Rows("WeaponSelectMenu"));
        }

        [Fact]
        public void ShopButtonsOpenTheirViewsAndBuyNothing()
        {
            Start();
            foreach (var (button, view) in new[] { ("WeaponShopButton", "Menu_Shop_Weapon"), ("AvatarShopButton", "Menu_Shop_Avatar"),
                         ("ZCoinShopButton", "Menu_Shop_ZCoin"), ("VaccineShopButton", "Menu_Shop_Vaccine"),
                         ("SCTShopButton", "Menu_Shop_Specified_Commercial_Transaction"), ("TicketGachaButton", "Menu_Shop_Weapon_Select_Ticket") })
            {
                Click("Shop");
                Click(button);
                Assert.Equal(new[] { view }, Views());
            }
            // The shop's avatar list holds one node per owned avatar.
            Assert.Equal(2, F<AvatarSelectMenu>("DisplayAvatarListMenu").transform.childCount);
            // Opening the shop views sends no request.
            Assert.Empty(server.Requests);
        }

        [Fact]
        public void DayChangeDialogOnMypageGoesToTheTitle()
        {
            Start();
            Click("Mypage");
            // Before the login animations have all played, the Mypage button shows no dialog.
            Assert.False(Box.IsShown);
            // Marks the login animations as played, which lets the next Mypage press show the
            // day-change dialog.
            typeof(MainMenu).GetField("playedAllAnimationAtLogin", Any).SetValue(menu, true);
            Click("Mypage");
            Assert.Equal("@TEXT_273@", Box.Message);
            Box.select(MessageBox.Selected.Ok);
            Assert.Equal(SceneCoordinator.Title_Scene, SceneManager.GetActiveScene().name);
        }

        private RoomRequest StartMission(string button)
        {
            // The mission id holds a double quote, so the room filters must double it.
            typeof(MainMenu).GetField("SelectedMissionId", Any).SetValue(menu, "M\"1");
            Click(button);
            // Ten steps give the connection time to reach the master server and the room operation
            // time to finish.
            Engine.Step(10);
            Assert.Equal("GameMain", SceneManager.GetActiveScene().name);
            // The room operation behind the start is the last one Photon recorded.
            return PhotonNetwork.Requests.Last();
        }

        [Fact]
        public void SingleStartGoesOfflineAndCoopSendsItToAnyone()
        {
            Start();
            var single = StartMission("MissionSingleStartButton");
            Assert.True(PhotonNetwork.offlineMode);
            // A single-player start creates its room in the single-game lobby while offline.
            Assert.Equal(("CreateRoom", "singleGameLobby"), (single.Operation, single.Lobby.Name));
            // The room's C0 property carries the mission id unchanged, quote included.
            Assert.Equal("M\"1", PhotonNetwork.room.CustomProperties["C0"]);

            PhotonNetwork.Reset();
            // In coop mode the same button joins a random matching room online.
            GameSettings.Mode = GameSettings.GameMode.Coop;
            Start();
            var coop = StartMission("MissionSingleStartButton");
            Assert.False(PhotonNetwork.offlineMode);
            // The random join looks for rooms of this mission that are not invitation rooms, with
            // C3 equal to 1, and the quote in the id is doubled.
            Assert.Equal("(C0=\"M\"\"1\") AND (C1=\"False\") AND (C3=1)", PhotonNetwork.Requests[0].SqlLobbyFilter);
            Assert.Equal("worldLobby", coop.Lobby.Name);
        }

        [Fact]
        public void SpecifyJoinsARoomOfAChosenPartnerAndAnyoneCreatesOneForItsRank()
        {
            // A room that team member 9 created for this mission, inviting.
            var room = new Room { PlayerCount = 1 };
            // The room is set up as one created by user 9 for this mission as an invitation room,
            // and is listed in the world lobby.
            foreach (var (name, value) in new (string, object)[] { ("Lobby", GameRoomQuery.WorldLobby),
                         ("PropertiesListedInLobby", GameRoomQuery.makeRoomPropsForLobby()), ("CustomProperties", GameRoomQuery.makeRoomProps("M\"1", true, 9, 0)) })
                typeof(Room).GetProperty(name).SetValue(room, value);
            PhotonNetwork.Rooms.Add(room);
            Start();
            Click("MissionPartnarSelectTeam");
            var specify = StartMission("MissionMultiSpecifyStartButton");
            // A specified start looks for invitation rooms of this mission created by one of the
            // partners 8 and 9.
            Assert.Equal("(C0=\"M\"\"1\") AND (C1=\"True\") AND (C2 IN(8,9))", specify.SqlLobbyFilter);
            // The join lands in the prepared room itself.
            Assert.Same(room, PhotonNetwork.room);

            PhotonNetwork.Reset();
            Start();
            Click("MissionMultiAnyoneStartButton");
            var anyone = StartMission("MissionMultiAnyoneStartButton");
            Assert.Equal("CreateRoom", anyone.Operation);
            // With no room to join, an anyone start creates one for this mission: not an
            // invitation room, created by user 7, with C3 set to 1.
            Assert.Equal(new object[] { "M\"1", "False", 7L, 1 }, new[] { "C0", "C1", "C2", "C3" }.Select(k => PhotonNetwork.room.CustomProperties[k]));
            // All four properties are listed in the lobby so that later filters can match them.
            Assert.Equal(new[] { "C0", "C1", "C2", "C3" }, anyone.Options.CustomRoomPropertiesForLobby);
            // The second tap's connection went with the menu, so the next start connects again.
            Start();
            StartMission("MissionSingleStartButton");
            // A new connection is made after the earlier menu's connection is gone, and the single
            // start again ends in the single-game lobby.
            Assert.Equal("singleGameLobby", PhotonNetwork.room.Lobby.Name);
        }
    }
}
