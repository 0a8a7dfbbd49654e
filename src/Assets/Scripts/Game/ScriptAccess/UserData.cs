/*
 * Holds the player's whole saved state: per-season progress plus currencies, bonus stocks,
 * tutorial flags, and daily bonus, offer, purchase and cross promotion fields. ReadFromJson and
 * ToJsonObject map each field to its own key, with seasons nested under an object keyed by index.
 * A new instance opens the first season, and reading only replaces seasons found in the JSON.
 */
using JsonObject;

public class UserData
{
    /// <summary>
    /// Fixed season count. Saved seasons past this index are ignored on read.
    /// </summary>
    public const int SEASONS_COUNT = 53;

    private const string SEASONS_KEY = "seasons";
    private const string COINS_KEY = "coins";
    private const string HOOPS_KEY = "hoops";
    private const string DOLPHINS_KEY = "dolphins";
    private const string TORNADOS_KEY = "tornados";
    private const string SCRATCH_TICKETS_KEY = "scratch_tickets";
    private const string EXTRA_MOVES_GIFT_KEY = "extra_moves_gift";
    private const string TUTORIAL_SELECTION_KEY = "tutorial_selection_complete";
    private const string TUTORIAL_NORMAL_KEY = "tutorial_normal_mode_complete";
    private const string TUTORIAL_JAR_KEY = "tutorial_jar_mode_complete";
    private const string TUTORIAL_TIME_KEY = "tutorial_time_mode_complete";
    private const string DAILY_GIFT_TOKEN_KEY = "daily_gift_token";
    private const string DAILY_BONUS_NUMBER_KEY = "daily_bonus_number";
    private const string DAILY_BONUS_VISIT_TIME_KEY = "daily_bonus_visit_time";
    private const string DAILY_BONUS_REMOTE_TIME_KEY = "daily_bonus_remote_time";
    private const string PREV_OFFER_START_TIME_KEY = "prev_offer_start_time";
    private const string LAST_OFFER_PURCHASE_TIME_KEY = "last_offer_purchase_time";
    private const string SPECIAL_ACTION_TIME_KEY = "special_action_time";
    private const string FIRST_ACTION_PURCHASED_KEY = "first_action_purchased";
    private const string TOTAL_PURCHASED_KEY = "total_purchased";
    private const string CROSS_PROMO_TIME_KEY = "cross_promo_time";
    private const string CROSS_PROMO_TOKEN_KEY = "cross_promo_token";
    private const string CROSS_PROMO_GOODIES_TOKEN_KEY = "cross_promo_goodies_token";
    private const string POPUP_READY_KEY = "popup_ready";

    public PlayerData.Season[] Seasons;

    /// <summary>
    /// No range is enforced on these counts, so any value set here is saved as given.
    /// </summary>
    public int Coins;
    public int Hoops;
    public int Dolphins;
    public int Tornados;
    public int ScratchTickets;
    public int ExtraMovesGift;

    public bool TutorialSelectionComplete;
    public bool TutorialNormalModeComplete;
    public bool TutorialJarModeComplete;
    public bool TutorialTimeModeComplete;

    public bool DailyGiftToken;
    public int DailyBonusNumber;
    public string DailyBonusVistTime;
    public string DailyBonusRemoteTime;

    public string PrevOfferStartTime;
    public string LastOfferPurchaseTime;
    public string SpecialActionTime;
    public bool FistActionPurchased;
    public float TotalPurchased;

    public string CrossPromoTime;
    public bool CrossPromoToken;
    public bool CrossPromoGoodiesToken;
    public bool PopupReady;

    public UserData()
    {
        Seasons = new PlayerData.Season[SEASONS_COUNT];
        for (int i = 0; i < Seasons.Length; i++)
        {
            // Slots are filled before any read, so ReadFromJson only patches seasons and unsaved
            // ones keep their constructor defaults.
            Seasons[i] = new PlayerData.Season();
        }

        // Only the first season starts opened. Saved data for season 0 sets its IsOpened from the
        // is_opened key.
        Seasons[0].IsOpened = true;
    }

    public void ReadFromJson(JSON json)
    {
        JSON seasons = json.ToJSON(SEASONS_KEY);
        for (int i = 0; i < Seasons.Length; i++)
        {
            // A season is read only when its index key is present; for example, key "5" fills
            // Seasons[5].
            if (seasons[i.ToString()] != null)
            {
                Seasons[i].ReadFromJson(seasons.ToJSON(i.ToString()));
            }
        }

        // Scalar fields are always overwritten from their keys, unlike the seasons, which are
        // patched.
        Coins = json.ToInt(COINS_KEY);
        Hoops = json.ToInt(HOOPS_KEY);
        Dolphins = json.ToInt(DOLPHINS_KEY);
        Tornados = json.ToInt(TORNADOS_KEY);
        ScratchTickets = json.ToInt(SCRATCH_TICKETS_KEY);
        ExtraMovesGift = json.ToInt(EXTRA_MOVES_GIFT_KEY);

        TutorialSelectionComplete = json.ToBoolean(TUTORIAL_SELECTION_KEY);
        TutorialNormalModeComplete = json.ToBoolean(TUTORIAL_NORMAL_KEY);
        TutorialJarModeComplete = json.ToBoolean(TUTORIAL_JAR_KEY);
        TutorialTimeModeComplete = json.ToBoolean(TUTORIAL_TIME_KEY);

        DailyGiftToken = json.ToBoolean(DAILY_GIFT_TOKEN_KEY);
        DailyBonusNumber = json.ToInt(DAILY_BONUS_NUMBER_KEY);
        // Time values are kept as strings exactly as saved, and this class neither parses nor
        // checks their format.
        DailyBonusVistTime = json.ToString(DAILY_BONUS_VISIT_TIME_KEY);
        DailyBonusRemoteTime = json.ToString(DAILY_BONUS_REMOTE_TIME_KEY);

        PrevOfferStartTime = json.ToString(PREV_OFFER_START_TIME_KEY);
        LastOfferPurchaseTime = json.ToString(LAST_OFFER_PURCHASE_TIME_KEY);
        SpecialActionTime = json.ToString(SPECIAL_ACTION_TIME_KEY);
        FistActionPurchased = json.ToBoolean(FIRST_ACTION_PURCHASED_KEY);
        // TotalPurchased is the only float field and is read with ToFloat.
        TotalPurchased = json.ToFloat(TOTAL_PURCHASED_KEY);

        CrossPromoTime = json.ToString(CROSS_PROMO_TIME_KEY);
        CrossPromoToken = json.ToBoolean(CROSS_PROMO_TOKEN_KEY);
        CrossPromoGoodiesToken = json.ToBoolean(CROSS_PROMO_GOODIES_TOKEN_KEY);
        PopupReady = json.ToBoolean(POPUP_READY_KEY);
    }

    /// <summary>
    /// Writes every season, even untouched ones, while each season drops its empty levels. The keys
    /// must match the ones ReadFromJson reads.
    /// </summary>
    public JSON ToJsonObject()
    {
        JSON seasons = new JSON();
        for (int i = 0; i < Seasons.Length; i++)
        {
            // Index keys are strings, matching the i.ToString() lookup in ReadFromJson.
            seasons.fields.Add(i.ToString(), Seasons[i].ToJsonObject());
        }

        JSON json = new JSON();
        json.fields.Add(SEASONS_KEY, seasons);

        json.fields.Add(COINS_KEY, Coins);
        json.fields.Add(HOOPS_KEY, Hoops);
        json.fields.Add(DOLPHINS_KEY, Dolphins);
        json.fields.Add(TORNADOS_KEY, Tornados);
        json.fields.Add(SCRATCH_TICKETS_KEY, ScratchTickets);
        json.fields.Add(EXTRA_MOVES_GIFT_KEY, ExtraMovesGift);

        json.fields.Add(TUTORIAL_SELECTION_KEY, TutorialSelectionComplete);
        json.fields.Add(TUTORIAL_NORMAL_KEY, TutorialNormalModeComplete);
        json.fields.Add(TUTORIAL_JAR_KEY, TutorialJarModeComplete);
        json.fields.Add(TUTORIAL_TIME_KEY, TutorialTimeModeComplete);

        json.fields.Add(DAILY_GIFT_TOKEN_KEY, DailyGiftToken);
        json.fields.Add(DAILY_BONUS_NUMBER_KEY, DailyBonusNumber);
        json.fields.Add(DAILY_BONUS_VISIT_TIME_KEY, DailyBonusVistTime);
        json.fields.Add(DAILY_BONUS_REMOTE_TIME_KEY, DailyBonusRemoteTime);

        json.fields.Add(PREV_OFFER_START_TIME_KEY, PrevOfferStartTime);
        json.fields.Add(LAST_OFFER_PURCHASE_TIME_KEY, LastOfferPurchaseTime);
        json.fields.Add(SPECIAL_ACTION_TIME_KEY, SpecialActionTime);
        json.fields.Add(FIRST_ACTION_PURCHASED_KEY, FistActionPurchased);
        json.fields.Add(TOTAL_PURCHASED_KEY, TotalPurchased);

        json.fields.Add(CROSS_PROMO_TIME_KEY, CrossPromoTime);
        json.fields.Add(CROSS_PROMO_TOKEN_KEY, CrossPromoToken);
        json.fields.Add(CROSS_PROMO_GOODIES_TOKEN_KEY, CrossPromoGoodiesToken);
        json.fields.Add(POPUP_READY_KEY, PopupReady);
        return json;
    }
}
