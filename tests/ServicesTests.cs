/*
 * Walks the game's surrounding services as a player reaches them, then checks what came out of the
 * game: opened URLs, analytics events, Facebook App Events, scheduled notifications, files in the
 * persistent-data caches, and the requests and tracked events recorded by StandInServer. The
 * constructor resets the state shared between tests. A test that seeds caches or PlayerPrefs does
 * so before StartGame, so startup finds that data in place. Screens are driven by simulated taps,
 * pauses and timed engine runs. The helpers at the end that change environment variables or the
 * games-services player return an Undo, so a using block restores the old value.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using GooglePlayGames;
using JsonObject;
using OnePF;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;
using Xunit;

/// <summary>
/// The services beside play, each run as the player meets it: the app update, the cross-promo banner, the offer wall,
/// rewarded videos, notifications, game-services achievements, Facebook App Events and the support mail.
/// </summary>
public class ServicesTests : GameTest
{
    /// <summary>
    /// Expected target of the update window's download button and of the menu's update label,
    /// compared with the last URL the game opened.
    /// </summary>
    private const string StorePage = "https://play.google.com/store/apps/details?id=com.brileren.Mermaid&referrer=utm_source%3Dcp_gp%26utm_campaign%3Dupdate-new-version%26utm_medium%3Dcrosspromo";
    /// <summary>
    /// Product id of the first coins package: it marks the purchase paid in BillingTestControl and
    /// valid on StandInServer, and it is the expected fb_content_id of the purchase App Event.
    /// </summary>
    private const string Coins1 = "com.brileren.mermaid.coins1";

    // The Facebook stand-in keeps every App Event of the run: this test's are those after this many.
    private readonly int _appEventsBefore = FB.AppEvents.Count;

    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one; the
    /// _appEventsBefore initializer has already run by this point.
    /// </summary>
    public ServicesTests()
    {
        // The request and event lists are locked on every clear and read, here and in Requests and
        // Tracked.
        lock (StandInServer.ServiceRequests)
        {
            StandInServer.ServiceRequests.Clear();
        }
        lock (StandInServer.TrackedEvents)
        {
            StandInServer.TrackedEvents.Clear();
        }
        // A new player: no cached banner pictures, no video loaded, and a store without purchases.
        foreach (string cache in new[] { CrossPromoCache, OfferWallCache }.Where(Directory.Exists))
        {
            // Where(Directory.Exists) skips a folder that is not there, so Delete is never called
            // on a missing path; the recursive delete removes any pictures a previous test left.
            Directory.Delete(cache, true);
        }
        // Clears any video or NextResult left by a previous test, so each test starts from the
        // default ad result.
        Advertisement.Reset();
        // Together with ClearValidPurchases, this stops a purchase paid in one test from being
        // treated as paid in the next.
        BillingTestControl.Reset();
        StandInServer.ClearValidPurchases();
    }

    /// <summary>
    /// Folder of cross-promo banner pictures, stored under names like
    /// "-banners-funnyfarm-popup-960.png", which is how the banner test seeds it.
    /// </summary>
    private static string CrossPromoCache
    {
        get { return Path.Combine(Application.persistentDataPath, "crosspromo"); }
    }

    /// <summary>
    /// Folder of offer-wall pictures, each named by its banner id, as in "601.jpg".
    /// </summary>
    private static string OfferWallCache
    {
        get { return Path.Combine(Application.persistentDataPath, "offerwall"); }
    }

    #region App update

    [Fact]
    public void ANewerVersionOpensTheUpdateWindowOnceADayAndItsButtonOpensTheStorePage()
    {
        // The server reports a newer version at startup, so the menu shows the update label before
        // any check below.
        StartGame();
        Assert.True(AppUpdateController.Instance.IsUpdateAvailable);
        Assert.Contains("MenuGUI/AppUpdateButton", Taps.Clickable());
        // The server's 2.0.0 compares part by part: newer than 1.10.0, not newer than 2.0.0 or 2.0.10.
        AnalyticsSender sender = AppController.GetAnalyticsSender();
        // IsUpdateAvailable is read again after each version change. Part by part against 2.0.0,
        // 1.10.0 loses at 1 < 2, while 2.0.10 wins at 10 > 0 and so is not older. The loop ends on
        // "1.0.0", which leaves an update available for the rest of the test.
        foreach (string version in new[] { "1.10.0", "2.0.0", "2.0.10", "1.0.0" })
        {
            sender.bundle_version = version;
            Assert.Equal(version == "1.10.0" || version == "1.0.0", AppUpdateController.Instance.IsUpdateAvailable);
        }
        WinLevels(5);

        // The window opens on the switch to the map, and the saved reason below records that as
        // FromSwitchToMap.
        GoToMap();
        Assert.True(IsOpen(WindowType.AppUpdate));
        Assert.Equal("New season on the sea map!\nFaster loading of the map.", Taps.Find("AppUpdateWindow/_message").GetComponent<TextMeshController>().Text);
        Click("AppUpdateWindow/_downloadButton");
        Assert.Equal(StorePage, Application.OpenedUrls.Last());
        // The download tap persists the update state as JSON under AppUpdateData, with whether the
        // store was opened and why the window was called.
        JSON saved = new JSON(PlayerPrefs.GetString("AppUpdateData"));
        Assert.True(saved.ToBoolean("IsMarketOpened"));
        Assert.Equal((int)AppUpdateCallReason.FromSwitchToMap, saved.ToInt("UpdateCallReason"));

        // Closing it lets the daily bonus that waited behind it come.
        Click("AppUpdateWindow/CloseButton");
        Assert.False(IsOpen(WindowType.AppUpdate));
        // The daily bonus window is expected only after the update window closes, within five
        // seconds.
        Assert.True(RunUntil(() => IsOpen(WindowType.DailyBonus), 5f));
        Click("DailyBonusWindow/_closeButton");
        Engine.Run(1f);
        Assert.Equal(0, AppController.GetInstance().WindowsController.GetWindowsCount());

        // Back in the app the same day: neither the window nor a second question to the server.
        Engine.Pause(true);
        Engine.Pause(false);
        Engine.Run(2f);
        Assert.False(IsOpen(WindowType.AppUpdate));
        // Requests counts by prefix, so 1 means only the startup question reached the update host.
        Assert.Equal(1, Requests("updates.example/"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnUnreachableUpdateServerChangesNothingUntilItAnswersOnAResume()
    {
        // The host is unreachable only inside this block, which holds the startup, so the failed
        // check leaves no AppUpdateData key and no update label.
        using (Unreachable("updates.example"))
        {
            StartGame();
            Engine.Run(2f);
            Assert.False(PlayerPrefs.HasKey("AppUpdateData"));
            Assert.False(AppUpdateController.Instance.IsUpdateAvailable);
            Assert.DoesNotContain("MenuGUI/AppUpdateButton", Taps.Clickable());
        }

        // The next resume asks again: the newer version raises OnUpdateAvailable and the menu shows its label.
        Engine.Pause(true);
        Engine.Pause(false);
        // After the block the host answers, so the resume's check finds the newer version and the
        // label appears.
        Assert.True(RunUntil(() => Taps.Clickable().Contains("MenuGUI/AppUpdateButton"), 5f));
        Click("AppUpdateButton");
        Assert.Equal(StorePage, Application.OpenedUrls.Last());
        // A tap on the menu label saves the reason FromMenuButton, overwriting the earlier state.
        Assert.Equal((int)AppUpdateCallReason.FromMenuButton, new JSON(PlayerPrefs.GetString("AppUpdateData")).ToInt("UpdateCallReason"));
    }

    #endregion

    #region Cross-promo

    [Fact]
    public void AfterALostLevelTheCachedBannerShowsAndItsViewAndClickAreSent()
    {
        StartGame();
        // Startup downloads the banner picture; the wait ends when exactly one file is in the
        // cache.
        Assert.True(RunUntil(() => Directory.Exists(CrossPromoCache) && Directory.GetFiles(CrossPromoCache).Length == 1, 5f));
        WinLevels(5);
        // The popup waits for a return to the app.
        Engine.Pause(true);
        Engine.Pause(false);

        // LoseLevel ends by declining more moves; the banner then opens, and the loose-level
        // window stays open behind it after the banner is tapped.
        LoseLevel(5);
        Assert.True(IsOpen(WindowType.CrossPromo));
        Assert.True(RunUntil(() => Tracked("show").Length == 1, 2f));
        JSON shown = Tracked("show").Single();
        // The project name in the show event builds both the expected store URL and the "-Android"
        // label of analytics event 10.2.
        string slug = shown.ToString("ad_project");
        Click("CrossPromoWindow/_bannerButton");

        Assert.Equal("https://play.google.com/store/apps/details?id=com.example." + slug, Application.OpenedUrls.Last());
        Assert.True(RunUntil(() => Tracked("click").Length == 1, 2f));
        // The click event must carry the same banner_id as the show event it follows.
        Assert.Equal(shown.ToString("banner_id"), Tracked("click").Single().ToString("banner_id"));
        Assert.Contains(Sent("10.2"), e => e.event_label == slug + "-Android" && e.screen == "win first level session");
        Assert.True(IsOpen(WindowType.LooseLevel));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheBannerWaitsForLevelFiveAndNoLivesShowsEachBannerOnceADayAndOldPicturesAreDeleted()
    {
        // Seeds the cache before startup with the two banner pictures copied under the game's file
        // names, plus an old file whose last access is 31 days back; startup is expected to delete
        // only the old one.
        Directory.CreateDirectory(CrossPromoCache);
        foreach (string banner in new[] { "funnyfarm", "goodies" })
        {
            File.Copy(ServerFile("cdn/banners/" + banner + "-popup-960.png"), Path.Combine(CrossPromoCache, "-banners-" + banner + "-popup-960.png"));
        }
        string old = Path.Combine(CrossPromoCache, "-banners-old-popup-960.png");
        File.WriteAllBytes(old, new byte[] { 1 });
        File.SetLastAccessTime(old, DateTime.Now.AddDays(-31));
        StartGame();
        Assert.False(File.Exists(old));
        WinLevels(4);
        SpendLives();
        GoToMap();

        // With four levels won and no lives, tapping level 5 opens the lives offer and no banner.
        Click("Level5");
        Assert.False(IsOpen(WindowType.CrossPromo));
        Assert.True(IsOpen(WindowType.BuyLives));

        // Recording five wins makes the banner eligible; each ShowAndCloseBanner waits for exactly
        // one new show event.
        WinLevels(5);
        SpendLives();
        string first = ShowAndCloseBanner();
        string second = ShowAndCloseBanner();
        Assert.NotEqual(first, second);
        // After both banners are shown, a third tap shows none, because each banner shows at most
        // once a day.
        Click("Level6");
        Assert.False(IsOpen(WindowType.CrossPromo));
        Assert.Equal(2, Tracked("show").Length);
        // The saved list holds int ids in show order; they are turned into strings to compare them
        // with the tracked banner_id values.
        Assert.Equal(new[] { first, second }, new JSON(PlayerPrefs.GetString("ShowedBannersToday")).ToArray<int>("list").Select(id => id.ToString()));
        // No request for the seeded pictures means both banners came from the cache.
        Assert.Equal(0, Requests("cdn.crosspromo.example/banners/funnyfarm-popup") + Requests("cdn.crosspromo.example/banners/goodies-popup"));
    }

    #endregion

    #region Offer wall

    [Fact]
    public void TheOfferWallListsTheLoadedBannersAndADownloadOpensTheStoreLink()
    {
        StartGame();
        // The offer wall counts as ready once its data has loaded; the wait allows up to ten
        // seconds.
        Assert.True(RunUntil(() => AppController.GetInstance().OfferWallLoader.IsOfferWallReady(), 10f));
        WinLevels(1);
        Assert.All(new[] { 601, 602, 603 }, id => Assert.True(File.Exists(Path.Combine(OfferWallCache, id + ".jpg"))));
        GoToMap();

        Click("_offerWallButton");
        Assert.True(IsOpen(WindowType.OfferWall));
        // The three banners appear both as objects and as value6 of the offer-wall analytics
        // event.
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<OfferWallBanner>().Length);
        Assert.Contains(Sent("10.1"), e => e.screen == "offerwall" && e.value6 == 3);
        // The show statistics of the banners that ask for it.
        Assert.True(RunUntil(() => Tracked("show").Length == 2, 2f));
        // Only banners 601 and 602 send a show event; sorting removes any dependence on arrival
        // order.
        Assert.Equal(new[] { "601", "602" }, Tracked("show").Select(e => e.ToString("banner_id")).OrderBy(id => id));

        // The first banner clone belongs to project funnyfarm with id 601, as the URL and the
        // click event below confirm.
        Click("OfferWallBanner510(Clone) 0/DownloadButton");
        Assert.Equal("https://play.google.com/store/apps/details?id=com.example.funnyfarm", Application.OpenedUrls.Last());
        Assert.Contains(Sent("10.2"), e => e.event_label == "funnyfarm-Android" && e.screen == "offerwall");
        Assert.True(RunUntil(() => Tracked("click").Length == 1, 2f));
        Assert.Equal("601", Tracked("click").Single().ToString("banner_id"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CachedOfferWallPicturesAreNotFetchedAgainAndExpiredOnesAreDeleted()
    {
        // Seeds the cache: picture 601 still valid for 29 days, and a one-byte 599 that expired a
        // day ago. Both are written to PlayerPrefs before startup reads them.
        Directory.CreateDirectory(OfferWallCache);
        string cached = Path.Combine(OfferWallCache, "601.jpg");
        File.Copy(ServerFile("cdn/banners/funnyfarm-offerwall-510.png"), cached);
        string expired = Path.Combine(OfferWallCache, "599.jpg");
        File.WriteAllBytes(expired, new byte[] { 1 });
        OfferWallCacheData cache = new OfferWallCacheData();
        cache.ReportBannerLoaded(601, DateTime.Now.AddDays(29), cached);
        cache.ReportBannerLoaded(599, DateTime.Now.AddDays(-1), expired);
        PlayerPrefsSaver.WriteOfferWallCacheData(cache);

        StartGame();
        Assert.True(RunUntil(() => AppController.GetInstance().OfferWallLoader.IsOfferWallReady(), 10f));

        // Startup deletes the expired file, does not fetch the valid picture again, and fetches
        // the missing one once.
        Assert.False(File.Exists(expired));
        Assert.Equal(0, Requests("cdn.crosspromo.example/banners/funnyfarm-offerwall-510.png"));
        Assert.Equal(1, Requests("cdn.crosspromo.example/banners/goodies-offerwall-250.png"));
    }

    [Fact]
    public void WhenTheOfferServerDoesNotAnswerTheMapHidesTheOfferWallButton()
    {
        // The offer host is cut off only through startup plus one second; readiness stays false
        // afterwards, and the map hides its button.
        using (Unreachable("offers.example"))
        {
            StartGame();
            Engine.Run(1f);
        }
        Assert.False(AppController.GetInstance().OfferWallLoader.IsOfferWallReady());
        WinLevels(1);
        GoToMap();

        Assert.DoesNotContain("MapGUI/_offerWallButton", Taps.Clickable());
    }

    #endregion

    #region Rewarded video

    [Fact]
    public void AFinishedVideoFromTheMapGivesFiftyCoins()
    {
        // Three levels were started since the last video.
        PlayerPrefsSaver.WriteAdData(3);
        // The seeded count of 3 started levels makes the free-coins video available once the map
        // shows.
        StartGame();
        WinLevels(1);
        GoToMap();
        int coins = UserDataHolder.GetCoins();

        Click("FreeCoinsButton/_button");
        Assert.True(IsOpen(WindowType.Ad));
        Click("AdWindow/AdButton");
        // Runs the engine past the ad's length, so the video reports a finish before the checks.
        Engine.Run(Advertisement.AdSeconds + 1f, 1f);

        // A finished video gives 50 coins, reports them in event 10.51 and sends fb_paid_ad. A
        // second later the free-coins button is gone.
        Assert.Equal(coins + 50, UserDataHolder.GetCoins());
        Assert.False(IsOpen(WindowType.Ad));
        Assert.True(IsOpen(WindowType.Reward));
        Assert.Contains(Sent("10.51"), e => e.coin_operations == 50);
        Assert.Contains(AppEvents(), e => e.Name == "fb_paid_ad");
        Engine.Run(1f);
        Assert.DoesNotContain("MapGUI/FreeCoinsButton/_button", Taps.Clickable());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NoVideoIsOfferedBeforeTheThirdLevelAndASkippedOneGivesNothing()
    {
        // With a count of 2 the button is not offered; the one reported session below brings it to
        // 3.
        PlayerPrefsSaver.WriteAdData(2);
        StartGame();
        WinLevels(1);
        GoToMap();
        Assert.DoesNotContain("MapGUI/FreeCoinsButton/_button", Taps.Clickable());

        // The third level is started (AppController.StartBattle reports it).
        AdHelper.ReportSessionStarted();
        Engine.Run(1f);
        int coins = UserDataHolder.GetCoins();
        Click("FreeCoinsButton/_button");
        // The next video ends skipped: no coins, no 10.51 event, the ad window stays open and
        // 10.70 records the skip.
        Advertisement.NextResult = ShowResult.Skipped;
        Click("AdWindow/AdButton");
        Engine.Run(Advertisement.AdSeconds + 1f, 1f);

        Assert.Equal(coins, UserDataHolder.GetCoins());
        Assert.True(IsOpen(WindowType.Ad));
        Assert.Empty(Sent("10.51"));
        Assert.Contains(Sent("10.70"), e => e.event_label == "video skipped");
    }

    #endregion

    #region Notifications

    [Fact]
    public void PausingSchedulesTheLivesFullAndComeBackNotificationsAndResumingCancelsThem()
    {
        // Noon local time keeps the night rule (see the 22:00 case below) from blocking
        // notifications.
        using (LocalHour(12))
        {
            StartGame();
            LivesController.Instance.DecreaseLives();
            // With one life gone, lives are not full, so a lives notification is due in untilFull
            // seconds, read here before the pause.
            int untilFull = LivesController.Instance.GetSecondsUntilFullLives();

            Engine.Pause(true);
            Assert.Equal(2, LocalNotificationManager.Scheduled.Count);
            LocalNotification lives = LocalNotificationManager.Scheduled.Single(n => n.Message == "Your lives are full again!");
            // Five seconds either way absorbs the time that passes between the read and the
            // scheduling.
            Assert.InRange((lives.FireTime - DateTime.Now).TotalSeconds, untilFull - 5, untilFull + 5);
            LocalNotification comeBack = LocalNotificationManager.Scheduled.Single(n => n != lives);
            Assert.Contains(comeBack.Message, new[] { "The sea friends miss you!", "New levels are waiting for you!", "Come back and help the mermaid!" });
            // The come-back notification fires 24 hours after the lives one, within 0.01 hours,
            // which is 36 seconds.
            Assert.InRange((comeBack.FireTime - lives.FireTime).TotalHours, 23.99, 24.01);

            Engine.Pause(false);
            Assert.Empty(LocalNotificationManager.Scheduled);
        }
    }

    [Fact]
    public void NoLivesNotificationWhenFullOrAlreadyGivenTodayAndNoneAtNight()
    {
        using (LocalHour(12))
        {
            StartGame();
            Engine.Pause(true);
            // With full lives only the come-back notification is scheduled.
            Assert.DoesNotContain(LocalNotificationManager.Scheduled, n => n.Message == "Your lives are full again!");
            Assert.Single(LocalNotificationManager.Scheduled);
            Engine.Pause(false);

            // A lives notification went off two hours ago.
            LivesController.Instance.DecreaseLives();
            // Written in the same "yyyy.MM.dd HH:mm:ss" form the game stores. A lives notification
            // two hours ago, with prevSpan at 1800, is enough to block a new one today.
            PlayerPrefs.SetString("LastNotification", DateTime.Now.AddHours(-2).ToString("yyyy.MM.dd HH:mm:ss"));
            PlayerPrefs.SetInt("prevSpan", 1800);
            Engine.Pause(true);
            Assert.Single(LocalNotificationManager.Scheduled);
            Engine.Pause(false);
        }
        using (LocalHour(22))
        {
            // At 22:00 with no earlier lives notification, nothing is scheduled, so the night rule
            // alone blocks both notifications.
            PlayerPrefs.DeleteKey("LastNotification");
            Engine.Pause(true);
            Assert.Empty(LocalNotificationManager.Scheduled);
        }
    }

    #endregion

    #region Achievements and Facebook App Events

    [Fact]
    public void SigningInToPlayGamesAndAFifthWinInARowUnlockTheAchievementAndSendTheirAppEvents()
    {
        // Seeds four wins in a row, so the level won below is the fifth: WINS_5 reaches 100 and
        // WINS_10 is never touched.
        PlayerPrefsSaver.WriteGameAchievementsData(new GameAchievementsData { WinInRow = 4 });
        using (GamesPlayer("alice"))
        {
            // Startup inside the GamesPlayer block signs in as alice, which reports event 10.39
            // and a registration App Event with method gp_game_service.
            StartGame();
            Assert.True(Social.localUser.authenticated);
            Assert.Contains(Sent("10.39"), e => e.event_label == "success");
            Assert.Contains(AppEvents(), e => e.Name == "fb_mobile_complete_registration" && (string)e.Parameters["fb_registration_method"] == "gp_game_service");
            WinLevels(5);

            WinLevel(5);
        }

        Assert.Equal(100.0, PlayGamesPlatform.Instance.Progress["ACHIEVEMENT_ID_WINS_5"]);
        Assert.False(PlayGamesPlatform.Instance.Progress.ContainsKey("ACHIEVEMENT_ID_WINS_10"));
        // Level index 5 is reported as fb_level 6; Single shows that only the played level sent
        // the event.
        Assert.Equal(6, AppEvents().Single(e => e.Name == "fb_mobile_level_achieved").Parameters["fb_level"]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AchievementsWaitForTheSignInCountTheFishAndALostLevelEndsTheRow()
    {
        StartGame();
        // A level as TaskController plays it: started, fish destroyed, ended.
        PlayLevelForAchievements(true, ItemType.FishRed, ItemType.FishRed);
        // Before sign-in, a won level with fish records no steps and leaves WinInRow at 0.
        Assert.Empty(PlayGamesPlatform.Instance.Steps);
        Assert.Equal(0, PlayerPrefsSaver.ReadGameAchievementsData().WinInRow);

        using (GamesPlayer("alice"))
        {
            AppController.GetInstance().GameCenterInitailzer.ForceAuth();
        }
        for (int i = 0; i < 5; i++)
        {
            // Five won levels with one red fish each give the red-fish achievement 5 steps and
            // make five wins in a row.
            PlayLevelForAchievements(true, ItemType.FishRed, ItemType.FishBlue);
        }
        Assert.Equal(5, PlayGamesPlatform.Instance.Steps["ACHIEVEMENT_ID_FISH_RED"]);
        Assert.Equal(100.0, PlayGamesPlatform.Instance.Progress["ACHIEVEMENT_ID_WINS_5"]);

        // A lost level is not ended for the achievements: the next start finds it unfinished and the row starts again.
        PlayLevelForAchievements(false);
        PlayLevelForAchievements(true);
        // The lost level never calls EndBattle, so the next start resets the row and the win after
        // it counts 1.
        Assert.Equal(1, PlayerPrefsSaver.ReadGameAchievementsData().WinInRow);
    }

    [Fact]
    public void APaidPurchaseSendsItsCheckoutAndPurchaseAppEventsAnUnpaidOneOnlyTheCheckout()
    {
        StartGame();
        PaymentController payment = AppController.GetInstance().PaymentController;

        // Not marked paid, the purchase sends only the checkout event.
        payment.PurchaseItem(PurchaseType.CoinsPackage1);
        Engine.Run(2f);
        Assert.Single(AppEvents(), e => e.Name == "fb_mobile_initiated_checkout");
        Assert.DoesNotContain(AppEvents(), e => e.Name == "fb_mobile_purchase");

        // Marks the next purchase of Coins1 as paid and passes its result to StandInServer as
        // valid, so the second purchase completes.
        StandInServer.SetPurchaseValid(Coins1, BillingTestControl.PayNextPurchase(Coins1));
        payment.PurchaseItem(PurchaseType.CoinsPackage1);
        Assert.True(RunUntil(() => AppEvents().Any(e => e.Name == "fb_mobile_purchase"), 10f));
        AppEvent purchase = AppEvents().Single(e => e.Name == "fb_mobile_purchase");
        // The purchase event carries the package's price cast to float, its currency code and the
        // product id.
        Assert.Equal((float)payment.GetPriceValueForPackage(PurchaseType.CoinsPackage1), purchase.ValueToSum);
        Assert.Equal(payment.GetCurrencyCodeForPackage(PurchaseType.CoinsPackage1), purchase.Currency);
        Assert.Equal(Coins1, purchase.Parameters["fb_content_id"]);
    }

    #endregion

    #region Support mail

    [Fact]
    public void TheSupportButtonOpensAMailWithThePlayersDataInTheirLanguage()
    {
        StartGame();
        Click("SettingsButton");
        Click("LangButton");
        Engine.Run(1f);
        // Switches the game language to Russian through settings before opening help.
        Click("LangRU");
        Click("SettingsButton");
        Click("HelpButton");
        Engine.Run(1f);

        Click("HelpWindow/ServiceGroup/_sendMailButton");
        AnalyticsSender sender = AppController.GetAnalyticsSender();
        // The mailto URL is unescaped before the subject, body and Russian closing line are
        // compared.
        string mail = Uri.UnescapeDataString(Application.OpenedUrls.Last());
        Assert.StartsWith("mailto:android.support@support.example?subject=Mermaid - Техническая поддержка&body=", mail);
        // The body holds the Android id and the bundle version, each followed by a newline.
        Assert.Contains("Id: " + sender.IdBridge.GetAndroidID() + "\nVersion: " + sender.bundle_version + "\n", mail);
        Assert.EndsWith("Опишите вашу проблему: ", mail);
    }

    [Fact]
    public void OfflineTheSupportButtonTellsThereIsNoInternet()
    {
        StartGame();
        Click("SettingsButton");
        Click("HelpButton");
        Engine.Run(1f);
        // Reachability is set after the help window opens, so only the mail tap meets the offline
        // state.
        Application.internetReachability = NetworkReachability.NotReachable;
        int opened = Application.OpenedUrls.Count;

        Click("HelpWindow/ServiceGroup/_sendMailButton");
        Assert.True(IsOpen(WindowType.Info));
        // An unchanged count of opened URLs shows that no mail was opened.
        Assert.Equal(opened, Application.OpenedUrls.Count);
    }

    #endregion

    #region Helpers

    /// <summary>Records wins of the first count levels of season 1, as the end of each level does.</summary>
    private static void WinLevels(int count)
    {
        for (int level = 0; level < count; level++)
        {
            // Wins go straight to UserDataHolder.EndBattle with season index 0, levels 0 to
            // count-1, one star and 1000 points, and no level is played.
            UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = LevelType.Normal, Season = 0, LevelNumber = level, Points = 1000, Stars = 1 });
        }
    }

    private static void SpendLives()
    {
        // Removes one life per call until the count reads zero.
        while (LivesController.Instance.GetLivesCount() > 0)
        {
            LivesController.Instance.DecreaseLives();
        }
    }

    /// <summary>
    /// Plays a level of season 1 as the level window starts it (AppController.StartBattle) and wins it at once with
    /// TaskController's debug button (hidden in the game), the level's play itself being another area's.
    /// </summary>
    private static void WinLevel(int level)
    {
        StartLevel(level);
        // The win button is inactive in the game, so it is activated before the tap; a win window
        // is awaited for up to 30 seconds.
        UnityEngine.Object.FindObjectOfType<TaskController>().WinButton.gameObject.SetActive(true);
        Click("WinButton");
        Assert.True(RunUntil(() => IsOpen(WindowType.LevelWin), 30f), "no win window");
    }

    /// <summary>Plays a level of season 1 and loses it: the debug button ends the moves, and the player buys no more.</summary>
    private static void LoseLevel(int level)
    {
        StartLevel(level);
        // Activates the hidden lose button; closing the end-of-moves window declines buying more
        // moves.
        UnityEngine.Object.FindObjectOfType<TaskController>().LooseButton.gameObject.SetActive(true);
        Click("LooseButton");
        Assert.True(RunUntil(() => IsOpen(WindowType.EndMoves), 5f), "no end-of-moves window");
        Click("EndMovesWindow/_closeButton");
    }

    private static void StartLevel(int level)
    {
        AppController app = AppController.GetInstance();
        // Sets the season, level and version fields that StartBattle reads, in place of the level
        // window.
        app.currentSeason = 0;
        app.currentLevel = level;
        app.currentLevelVersion = LevelType.Normal;
        app.StartBattle();
        Assert.True(RunUntil(() => IsOpen(WindowType.GameTasksPanel), 10f), "the level did not start");
        // The tasks panel appears, then goes away, and the field unlocks input; only then can
        // later taps reach the level.
        Assert.True(RunUntil(() => !IsOpen(WindowType.GameTasksPanel) && !UnityEngine.Object.FindObjectOfType<FieldController>().GetInputLockedState(), 10f));
    }

    /// <summary>
    /// A level's part in the achievements as TaskController plays it: a helper made at its start, each fish destroyed
    /// reported, and at a win the level's result (a lost level ends without it).
    /// </summary>
    private static void PlayLevelForAchievements(bool win, params ItemType[] fish)
    {
        // A new helper for each level with ReportLevelStart first, as at a level's start; a lost
        // level skips EndBattle.
        GameAchievementsHelper helper = new GameAchievementsHelper();
        helper.ReportLevelStart();
        foreach (ItemType type in fish)
        {
            helper.OnTileDestroyed(type);
        }
        if (win)
        {
            // The helper's EndBattle takes the result that UserDataHolder.EndBattle returns for
            // the recorded win.
            helper.EndBattle(UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = LevelType.Normal, Season = 0, LevelNumber = 0, Points = 1000, Stars = 1 }));
        }
    }

    /// <summary>With no lives, taps the fifth level: the banner shows; returns its id and closes it, and the next is preloaded.</summary>
    private static string ShowAndCloseBanner()
    {
        // The count before the tap lets the wait expect exactly one more show event.
        int shown = Tracked("show").Length;
        Click("Level5");
        Assert.True(IsOpen(WindowType.CrossPromo));
        Assert.True(RunUntil(() => Tracked("show").Length == shown + 1, 2f));
        string id = Tracked("show").Last().ToString("banner_id");
        Click("CrossPromoWindow/_closeButton");
        // Two seconds after closing leave room for the next banner to load.
        Engine.Run(2f);
        return id;
    }

    /// <summary>From the menu to the map with its play button.</summary>
    private static void GoToMap()
    {
        // PlayButtonIfGuest is the menu's play button for a player not signed in; one second after
        // the map loads, its windows have time to open.
        Click("PlayButtonIfGuest");
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Engine.Run(1f);
    }

    private static bool IsOpen(WindowType type)
    {
        return AppController.GetInstance().WindowsController.IsWindowActive(type);
    }

    private AppEvent[] AppEvents()
    {
        // Skips the App Events of earlier tests, counted when this instance was made.
        return FB.AppEvents.Skip(_appEventsBefore).ToArray();
    }

    private static AnalyticsEvent[] Sent(string id)
    {
        // Analytics events the game sent with the given event_id, in send order.
        return AppController.GetAnalyticsSender().SentEvents.Where(e => e.event_id == id).ToArray();
    }

    /// <summary>The cross-promo statistics events of a kind ("show", "click") the stand-in server received.</summary>
    private static JSON[] Tracked(string kind)
    {
        lock (StandInServer.TrackedEvents)
        {
            // Each raw event is parsed as JSON and kept when its "event" field matches kind.
            return StandInServer.TrackedEvents.Select(e => new JSON(e)).Where(e => e.ToString("event") == kind).ToArray();
        }
    }

    /// <summary>How many requests for the services' files started with hostAndPath.</summary>
    private static int Requests(string hostAndPath)
    {
        lock (StandInServer.ServiceRequests)
        {
            // Counts by prefix, so "updates.example/" matches any path on that host.
            return StandInServer.ServiceRequests.Count(r => r.StartsWith(hostAndPath));
        }
    }

    /// <summary>A file of the stand-in server's services data.</summary>
    private static string ServerFile(string path)
    {
        // Resolves paths such as "cdn/banners/goodies-popup-960.png" under the services folder of
        // StandInServer's data.
        return Path.Combine(StandInServer.DataFolder, "services", path);
    }

    /// <summary>The host is not reached (UNITY_HOSTS leaves it out) until disposed.</summary>
    private static IDisposable Unreachable(string host)
    {
        string hosts = Environment.GetEnvironmentVariable("UNITY_HOSTS");
        // UNITY_HOSTS is a comma-separated list of host=value entries; dropping the entries that
        // start with host + "=" leaves the host unresolved. Dispose puts the whole old list back.
        Environment.SetEnvironmentVariable("UNITY_HOSTS", string.Join(",", hosts.Split(',').Where(h => !h.StartsWith(host + "="))));
        return new Undo(() => Environment.SetEnvironmentVariable("UNITY_HOSTS", hosts));
    }

    /// <summary>The device's game-services account is the player's until disposed.</summary>
    private static IDisposable GamesPlayer(string name)
    {
        // Keeps the old name so that disposing restores it even when a test fails inside the
        // block.
        string before = LocalUser.PlayerName;
        LocalUser.PlayerName = name;
        return new Undo(() => LocalUser.PlayerName = before);
    }

    /// <summary>Puts the device in the time zone whose clock shows the hour now (the notifications keep to the day) until disposed.</summary>
    private static IDisposable LocalHour(int hour)
    {
        string before = Environment.GetEnvironmentVariable("TZ");
        // Gives an offset from -12 to 11 hours. At hour 12 and 09 UTC: (3 % 24 + 36) % 24 - 12 =
        // 3, so Etc/GMT-3. At 20 UTC: -8 % 24 is -8 in C#, and (28 % 24) - 12 = -8, so Etc/GMT+8.
        int offset = ((hour - DateTime.UtcNow.Hour) % 24 + 36) % 24 - 12;
        // Etc/GMT-3 is three hours ahead of UTC.
        Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
        // Drops the cached local zone, so DateTime.Now uses the new TZ; the assertion confirms the
        // hour took effect.
        TimeZoneInfo.ClearCachedData();
        Assert.Equal(hour, DateTime.Now.Hour);
        return new Undo(() =>
        {
            Environment.SetEnvironmentVariable("TZ", before);
            TimeZoneInfo.ClearCachedData();
        });
    }

    /// <summary>
    /// Runs the stored action on Dispose; this lets Unreachable, GamesPlayer and LocalHour restore
    /// state at the end of a using block.
    /// </summary>
    private sealed class Undo : IDisposable
    {
        private readonly Action _undo;

        public Undo(Action undo)
        {
            _undo = undo;
        }

        public void Dispose()
        {
            _undo();
        }
    }

    #endregion
}
