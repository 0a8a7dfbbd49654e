/*
 * Repeating variant of the auto-disable offer. A visit restarts the window once more than the
 * auto-enable days have passed since its start, and a purchase moves the start past the current
 * window plus the repurchase timeout.
 */
using UnityEngine;
using System;

public class PeriodUserOfferData : AutoDisableUserOfferData
{
    public PeriodUserOfferData()
    {
    }

    public override bool ReportOfferVisited(OfferData data)
    {
        // Base true means the first visit was just recorded. Otherwise, with enable days 7 and a
        // start 8 days ago, the start is reset to now and true is returned so the caller saves it.
        if (!base.ReportOfferVisited(data)) {
            if (GetAutoDisableTimerFromStart(DateTime.Now).TotalDays > data.GetAutoEnableDays()) {
                FirstVisitTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
                return true;
            }
            return false;
        }
        return true;
    }

    public override void ReportOfferPurchased(OfferData data)
    {
        base.ReportOfferPurchased(data);
        // Example: with 0.5 days left in the current window and a 3-day timeout, the start moves
        // 3.5 days ahead of now, so no new window opens before then.
        FirstVisitTime = (DateTime.Now + GetAutoDisableTimerToEnd(DateTime.Now,
            data.GetAutoDisableDays(), data.GetAutoEnableDays()) + new TimeSpan(data.GetDaysTimeout(), 0, 0, 0)).ToString("yyyy.MM.dd HH:mm:ss");
    }
}
