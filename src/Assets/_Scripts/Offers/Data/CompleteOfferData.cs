/*
 * Pairs an offer definition with the player's state for it. The offer is available only when both
 * parts are present and both agree; the checkpoint comes from the definition, or is -1, -1 without
 * one.
 */
using UnityEngine;
using System;

public class CompleteOfferData
{
    public BaseUserOfferData UserData;
    public OfferData OfferData;

    public CompleteOfferData()
    {
    }

    public bool IsOfferAvaliable(DateTime checkTime)
    {
        if (OfferData != null && UserData != null) {
            return OfferData.IsOfferAvaliable(checkTime) && UserData.IsOfferAvaliable(checkTime, OfferData);
        }
        return false;
    }

    public void GetCheckpointLevel(out int level, out int season)
    {
        if (OfferData != null) {
            level = OfferData.GetStartLevel();
            season = OfferData.GetStartSeason();
        } else {
            level = -1;
            season = -1;
        }
    }
}
