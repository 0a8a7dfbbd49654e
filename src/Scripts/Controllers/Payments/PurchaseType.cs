/// <summary>
/// What the player buys for real money. PaymentController casts it to ShopTypes and back:
/// each value has the same number as its shop item in ShopTypes.
/// </summary>
public enum PurchaseType
{
    CoinsPackage1 = 0,
    CoinsPackage2 = 1,
    CoinsPackage3 = 2,
    CoinsPackage4 = 3,
    CoinsPackage5 = 4,
    CoinsPackage6 = 5,
    CoinsPackage7 = 6,
    CoinsPackage8 = 7,
    CoinsPackage9 = 8,
    Unlimited = 9,
    ActionFirst = 10,
    ActionSecond = 11,
    ActionVip = 12,
    Action39 = 13,
    Action3 = 14,
    Action4 = 15,
    ActionVip2 = 16,
    CristmasSale = 17,
    CristmasSaleBonus = 18,
    PatricOffer = 19,
    PatricOfferShared = 20,
    SpecialLily1 = 21,
    SpecialLily2 = 22
}
