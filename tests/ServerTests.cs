/*
 * Runs the network layer against a local stub server that GameConfig is pointed at for each test.
 * Requests are checked by reading what the stub received, and responses by wrapping a WWW fetched
 * from a reply the stub was given. The title tests follow the whole login, from the request
 * through filling gv to the scene change. The other tests cover response parsing and how error
 * codes map to exception types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Davinci;
using Davinci.Unity.Network;
using Davinci.Unity.Utils;
using Renlenia;
using Stubs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ServerTests : IDisposable
{
    /// <summary>
    /// The sample login reply covers the sorting and filtering the title test asserts: two accepted
    /// friends with different ranks, one pending request, gifts with different GetDate values, and
    /// an event whose period contains Now.
    /// </summary>
    private const string Login_Reply = @"{""SessionId"":""s-2"",""Now"":""2030-01-01T00:00:00"",
        ""User"":{""Id"":7,""UserName"":""Mika"",""Class"":""C"",""ClassDownDate"":""2030-01-02T00:00:00"",""EquippedAvatarId"":""av1""},
        ""FriendData"":[{""Id"":2,""UserName"":""Low"",""Rank"":3,""Status"":""Friend"",""ReliefState"":""None""},
            {""Id"":3,""UserName"":""High"",""Rank"":9,""Status"":""Friend"",""ReliefState"":""Sent""},
            {""Id"":4,""UserName"":""Asked"",""Rank"":1,""Status"":""Hold_Other_Request"",""ReliefState"":""None""}],
        ""TeamMember"":[7,8],""TeamDissolutionTime"":""2030-02-01T00:00:00"",
        ""Avatar"":[{""AvatarId"":""av1"",""Name"":""@TEXT_4@"",""Brand"":""@TEXT_5@"",""SpecialEffectTextId"":""@TEXT_6@"",""EffectiveType"":1,""EffectiveValue"":5}],
        ""Weapon"":[{""WeaponId"":""w1"",""WeaponStrengthenLevel"":2,""WeaponSkillLevel"":1}],
        ""Gift"":[{""Id"":1,""ItemId"":""i1"",""Count"":1,""GetDate"":""2029-12-01T00:00:00""},
            {""Id"":2,""ItemId"":""i2"",""Count"":3,""GetDate"":""2029-12-31T00:00:00""}],
        ""Event"":[{""EventId"":""e1"",""Name"":""@TEXT_1@"",""Description"":""@TEXT_2@"",""EventBannerId"":""b1"",""IsCollabo"":true,
            ""StartDate"":""2029-12-01T00:00:00"",""EndDate"":""2030-01-10T00:00:00""}],
        ""AchievedMovieAds"":[""MissionClear""],
        ""DisplayRankingEventReward"":[{""Type"":1,""Name"":""@TEXT_3@"",""Count"":10,""RankFrom"":1,""RankTo"":3,""ItemId"":""i9""}]}";

    /// <summary>
    /// Composite format string: doubled braces are literal JSON braces, {0} fills the id and name
    /// suffix, and {1} fills the CRC.
    /// </summary>
    private const string Bundle = @"{{""Id"":{0},""Name"":""b{0}"",""Hash"":""0123456789abcdef0123456789abcdef"",""CRC"":{1},""Category"":""Avatar""}}";

    private const string Weapon_Data = @"""WeaponData"":{""WeaponId"":""w1"",""WeaponIsNew"":false,""SlotResetCount"":2}";

    private readonly GameServer server = new GameServer();

    /// <summary>
    /// A new stub server is created for every test and disposed in Dispose, so replies and recorded
    /// requests never carry over.
    /// </summary>
    public ServerTests()
    {
        Engine.Reset();
        GameConfig.Game_Server_Url = server.Url;
    }

    public void Dispose()
    {
        server.Dispose();
    }

    private WWW fetch(string path, string reply)
    {
        server.Reply(path, reply);
        return new WWW(server.Url + path);
    }

    [Theory]
    [InlineData("/Loginv2")]
    [InlineData("/Loginv3")]
    public void LoginRequestPostsSessionIdAndSocialIdAndDevice(string path)
    {
        // The session id is captured when the request is built. Changing it to "later" before
        // sending must not change the body, which still carries "s-1".
        UniqueComponent<gv>.Instance.SessionId = "s-1";
        HttpRequest request = path == "/Loginv2" ? new Loginv2Request("social-1") : new Loginv3Request("social-1");
        UniqueComponent<gv>.Instance.SessionId = "later";
        request.Send().Subscribe();

        var sent = server.Requests.Single();
        Assert.Equal(path, sent.Path);
        JsonElement body = JsonDocument.Parse(sent.Body).RootElement;
        Assert.Equal("s-1", body.GetProperty("SessionId").GetString());
        JsonElement data = body.GetProperty("Data");
        Assert.Equal("social-1", data.GetProperty("SocialPlatformId").GetString());
        Assert.Equal(SystemInfo.deviceModel, data.GetProperty("SystemInfo").GetProperty("DeviceModel").GetString());
    }

    private void startTitle()
    {
        // The Title scene's start triggers the login. The social id set here is what the login
        // request carries.
        Social.localUser.id = "social-1";
        SceneManager.Register(SceneCoordinator.Title_Scene, () => new GameObject("Title").AddComponent<Title>());
        SceneManager.Register("MainMenu", () => new GameObject("MainMenu"));
        SceneCoordinator.Instance.toTitle();
        Engine.Step();
    }

    [Fact]
    public void TitleLogsInKeepsThePlayerInGvAndOpensMainMenu()
    {
        server.Reply("/Loginv3", Login_Reply);
        startTitle();

        Assert.Contains("social-1", server.Requests.Single().Body);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        gv g = UniqueComponent<gv>.Instance;
        Assert.Equal("s-2", g.SessionId);
        Assert.Equal(7, g.user.Id);
        Assert.Equal(gv.UserClass.C, g.user.Class);
        // Accepted friends are ordered by Rank from highest to lowest (rank 9, id 3, then rank 3,
        // id 2). The Hold_Other_Request entry goes into its own list.
        Assert.Equal(new long[] { 3, 2 }, g.RankOrderAcceptedFriends.Select(f => f.UserInfo.Id));
        Assert.Equal(4, g.HoldOtherRequestFriends.Single().UserInfo.Id);
        Assert.Empty(g.WaitAcceptFriends);
        Assert.Equal(new long[] { 7, 8 }, g.TeamMemberList.Select(m => m.Id));
        // Gifts come newest first: the one with the later GetDate, i2, heads the list.
        Assert.Equal("i2", g.UserGiftList.First().ItemId);
        // The collabo event counts as current because the reply's Now falls between its StartDate
        // and EndDate.
        Assert.Equal("b1", g.getCurrentCollaboEvent().EventBannerId);
        Assert.True(g.isAchievedMovieAdsStatus(gv.MovieAdsType.MissionClear));
        Assert.False(g.isAchievedMovieAdsStatus(gv.MovieAdsType.MenuMission));
        Assert.Equal(3, g.RankingEventDisplayReward.Single().RankTo);
        Assert.Equal("w1", g.UserWeaponList.Single().WeaponId);
        Assert.Equal(5, g.PossessionAvatarList.Single().EffectiveValue);
    }

    [Fact]
    public void TitleShowsAFailedLoginAndStays()
    {
        server.Fail("/Loginv3", 9);
        startTitle();

        Assert.Equal(SceneCoordinator.Title_Scene, SceneManager.GetActiveScene().name);
        Assert.True(UniqueComponent<MessageBox>.Instance.IsShown);
        // A failed login leaves gv without a session and shows a message box, and the scene stays
        // on Title.
        Assert.Null(UniqueComponent<gv>.Instance.SessionId);
    }

    [Fact]
    public void LaunchReadsItsBundles()
    {
        var response = new LaunchResponse(fetch("/Launch",
            "{\"AssetBundle\":[" + string.Format(Bundle, 1, 4294967295) + "," + string.Format(Bundle, 2, 12) + "]}"));

        Assert.Equal(new long[] { 1, 2 }, response.AssetBundle.Select(b => b.Id));
        // 4294967295 is the largest uint, so CRC must be read as unsigned; a 32-bit signed read
        // would not hold it.
        Assert.Equal(4294967295u, response.AssetBundle[0].CRC);
        Assert.Equal("b2", response.AssetBundle[1].Name);
        Assert.Equal("Avatar", response.AssetBundle[1].Category);
        Assert.Equal(Hash128.Parse("0123456789abcdef0123456789abcdef"), response.AssetBundle[0].Hash);
    }

    [Fact]
    public void WeaponSlotResetReadsWeaponAndVaccineAndFailsWithoutVaccine()
    {
        var response = new InitWeaponSlotResetCountResponse(fetch("/InitWeaponSlotResetCount", "{" + Weapon_Data + ",\"Vaccine\":30}"));
        Assert.Equal(30, response.Vaccine);
        Assert.Equal(2, response.WeaponData.SlotResetCount);

        // Vaccine is required: a reply without it throws KeyNotFoundException rather than
        // producing a default value.
        Assert.Throws<KeyNotFoundException>(() =>
            new InitWeaponSlotResetCountResponse(fetch("/InitWeaponSlotResetCount", "{" + Weapon_Data + "}")));
    }

    [Fact]
    public void ErrorReplyThrowsDavinciExceptionWithItsCode()
    {
        server.Fail("/Launch", 42);
        var e = Assert.Throws<DavinciException>(() => new LaunchResponse(new WWW(server.Url + "/Launch")));
        Assert.Equal(42, e.Code);
        // RawErrorMessage keeps the HTTP status text, so it begins with the stub's 500 status,
        // while Code carries the server's own error code.
        Assert.StartsWith("500", e.RawErrorMessage);
    }

    [Theory]
    [InlineData(ErrorCode.User_Not_Found, typeof(UserNotFoundException))]
    [InlineData(ErrorCode.Already_Invite_Complete, typeof(AlreadyInviteCompleteException))]
    [InlineData(ErrorCode.Already_Friend, typeof(DavinciException))]
    public void WebApiTurnsTypedCodesIntoTheirExceptions(int code, Type expected)
    {
        server.Fail("/CompleteRewardCode", code);
        Exception error = null;
        // The error is captured through Subscribe's error callback. The assertions right after it
        // rely on the stub completing the call before Subscribe returns.
        WebAPI.completeRewardCode("CODE").Subscribe(_ => { }, e => error = e);

        // Codes with their own exception type give that subclass. Other codes, such as
        // Already_Friend, give the base DavinciException, and every case still keeps the code.
        Assert.IsType(expected, error);
        Assert.Equal(code, ((DavinciException)error).Code);
        Assert.Contains("CODE", server.Requests.Single().Body);
    }
}
