/*
 * A flat record of one analytics event. Its public fields are filled by factory methods such as
 * GetClickBuy and by AnalyticsSender, and ToString prints them for the log.
 */
using System.Collections.Generic;

public class AnalyticsEvent
{
    public string event_id;
    public string event_name;
    public string event_category;
    public string event_label;
    public int event_count;
    public int event_value;
    public string screen;
    public string location_category;
    public int level;
    public int value2;
    public int value3;
    public int value4;
    public int value5;
    public int value6;
    public int coin_operations;
    public int item_operations;
    public string text1;
    public string text2;
    public string text3;
    public string uid;
    public int user_friends_app;
    public int user_friends_invitable;
    public int user_friends_total;
    public string CurrencyCode;
    public double RealPrice;

    // The click on a buy button that starts a purchase for real money.
    public static AnalyticsEvent GetClickBuy(string label, PurchaseType type, string screen, TransactionReason reason)
    {
        var ev = new AnalyticsEvent();
        ev.event_id = "6.4";
        ev.event_name = "click buy";
        ev.event_category = "transaction";
        ev.event_label = label;
        ev.screen = screen;
        ev.text1 = type.ToString();
        // text2 gets the store area of the purchase type, and text3 the label of why coins were
        // needed, both from AnalyticsSender.
        ev.text2 = AnalyticsSender.GetTransactionStart(type);
        ev.text3 = AnalyticsSender.GetTransactionReasonLabel(reason);
        return ev;
    }

    // The fields that are set, as name=value pairs.
    public override string ToString()
    {
        var parts = new List<string>();
        // Reflection over the public instance fields, so a new public field is printed with no
        // change here.
        foreach (var field in typeof(AnalyticsEvent).GetFields())
        {
            object value = field.GetValue(this);
            // Unset-looking values are skipped: null, an int 0, a double 0 and an empty string. A
            // real 0, such as event_value = 0, therefore never shows. A label "x" with count 2
            // prints event_label=x event_count=2, plus any other set fields.
            if (value != null && !value.Equals(0) && !value.Equals(0d) && !(value is string && (string)value == string.Empty))
            {
                parts.Add(field.Name + "=" + value);
            }
        }

        return string.Join(" ", parts.ToArray());
    }
}
