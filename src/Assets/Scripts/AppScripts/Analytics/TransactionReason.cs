/// <summary>
/// Why a purchase was started; AnalyticsSender.GetTransactionReasonLabel turns each into event
/// text.
/// </summary>
public enum TransactionReason
{
    Simple,
    Action,
    Season,
    Hoop,
    Lives,
    Dolphin,
    Tornado,
    Moves,
    OfferItems,
    MakeWord,
    UnlimitedMap,
    UnlimitedRetry,
    UnlimitedStore,
    ScratchTicket
}
