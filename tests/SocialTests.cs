using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// Social login (VK, OK, Facebook), the progress sync with the game server, friends' scores, avatars and the VK group,
/// against the stand-in server's players (social/players.json). The server keeps what it is sent for the whole run, so
/// each test relies only on progress that no test changes (other areas' tests play levels as alice and bob on VK).
/// </summary>
public class SocialTests : GameTest
{
    /// <summary>
    /// Environment variables belong to the whole process. They are saved here and restored in
    /// Dispose so later tests see the original login and hosts.
    /// </summary>
    private readonly string _signedIn;
    private readonly string _hosts;

    public SocialTests()
    {
        _signedIn = Environment.GetEnvironmentVariable("UNITY_SOCIAL_USER");
        _hosts = Environment.GetEnvironmentVariable("UNITY_HOSTS");
        // A Facebook session left by an earlier test would log this one in without the window.
        FB.LogOut();
    }

    public override void Dispose()
    {
        base.Dispose();
        FB.LogOut();
        Environment.SetEnvironmentVariable("UNITY_SOCIAL_USER", _signedIn);
        Environment.SetEnvironmentVariable("UNITY_HOSTS", _hosts);
    }

    private static SocialWorker Social
    {
        get { return AppController.GetInstance().SocialWorker; }
    }

    private static bool IsShown(WindowType window)
    {
        return AppController.GetInstance().WindowsController.IsWindowActive(window);
    }

    [Fact]
    public void LoggingInWithFacebookFromTheAuthWindowKeepsTheProfileAndFriendsRewardsOnceAndLogoutClearsIt()
    {
        StartGame();
        SignIn("alice");
        int coins = UserDataHolder.GetCoins();

        Click("PlayWithFriendsButton");
        Click("FBButton");

        Assert.True(RunUntil(() => Taps.Find("AuthWindow/SuccessLayout/ConfirmButton") != null), "no success layout");
        // Facebook ids are the 9000xx ones; OK and VK ids are the 5000xx ones.
        Assert.Equal("900001", Social.GetCurrentSocialProfile().Uid);
        Assert.Equal(new[] { "900002", "900003", "900004" }, Social.Get50AppFriends().Select(f => f.Uid));
        Assert.Equal(new[] { "900005" }, Social.GetInvitableFriends().Select(f => f.Uid));
        // The first social login gives 1000 coins.
        Assert.Equal(coins + 1000, UserDataHolder.GetCoins());
        Assert.Contains("\"UserId\":\"900001\"", PlayerPrefs.GetString("SocialData"));
        Assert.Contains("Lebedeva", PlayerPrefs.GetString("SocialDataContainer"));
        Click("ConfirmButton");
        Assert.False(IsShown(WindowType.Auth));
        Assert.True(IsShown(WindowType.Reward));
        Assert.NotNull(Taps.Find("PlayButtonIfLogined"));

        Social.Logout(() => { });
        // Logout clears the saved data only after some frames, so the test waits for it.
        Assert.True(RunUntil(() => !PlayerPrefs.HasKey("SocialDataContainer")), "the social data stayed");
        Assert.False(Social.WasLoginedBefore());
        Assert.Null(Social.GetCurrentSocialProfile());
        Assert.Equal(0, Social.GetTotalFriendsCount());
        Assert.False(PlayerPrefs.HasKey("FB"));

        // Back in, through the window again: no second reward.
        Social.SimpleLogin();
        Click("FBButton");
        Assert.True(RunUntil(() => Taps.Find("AuthWindow/SuccessLayout/ConfirmButton") != null), "no success layout");
        Assert.Equal(coins + 1000, UserDataHolder.GetCoins());
        Assert.Single(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "10.63");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ACancelledOrFailedLoginShowsTheFailWindowAndChangesNothing()
    {
        StartGame();
        // In Russian the login window shows the VK and OK buttons (RuButtons).
        LangManager.ChangeLanguage(LangType.RU);
        SignIn(null);
        int coins = UserDataHolder.GetCoins();
        Click("PlayWithFriendsButton");

        // Nobody signs in on the VK page: cancelled.
        Click("VKButton");
        Assert.True(RunUntil(() => IsShown(WindowType.AuthFail2)), "no fail window");
        // The message's language element is checked rather than its text.
        Assert.Equal(LangElement.SocialConnectFailed, Taps.Find("AuthFailWindow2/Message").GetComponent<GUILocalizedText>().Element);
        Click("AuthFailWindow2/CloseButton");
        Assert.NotNull(Taps.Find("LoginLayout/RuButtons/OKButton"));

        // Offline: OK fails at once, though the page would sign in.
        SignIn("erin");
        // The page would sign in here, so only being offline can make this login fail.
        Application.internetReachability = NetworkReachability.NotReachable;
        Click("OKButton");
        Assert.True(RunUntil(() => IsShown(WindowType.AuthFail2)), "no fail window offline");

        // A failed login saves no session or token under any network's key.
        Assert.False(Social.WasLoginedBefore());
        Assert.False(Social.IsLogined());
        Assert.Equal(coins, UserDataHolder.GetCoins());
        Assert.False(PlayerPrefs.HasKey("SocialData"));
        Assert.False(PlayerPrefs.HasKey("VK") || PlayerPrefs.HasKey("OK"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASavedSessionLogsInAgainAtStartAndARefusedTokenIsRefreshedOnOkOrAsksToLogInAgainOnVk()
    {
        StartGame();
        SignIn("erin");
        Assert.Equal(10, LogIn(SocialNetworkType.VK).Code);

        // Nobody is signed in on the pages any more: only the saved session can log in.
        SignIn(null);
        Restart();
        Assert.True(RunUntil(() => Social.IsLogined()), "the saved VK session did not log in");
        Assert.False(IsShown(WindowType.Auth));
        Assert.NotNull(Taps.Find("PlayButtonIfLogined"));

        // A VK token the server refuses: logged out, the menu offers the login again.
        RefuseSavedToken("VK");
        Restart();
        Assert.True(RunUntil(() => Taps.Find("PlayWithFriendsButton") != null), "the login was not offered again");
        Assert.False(Social.IsLogined());
        Assert.False(Social.WasLoginedBefore());

        // An OK token the server refuses is refreshed with the saved refresh token.
        SignIn("erin");
        Assert.Equal(10, LogIn(SocialNetworkType.OK).Code);
        SignIn(null);
        // OK refreshes a refused token with the saved refresh token instead of logging out.
        RefuseSavedToken("OK");
        Restart();
        Assert.True(RunUntil(() => Social.IsLogined()), "the OK token was not refreshed");
        Assert.DoesNotContain("refused", PlayerPrefs.GetString("OK"));
        // This is the same player's OK id, so the refresh kept the account.
        Assert.Contains("\"UserId\":\"500005\"", PlayerPrefs.GetString("SocialData"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSyncSendsTheProgressMergesTheServersAndTheFriendsLastLevels()
    {
        StartGame();
        SignIn("carol");
        // A local best of 9999 on level 20 is set before the login, so the merge must keep it
        // against the server's progress.
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = LevelType.Normal, Season = 0, LevelNumber = 20, Points = 9999, Stars = 3 });

        Assert.Equal(10, LogIn(SocialNetworkType.OK).Code);

        // The server's newer progress: all of seasons 0 and 1, season 2 opened; the local best is kept.
        Assert.Equal(3600, UserDataHolder.GetScoreForLevel(0, 14));
        Assert.Equal(9999, UserDataHolder.GetScoreForLevel(0, 20));
        Assert.True(UserDataHolder.IsSeasonOpened(1));
        Assert.Equal(2700, UserDataHolder.GetScoreForLevel(1, 4));
        // alice's last level is 8 (index 7), bob's 12, as the map numbers them (on OK: other areas' tests play on VK).
        Assert.Equal(new[] { "500001:8", "500002:12" },
            Social.GetFriendsProgress().Select(p => p.profile.Uid + ":" + p.Level).OrderBy(s => s));

        // A new device: the progress the first one sent comes back from the server.
        PlayerPrefs.DeleteAll();
        Restart();
        Assert.Equal(0, UserDataHolder.GetScoreForLevel(0, 20));
        Assert.Equal(10, LogIn(SocialNetworkType.OK).Code);
        Assert.Equal(9999, UserDataHolder.GetScoreForLevel(0, 20));
        Assert.Equal(3, UserDataHolder.GetStarsForLevel(0, 20));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OfflineTheSyncWaitsAndReportsWhyItFailed()
    {
        StartGame();
        SignIn("dave");
        Assert.Equal(10, LogIn(SocialNetworkType.VK).Code);
        // Null means no result reported yet.
        bool? synced = null;
        Social.OnSyncFinished += success => synced = success;

        Application.internetReachability = NetworkReachability.NotReachable;
        // Offline, the sync fails and reports at once, with no frames run, and is not left marked
        // as started.
        Social.StartSyncroinzation();
        Assert.False(synced);
        Assert.False(Social.IsSyncStarted());
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "10.20" && e.text1 == "NoInternet");

        // Online, but the game server cannot be reached.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Online but the game server cannot be reached, so the failure comes only after frames
        // have run.
        WithoutHost("game-server.example");
        synced = null;
        Social.StartSyncroinzation();
        Assert.True(RunUntil(() => synced != null), "the sync did not end");
        Assert.False(synced);
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "10.76" && e.event_label == "NoConnection");

        Environment.SetEnvironmentVariable("UNITY_HOSTS", _hosts);
        synced = null;
        Social.StartSyncroinzation();
        // Started again while it runs: the running sync goes on and is reported once, when it ends.
        Social.StartSyncroinzation();
        Assert.Null(synced);
        Assert.True(Social.IsSyncStarted());
        Assert.True(RunUntil(() => synced != null), "the sync did not end");
        Assert.True(synced);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FriendsScoresOfALevelAreFetchedAndKeptPerLevelUntilLogout()
    {
        StartGame();
        SignIn("alice");
        Assert.Equal(10, LogIn(SocialNetworkType.OK).Code);
        FriendsLevelScore received = null;
        Social.OnFriendScoreRecieved += score => received = score;

        Social.GetFriendsScore(0, 3);
        Assert.True(RunUntil(() => received != null), "no friends' scores");
        Assert.Equal(new[] { "500002:1550", "500003:1950" }, FriendScores(0, 3));
        // Scores are cached per level, so a level never fetched has nothing.
        Assert.Null(Social.GetCachedFriendsScore(0, 4));

        // The game server cannot be reached: the level keeps what it had.
        WithoutHost("game-server.example");
        received = null;
        Social.GetFriendsScore(0, 3);
        Assert.True(RunUntil(() => received != null), "no answer");
        Assert.Equal(new[] { "500002:1550", "500003:1950" }, FriendScores(0, 3));

        // Kept across a start (offline: no login, no fetch).
        Environment.SetEnvironmentVariable("UNITY_HOSTS", _hosts);
        // Offline there is no login and no fetch after the restart, so these scores can only come
        // from storage.
        Application.internetReachability = NetworkReachability.NotReachable;
        Restart();
        Assert.Equal(new[] { "500002:1550", "500003:1950" }, FriendScores(0, 3));

        Social.Logout(() => { });
        Assert.True(RunUntil(() => !Social.WasLoginedBefore()), "no logout");
        // Logout drops every cached level.
        Assert.Null(Social.GetCachedFriendsScore(0, 3));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AvatarsAreDownloadedOnceAndKept()
    {
        StartGame();
        SignIn("bob");
        Assert.Equal(10, LogIn(SocialNetworkType.Facebook).Code);
        AbstractAvatarLoader loader = AppController.GetInstance().AvatarLoader;
        LoadedAvatarData loaded = null;
        loader.OnAvatarLoaded += data => loaded = data;
        LoadAvatarData avatar = new LoadAvatarData(Social.GetCurrentSocialProfile(), true);
        // The cached file is named after the network and the profile id.
        string file = Path.Combine(Application.persistentDataPath, "avatars", "Facebook900002.png");
        // The tests share the device's folder: as on a new device, no avatar is kept yet.
        if (File.Exists(file))
        {
            File.Delete(file);
        }

        loader.LoadAvatar(avatar);
        Assert.True(RunUntil(() => loaded != null), "no avatar");
        Assert.Equal("900002", loaded.Id);
        Assert.NotNull(loaded.Texture);
        Assert.True(File.Exists(file));

        // Kept: it shows without the picture host.
        WithoutHost("graph.facebook.com");
        loaded = null;
        loader.LoadAvatar(avatar);
        Assert.True(RunUntil(() => loaded != null), "no cached avatar");
        Assert.NotNull(loaded.Texture);

        // A picture that cannot be downloaded gives none and keeps nothing.
        Environment.SetEnvironmentVariable("UNITY_HOSTS", _hosts);
        // This picture cannot be downloaded. The callback still fires, with no texture, and no
        // file is kept.
        LoadAvatarData missing = new LoadAvatarData { Id = "999", Url = "https://graph.facebook.com/999/picture", NetworkType = SocialNetworkType.Facebook, Write = true };
        loaded = null;
        loader.LoadAvatar(missing);
        Assert.True(RunUntil(() => loaded != null), "no answer");
        Assert.Null(loaded.Texture);
        Assert.False(loader.IsAvatarCached(missing));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LoggedInWithVkTheSettingsGroupButtonJoinsTheGameGroupAndOnceAMemberOpensIt()
    {
        StartGame();
        SignIn("alice");
        Assert.Equal(10, LogIn(SocialNetworkType.VK).Code);
        LangManager.ChangeLanguage(LangType.RU);
        Click("SettingsButton");

        // alice is not in the group: the window asks VK as it opens, and its button joins.
        Click("VKButton");
        // The window asks VK about membership as it opens, so frames must run before the button
        // acts.
        Engine.Run(1f);
        Click("GroupButton");
        Engine.Run(1f);
        // Joining opens no page.
        Assert.Empty(Application.OpenedUrls);

        // Opened again, the window learns she is a member: the button opens the group.
        Click("VkGroupsWindow/_closeButton");
        Click("VKButton");
        Engine.Run(1f);
        Click("GroupButton");
        Assert.Equal(new[] { "http://vk.com/mermaidgame" }, Application.OpenedUrls);
        Assert.Empty(Engine.Exceptions);
    }

    #region Helpers

    /// <summary>Signs the stand-in browser of the social networks' pages in as player (null: nobody).</summary>
    private static void SignIn(string player)
    {
        Environment.SetEnvironmentVariable("UNITY_SOCIAL_USER", player);
    }

    /// <summary>The game's hosts without host, which then cannot be reached.</summary>
    private void WithoutHost(string host)
    {
        // UNITY_HOSTS is a comma-separated list of "host=…" entries. Dropping the entry that
        // starts with host + "=" makes that host unreachable.
        Environment.SetEnvironmentVariable("UNITY_HOSTS", string.Join(",", _hosts.Split(',').Where(h => !h.StartsWith(host + "="))));
    }

    /// <summary>Logs in to network as the game's login buttons do (SocialWorker.Login) and returns the answer.</summary>
    private static LoginResponse LogIn(SocialNetworkType network)
    {
        LoginResponse response = null;
        Social.Login(network, r => response = r);
        Assert.True(RunUntil(() => response != null), "no answer to the login");
        return response;
    }

    /// <summary>Replaces the access token saved under key ("VK", "OK") with one the server does not know.</summary>
    private static void RefuseSavedToken(string key)
    {
        JsonObject.JSON saved = new JsonObject.JSON(PlayerPrefs.GetString(key));
        // The server does not know this token, so the next start must deal with a refused session.
        saved.fields["access_token"] = "refused";
        PlayerPrefs.SetString(key, saved.serialized);
    }

    private static string[] FriendScores(int season, int level)
    {
        // Sorted so the comparison does not depend on the order the server returns.
        return Social.GetCachedFriendsScore(season, level).Friends.Select(f => f.profile.Uid + ":" + f.Score).OrderBy(s => s).ToArray();
    }

    #endregion
}
