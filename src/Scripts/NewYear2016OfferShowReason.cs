/*
 * Offer show reasons numbered implicitly, DailyBonus 0 and LevelLoad 1, so reordering them changes
 * the codes.
 */
using UnityEngine;

public enum NewYear2016OfferShowReason
{
    DailyBonus,
    LevelLoad,
}
