/// <summary>
/// The store's items (the "type" of each item in Payment/OpenIabConfiguration). PaymentController casts
/// PurchaseType to ShopTypes and back, so each item has the number of its PurchaseType: Coins1..9 are the
/// coin packages, and the offers keep the names they have in PurchaseType.
/// </summary>
public enum ShopTypes
{
    Coins1 = 0,
    Coins2 = 1,
    Coins3 = 2,
    Coins4 = 3,
    Coins5 = 4,
    Coins6 = 5,
    Coins7 = 6,
    Coins8 = 7,
    Coins9 = 8,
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
