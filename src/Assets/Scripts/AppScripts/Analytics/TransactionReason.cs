/// <summary>
/// Why the player went to buy something: the label of the transaction events.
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
