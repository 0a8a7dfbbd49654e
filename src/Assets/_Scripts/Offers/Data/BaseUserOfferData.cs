/*
 * Base per-user offer state: shared and purchased flags plus the last purchase time, of which only
 * the purchase time goes into the JSON. The visit and timer methods are no-ops here, returning
 * false and zero spans, and are overridden by the auto-disable subclasses.
 */
using UnityEngine;
using System;

public class BaseUserOfferData
{
    public bool IsOfferShared;
    public bool IsOfferPurchased;

    private const string PURCHASE_TIME = "prev_purchase_time";

    protected string PurchaseTime = string.Empty;

    public BaseUserOfferData()
    {
    }

    public virtual void ReadFromJson(JsonObject.JSON jsonObject)
    {        
        PurchaseTime = jsonObject.ToString(PURCHASE_TIME);
    }

    public virtual bool IsOfferAvaliable(DateTime checkTime, OfferData data)
    {
        // After a purchase the offer returns only once more than the offer's days timeout has
        // passed. With a timeout of 3, a purchase 2 days ago gives false and 4 days ago gives
        // true; a stored time that can't be parsed counts as available.
        if (!string.IsNullOrEmpty(PurchaseTime)) {
            DateTime parsedTime;
            if (DateTime.TryParse(PurchaseTime, out parsedTime)) {                
                if ((checkTime - parsedTime).TotalDays > data.GetDaysTimeout()) {                    
                    return true;
                }                
                return false;
            }
            return true;
        }
        // Never-purchased offers with make-word conditions are hidden while the Lily2016 special
        // season is available or lives are unlimited.
        if (data.IsMakeWordConditions()) { 
            return !AppController.GetInstance().SpecialSeasonChecker.IsSpecialSeasonAvaliableNow(SpecialSeasonMode.Lily2016) && !LivesController.Instance.IsUnlimitedLives();
        }
        return true;
    }

    public virtual void ReportOfferPurchased(OfferData data)
    {
        // Uses the same text format as the first-visit time in AutoDisableUserOfferData, read back
        // with DateTime.TryParse.
        PurchaseTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        IsOfferPurchased = true;
    }

    public virtual JsonObject.JSON ToJsonObject()
    {
        var json = new JsonObject.JSON();
        json.fields.Add(PURCHASE_TIME, PurchaseTime);
        return json;
    }

    public virtual bool ReportOfferVisited(OfferData data)
    {
        return false;
    }

    public virtual TimeSpan GetAutoDisableTimerFromStart(DateTime checkTime)
    {
        return default (TimeSpan);
    }

    public virtual TimeSpan GetAutoDisableTimerToEnd(DateTime checkTime, float autoDisableDays, float authEnableDays)
    {
        return default (TimeSpan);
    }
}
