/*
 * Holds the fields every offer reads from JSON: the active flag and the analytics name, both set
 * by ReadFromJson and exposed read-only.
 */
using UnityEngine;

public class BaseOfferData
{
    private string _analyticsName;

    public BaseOfferData()
    {
    }

    public bool Active {
        get;
        private set;
    }

    public virtual void ReadFromJson(JsonObject.JSON jsonObject)
    {
        Active = jsonObject.ToBoolean("active");
        _analyticsName = jsonObject.ToString("analytics_name");
    }

    public virtual string GetAnalyticsName()
    {
        return _analyticsName;
    }
}
