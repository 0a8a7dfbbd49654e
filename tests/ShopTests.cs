/*
 * Plays store purchases and timed offers through the map UI, then checks the coins, boosters,
 * lives, saved profile, billing ownership and analytics events they produce. BillingTestControl
 * and StandInServer keep their state across tests, so the constructor and Dispose both reset them.
 * Purchase tests tap bank or offer buttons and wait with RunUntil for the Reward, Info or
 * FailedPurchase window. Offer tests write each offer's saved JSON into PlayerPrefs through
 * SaveOfferData, which reloads OfferUserDataHolder, and move first visits and purchases back in
 * time with DaysAgo. StartOnMap builds a profile with a chosen number of won levels before
 * starting, because the offer buttons depend on progress.
 */
using System;
using System.Linq;
using JsonObject;
using OnePF;
using UnityEngine;
using Xunit;

/// <summary>
/// Purchases, receipt checks and offers. The store stand-in answers every purchase unpaid and the check server answers
/// "not valid" unless the test itself pays a purchase (BillingTestControl) or accepts its receipt (SetPurchaseValid).
/// </summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// Store product ids. Action39 is the one that the Smile Festival purchase button buys.
    /// </summary>
    private const string Coins6 = "com.brileren.mermaid.coins6";
    private const string Coins8 = "com.brileren.mermaid.coins8";
    private const string Action39 = "com.brileren.mermaid.action39";
    /// <summary>
    /// Offer ids. Each one is the suffix of its UserOfferData_ key in PlayerPrefs and is what
    /// GetActiveOffer returns.
    /// </summary>
    private const string Smile = "SmileFestival2016";
    private const string Autumn = "Autumn2016";

    public ShopTests()
    {
        // Clearing here as well as in Dispose means a test never sees state left by a test that
        // ended without Dispose.
        BillingTestControl.Reset();
        StandInServer.ClearValidPurchases();
    }

    /// <summary>No purchase paid here stays owned or accepted for the tests that follow.</summary>
    public override void Dispose()
    {
        // The base teardown runs first, and the billing and server state are cleared after it.
        base.Dispose();
        BillingTestControl.Reset();
        StandInServer.ClearValidPurchases();
    }

    #region Purchases

    [Fact]
    public void AnUnpaidPackageFromTheBankShowsTheFailureAndGivesNothing()
    {
        StartOnMap(0);

        Tap("CoinsButton");
        Tap("CoinsPackage5");

        // An unpaid purchase ends in the Info window within two seconds of play time.
        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.Info), 2f));
        Assert.Equal(LangManager.GetText(LangElement.PurchaseFailedMessage), Text("InfoWindow/Message"));
        Assert.Equal(0, UserDataHolder.GetCoins());
        // The 6.6 event carries the product id. The 6.10 and 6.5 events, which the paid tests see
        // after the receipt check and after the coins are given, must not appear.
        Assert.Contains(Events(), e => e.event_id == "6.6" && e.text1 == "com.brileren.mermaid.coins5");
        Assert.DoesNotContain(Events(), e => e.event_id == "6.10" || e.event_id == "6.5");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void APaidPackageWithAValidReceiptIsConsumedAndGivesItsCoinsAndUnlimitedLivesSaved()
    {
        StartOnMap(0);
        // PayNextPurchase returns the receipt token, and SetPurchaseValid makes the server accept
        // that token for this product.
        StandInServer.SetPurchaseValid(Coins8, BillingTestControl.PayNextPurchase(Coins8));

        Tap("CoinsButton");
        Tap("CoinsPackage8");

        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.Reward), 5f));
        // The accepted purchase is consumed, so the store no longer reports it as owned.
        Assert.False(BillingTestControl.IsOwned(Coins8));
        Assert.Equal(25000, UserDataHolder.GetCoins());
        Assert.Equal(25000, PlayerPrefsSaver.ReadUserData().Coins);
        // Package 8 grants unlimited lives as well as its 25000 coins, and the coins are already
        // saved.
        Assert.True(LivesController.Instance.IsUnlimitedLives());
        Assert.Contains(Events(), e => e.event_id == "6.10" && e.event_label == "valid" && e.text1 == Coins8);
        Assert.Contains(Events(), e => e.event_id == "6.5" && e.coin_operations == 25000);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void APaidPackageWithAReceiptTheServerRefusesGivesNothingAndShowsTheFailedPurchaseWindow()
    {
        StartOnMap(0);
        // Paid, but the token is never accepted, so the server check refuses it.
        BillingTestControl.PayNextPurchase(Coins6);

        Tap("CoinsButton");
        Tap("CoinsPackage6");

        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.FailedPurchase), 5f));
        Assert.Equal(LangManager.GetText(LangElement.FailedPurchaseWindowMessage1), Text("FailedPurchaseWindow/_message"));
        // The refused purchase stays owned and unconsumed. The restore test relies on this.
        Assert.True(BillingTestControl.IsOwned(Coins6));
        Assert.Equal(0, UserDataHolder.GetCoins());
        Assert.Contains(Events(), e => e.event_id == "6.10" && e.event_label != "valid" && e.text1 == Coins6);
        Assert.DoesNotContain(Events(), e => e.event_id == "6.5");
        Assert.False(Windows.IsWindowActive(WindowType.Reward));

        Tap("FailedPurchaseWindow/_okButton");
        Assert.False(Windows.IsWindowActive(WindowType.FailedPurchase));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RestoringPurchasesGivesAPaidPurchaseWhoseReceiptIsNowAccepted()
    {
        StartOnMap(0);
        string token = BillingTestControl.PayNextPurchase(Coins6);
        // The purchase is started through PaymentController without the bank window. It fails the
        // receipt check, so it stays owned.
        AppController.GetInstance().PaymentController.PurchaseItem(PurchaseType.CoinsPackage6);
        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.FailedPurchase), 5f));
        Tap("FailedPurchaseWindow/_okButton");
        // The receipt is accepted only after the failure, so only a restore can deliver it.
        StandInServer.SetPurchaseValid(Coins6, token);

        Tap("SettingsButton");
        Tap("RestorePurchasesButton");

        // The restore window opens right away; the reward comes later, after the check.
        Assert.True(Windows.IsWindowActive(WindowType.RestorePurchase));
        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.Reward), 5f));
        // On success the restore window shows its success object and hides its busy indicator.
        Assert.True(Part("RestorePurchasesWindow", "_successGameObject").activeSelf);
        Assert.False(Part("RestorePurchasesWindow", "_indicator").activeSelf);
        Assert.False(BillingTestControl.IsOwned(Coins6));
        // The restored package 6 gives 3500 coins, already saved, and is consumed.
        Assert.Equal(3500, PlayerPrefsSaver.ReadUserData().Coins);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PricesOnTheButtonsAreTheStoresOnesOnceItsInventoryIsIn()
    {
        // Ten won levels make the Smile Festival button appear next to the Autumn one.
        StartOnMap(10);

        Tap("CoinsButton");
        Assert.Equal("€0.99", Text("BankWindow/CoinsPackage5/realPrice"));
        Assert.Equal("€4.99", Text("BankWindow/CoinsPackage6/realPrice"));
        // The crossed price is five times the package 5 price, formatted with two decimals in the
        // current culture: 5 × 0.99 = 4.95.
        Assert.Equal((5 * 0.99).ToString("F2"), Text("BankWindow/CoinsPackage6/crossedPrice"));
        Tap("BankWindow/CloseButton");

        Tap("SmileFestival2016Button");
        // The Smile Festival window puts the store price inside its own text, while the Autumn
        // window shows the price alone.
        Assert.Equal("Buy for €4.99", Text("SmileFestival2016OfferWindow/PurchaseButton/Price"));
        Tap("Autumn2016Button");
        Assert.Equal("€2.99", Text("Autumn2016OfferWindow/PurchaseButton/Price"));
        Assert.Empty(Engine.Exceptions);
    }

    #endregion

    #region Offers

    [Fact]
    public void AnOfferBoughtFromItsMapButtonGivesItsCoinsAndBoostersAndEndsUntilItsNextPeriod()
    {
        StartOnMap(10);
        StandInServer.SetPurchaseValid(Action39, BillingTestControl.PayNextPurchase(Action39));

        Tap("SmileFestival2016Button");
        // Opening the offer window sends a 6.3 event with the offer's label.
        Assert.Contains(Events(), e => e.event_id == "6.3" && e.event_label == "smile festival 2016");
        Tap("SmileFestival2016OfferWindow/PurchaseButton");

        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.Reward), 5f));
        // Each reward line is cut after its ": ". The result is 8000 coins and three boosters at
        // x2.
        Assert.Equal(new[] { "8000", "x2", "x2", "x2" }, Taps.Texts("RewardWindow/MultiplePanel").Select(t => t.Substring(t.IndexOf(": ") + 2)));
        Assert.Null(Taps.Find("RewardWindow/SinglePanel"));
        Assert.False(Windows.IsWindowActive(WindowType.SmileFestival2016));
        Assert.Equal(8000, UserDataHolder.GetCoins());
        Assert.All(new[] { BonusTypes.Dolphin, BonusTypes.Hoop, BonusTypes.Tornado }, b => Assert.Equal(2, UserDataHolder.GetBonus(b)));
        // The purchase time is written into the offer's saved JSON, and that is what starts its
        // timeout.
        Assert.NotEmpty(new JSON(PlayerPrefs.GetString("UserOfferData_" + Smile)).ToString("prev_purchase_time"));
        Assert.NotEqual(Smile, OfferUserDataHolder.GetActiveOffer());
        // After a second of play the map has noticed that the offer ended and removed its button.
        Engine.Run(1f);
        Assert.Null(Taps.Find("SmileFestival2016Button"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnOfferLastsItsDaysFromTheFirstVisitComesBackEachPeriodAndWaitsItsTimeoutAfterAPurchase()
    {
        StartGame();
        Assert.Equal(Smile, OfferUserDataHolder.GetActiveOffer());
        // On a fresh start Smile Festival has its full 72 hours; the 0.1 hour margin covers the
        // time the test takes to reach this line.
        Assert.InRange(OfferUserDataHolder.GetAutoDisableTimerToEnd(Smile).TotalHours, 71.9, 72);

        // Smile Festival runs 3 days out of every 14, Autumn 7 days from the first visit; Valentine's Day 2017 is over.
        Assert.Equal(Autumn, ActiveOfferAfterVisits(smileDaysAgo: 4, autumnDaysAgo: 0));
        // Smile Festival is past its three days and Autumn past its seven, so no offer is active
        // and the empty string is returned.
        Assert.Equal(string.Empty, ActiveOfferAfterVisits(smileDaysAgo: 4, autumnDaysAgo: 8));
        // Fifteen days after the first visit a new fourteen-day period has begun, and the timer is
        // full again.
        Assert.Equal(Smile, ActiveOfferAfterVisits(smileDaysAgo: 15, autumnDaysAgo: 8));
        Assert.InRange(OfferUserDataHolder.GetAutoDisableTimerToEnd(Smile).TotalHours, 71.9, 72);
        Assert.False(OfferUserDataHolder.GetCompleteOfferData("ValentinesDay2017").IsOfferAvaliable(DateTime.Now));

        // Autumn waits 30 days after a purchase.
        SaveOfferData(Autumn, DaysAgo(2), DaysAgo(1));
        Assert.False(OfferUserDataHolder.GetCompleteOfferData(Autumn).IsOfferAvaliable(DateTime.Now));
        // A purchase 31 days ago is past the wait, so the offer is available again.
        SaveOfferData(Autumn, DaysAgo(2), DaysAgo(31));
        Assert.True(OfferUserDataHolder.GetCompleteOfferData(Autumn).IsOfferAvaliable(DateTime.Now));
    }

    [Fact]
    public void TheOfferWindowShowsOnceADayAtStartAndAfterAGameOnlyWhenThePlayerNeededCoins()
    {
        StartOnMap(10);
        // Closes whatever the map opened on arrival, so the calls below decide alone which window
        // shows.
        CloseWindows();
        OffersShowController offers = OffersShowController.Instance;

        Assert.True(offers.TryShowOfferWindow(OfferShowCallReason.StartOrUnpause, null));
        Assert.True(Windows.IsWindowActive(WindowType.SmileFestival2016));
        CloseWindows();
        // A second start-or-unpause call on the same day does not show the window again.
        Assert.False(offers.TryShowOfferWindow(OfferShowCallReason.StartOrUnpause, null));

        // After a game the window needs both flags: the game was launched, and the bank for moves
        // was cancelled.
        Assert.False(offers.TryShowOfferWindow(OfferShowCallReason.AfterGame, null));
        offers.Conditions.IsUserLaunchedGame = true;
        offers.Conditions.IsUserCancelledBankForMoves = true;
        // The daily start-or-unpause show above does not block the after-game show.
        Assert.True(offers.TryShowOfferWindow(OfferShowCallReason.AfterGame, null));
        Assert.True(Windows.IsWindowActive(WindowType.SmileFestival2016));
        // Showing the window after a game clears the launched flag, so the next game has to set it
        // again.
        Assert.False(offers.Conditions.IsUserLaunchedGame);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSmileFestivalButtonOpensItsWindowWhichCountsDownAndBothGoWhenTheSaleEnds()
    {
        StartOnMap(10);
        Tap("SmileFestival2016Button");
        // Just after the first visit the timer reads 71:59 and some seconds.
        Assert.StartsWith(LangManager.GetText(LangElement.SmileFestival2016OfferWindowTimer) + " 71:59", Text("SmileFestival2016OfferWindow/_timer"));

        // Moving the first visit four days back ends the sale. The 1.5 seconds of play let both
        // the window and the map button react.
        SaveOfferData(Smile, DaysAgo(4), "");
        Engine.Run(1.5f);
        Assert.False(Windows.IsWindowActive(WindowType.SmileFestival2016));
        Assert.Null(Taps.Find("SmileFestival2016Button"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheAutumnButtonOpensItsInviteOfferForSevenDaysAfterTheFirstVisitWhileSmileFestivalWaitsForLevelTen()
    {
        StartOnMap(9);
        Assert.Null(Taps.Find("SmileFestival2016Button"));
        // On the first visit a little under seven days remain, and the button reads 6 days.
        Assert.Equal("6 days", Text("Autumn2016Button/_timer"));

        Tap("Autumn2016Button");
        Assert.True(Part("Autumn2016OfferWindow", "_inviteButton").activeSelf);
        Assert.True(Part("Autumn2016OfferWindow", "PurchaseButton").activeSelf);
        // Only the plain purchase button and the invite button show; the shared purchase button
        // stays hidden.
        Assert.False(Part("Autumn2016OfferWindow", "PurchaseSharedButton").activeSelf);
        Tap("Autumn2016OfferWindow/PurchaseButton");
        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.Info), 2f));
        // The unpaid purchase still sends 6.6 with the Autumn product id.
        Assert.Contains(Events(), e => e.event_id == "6.6" && e.text1 == "com.brileren.mermaid.patric_offer");
        CloseWindows();

        // Eight days after the first visit Autumn has ended, and its button goes.
        SaveOfferData(Autumn, DaysAgo(8), "");
        Engine.Run(1.5f);
        Assert.Null(Taps.Find("Autumn2016Button"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheValentinesDayOfferIsNeitherButtonNorWindowOnceItsDatesHavePassed()
    {
        StartOnMap(10);
        Assert.Null(Taps.Find("ValentinesDay2017Button"));

        // Every show reason is tried, so no path opens the window or writes its daily-open key.
        foreach (ValentinesDay2017OfferShowReason reason in Enum.GetValues(typeof(ValentinesDay2017OfferShowReason)))
        {
            ValentinesDay2017Check.TryOpenOfferWindow(reason);
        }
        Assert.False(Windows.IsWindowActive(WindowType.ValentinesDay2017));
        Assert.False(PlayerPrefs.HasKey("valentine_2017_last_daily_open"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheFirstTimedOfferWindowSellsItsPackageAndNeedsTheInternet()
    {
        StartOnMap(0);
        ActionWindow window = Windows.ShowWindow(WindowType.Action) as ActionWindow;
        window.Init(PurchaseType.Action3);
        Assert.Equal("€0.99", window.Price.Text);
        // The Action3 package sells 700 coins for €0.99.
        Assert.Equal("700 " + LangManager.GetText(LangElement.Coins), window.Coins.Text);

        // Without network the tap shows the no-internet Info window, and no 6.4 event is sent.
        Application.internetReachability = NetworkReachability.NotReachable;
        Tap("ActionWindow/PurchaseButton");
        Assert.True(Windows.IsWindowActive(WindowType.Info));
        Assert.Equal(LangManager.GetText(LangElement.NoInternetMessage), Text("InfoWindow/Message"));
        Assert.DoesNotContain(Events(), e => e.event_id == "6.4");
        CloseWindows();

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        (Windows.ShowWindow(WindowType.Action) as ActionWindow).Init(PurchaseType.Action3);
        Tap("ActionWindow/PurchaseButton");
        // With network the tap closes the offer window before the unpaid purchase reaches Info.
        Assert.False(Windows.IsWindowActive(WindowType.Action));
        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.Info), 2f));
        Assert.Contains(Events(), e => e.event_id == "6.6" && e.text1 == "com.brileren.mermaid.action3");
        Assert.Empty(Engine.Exceptions);
    }

    #endregion

    #region Helpers

    private static WindowsController Windows => AppController.GetInstance().WindowsController;

    /// <summary>Starts the game for a player past the first tutorial who has won the first levels of the first season, and goes to the map.</summary>
    private static void StartOnMap(int levelsWon)
    {
        // A level with a score counts as won, and the profile is written before StartGame so the
        // game loads it.
        UserData profile = new UserData { TutorialNormalModeComplete = true };
        for (int i = 0; i < levelsWon; i++)
        {
            profile.Seasons[0].Levels[i].Score = 1000;
        }
        PlayerPrefsSaver.WriteUserData(profile);
        StartGame();
        Click("PlayButtonIfGuest");
        // Waits up to five seconds for the map scene, then runs one more second so the map buttons
        // exist.
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Engine.Run(1f);
    }

    /// <summary>Taps, then runs a frame: the window it opened has started.</summary>
    private static void Tap(string name)
    {
        Click(name);
        Engine.Frame(Step);
    }

    private static string ActiveOfferAfterVisits(int smileDaysAgo, int autumnDaysAgo)
    {
        // Each save reloads the holder, so the answer reflects both offers' new first visits.
        SaveOfferData(Smile, DaysAgo(smileDaysAgo), "");
        SaveOfferData(Autumn, DaysAgo(autumnDaysAgo), "");
        return OfferUserDataHolder.GetActiveOffer();
    }

    /// <summary>Saves an offer's state (when the player first saw it, when the player last bought it), and the game reads the offers again.</summary>
    private static void SaveOfferData(string offerId, string firstVisit, string purchase)
    {
        // The JSON is built by hand. An empty purchase time is how the tests mean "never bought".
        PlayerPrefs.SetString("UserOfferData_" + offerId, "{\"first_visit_time\":\"" + firstVisit + "\",\"prev_purchase_time\":\"" + purchase + "\"}");
        // Without this reload the holder keeps the offer state it read earlier.
        OfferUserDataHolder.Init();
    }

    private static string DaysAgo(int days)
    {
        // Local time in the format the saved offer data uses; for 2 it gives the current time
        // minus 48 hours.
        return DateTime.Now.AddDays(-days).ToString("yyyy.MM.dd HH:mm:ss");
    }

    private static string Text(string path)
    {
        // Reads the text of a TextMeshController found by path.
        return Taps.Find(path).GetComponent<TextMeshController>().Text;
    }

    /// <summary>A part of an open window, shown or hidden.</summary>
    private static GameObject Part(string window, string part)
    {
        // Transform.Find also returns inactive children, so hidden parts can be checked through
        // activeSelf.
        return Taps.Find(window).transform.Find(part).gameObject;
    }

    private static AnalyticsEvent[] Events()
    {
        // Copies the sent events, so later sends do not change the array being searched.
        return AppController.GetAnalyticsSender().SentEvents.ToArray();
    }

    /// <summary>Closes the open windows, and those their closing opens.</summary>
    private static void CloseWindows()
    {
        // At most five rounds: each round closes the open windows and runs a frame so windows
        // opened by those closings show up. The limit stops a window that always reopens from
        // looping forever.
        for (int i = 0; i < 5 && Windows.GetWindowsCount() > 0; i++)
        {
            Windows.OnSceneChanged();
            Engine.Frame(Step);
        }
    }

    #endregion
}
