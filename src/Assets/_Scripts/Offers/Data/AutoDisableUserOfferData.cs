/*
 * User state for an offer that opens a limited display window on its first visit. The visit time
 * is kept as a formatted local-time string, saved in JSON beside the base purchase time and parsed
 * back with DateTime.TryParse. The offer is available only while the time since that visit is
 * non-zero and below the offer's auto-disable days, and the base purchase-timeout checks also
 * pass.
 */
using UnityEngine;
using System;

public class AutoDisableUserOfferData : BaseUserOfferData
{
    protected string FirstVisitTime = string.Empty;
    private const string FIRST_VISIT_TIME = "first_visit_time";

    public AutoDisableUserOfferData()
    {
    }

    public override void ReadFromJson(JsonObject.JSON jsonObject)
    {
        base.ReadFromJson(jsonObject);
        FirstVisitTime = jsonObject.ToString(FIRST_VISIT_TIME);
    }

    public override JsonObject.JSON ToJsonObject()
    {
        var json = base.ToJsonObject();        
        json.fields.Add(FIRST_VISIT_TIME, FirstVisitTime);
        return json;
    }

    public override bool ReportOfferVisited(OfferData data)
    {
        // Only the first visit records a time. Returning true tells the caller the state changed
        // and should be saved; later visits defer to the base class.
        if (string.IsNullOrEmpty(FirstVisitTime)) {
            FirstVisitTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
            return true;
        }
        return base.ReportOfferVisited(data);
    }

    public string GetFirstVisitTime()
    {
        return FirstVisitTime;
    }

    public override bool IsOfferAvaliable(DateTime checkTime, OfferData data)
    {
        if (!string.IsNullOrEmpty(FirstVisitTime)) {
            var autoDisableTimer = GetAutoDisableTimerFromStart(checkTime);
            if (autoDisableTimer.TotalDays < data.GetAutoDisableDays()) {
                // A zero span also covers a stored time that can't be parsed:
                // GetAutoDisableTimerFromStart then falls back to the base, which returns zero, so
                // such an offer stays unavailable.
                if (autoDisableTimer != default(TimeSpan)) {                    
                    return base.IsOfferAvaliable(checkTime, data);
                }
            }
        }
        return false;
    }

    public override TimeSpan GetAutoDisableTimerFromStart(DateTime checkTime)
    {
        DateTime firstVisit;
        if (!string.IsNullOrEmpty(FirstVisitTime) && DateTime.TryParse(FirstVisitTime, out firstVisit)) {
            return checkTime - firstVisit;
        }
        return base.GetAutoDisableTimerFromStart(checkTime);
    }
    
    public override TimeSpan GetAutoDisableTimerToEnd(DateTime checkTime, float autoDisableDays, float autoEnableDays)
    { 
        DateTime firstVisit;
        if (!string.IsNullOrEmpty(FirstVisitTime) && DateTime.TryParse(FirstVisitTime, out firstVisit)) {
        
        // Moves the start forward by whole auto-enable periods up to checkTime, then measures to
        // the end of that period's disable window. Example: first visit day 0, enable 7, disable
        // 2, check at day 15.5. The start moves to day 7, then 14, leaving 0.5 days. The
        // autoEnableDays > 0 guard keeps the loop finite.
        while(autoEnableDays > 0f && firstVisit.AddDays(autoEnableDays) <= checkTime) {
            firstVisit = firstVisit.AddDays(autoEnableDays);
        }

        return firstVisit.AddDays(autoDisableDays) - checkTime;

        } 
        return  base.GetAutoDisableTimerToEnd(checkTime, autoDisableDays, autoEnableDays);
    }
}
