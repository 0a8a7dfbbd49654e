/*
 * Keeps a list of cached offer-wall banners, each an ID, an expiration date string and a path,
 * serialized as a JSON object with an "items" array. Callers look banners up by ID, collect those
 * past a given time, and record loads, which add an item or refresh its expiration.
 */
using System;
using System.Collections.Generic;

public class OfferWallCacheData
{
    private const string ITEMS = "items";

    private string _cacheBannerPath;

    public List<OfferWallCacheItem> Items;

    public OfferWallCacheData()
    {
        Items = new List<OfferWallCacheItem>();
    }

    /// <summary>
    /// Appends to Items, so entries already in the list are kept alongside the ones read.
    /// </summary>
    public void ReadFromJson(JsonObject.JSON json)
    {
        var jsonItems = json.ToArray<JsonObject.JSON>(ITEMS);
        foreach (var jsonItem in jsonItems)
        {
            var tItem = new OfferWallCacheItem();
            tItem.ReadFromJson(jsonItem);
            Items.Add(tItem);
        }
    }

    public JsonObject.JSON ToJsonObject()
    {
        var json = new JsonObject.JSON();

        var jsonItems = new List<JsonObject.JSON>();

        foreach (var item in Items)
        {
            jsonItems.Add(item.ToJsonObject());
        }

        json.fields.Add(ITEMS, jsonItems.ToArray());

        return json;
    }

    /// <summary>
    /// Matches on ID only.
    /// </summary>
    public bool IsBannerCached(OfferWallBannerInfo info)
    {
        foreach (var item in Items)
        {
            if (item.ID == info.ID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Items whose date string fails DateTime.TryParse are never returned; the rest are returned
    /// when toTime is later than their date.
    /// </summary>
    public List<OfferWallCacheItem> GetExpiredBanners(DateTime toTime)
    {
        DateTime expirationDate;
        var res = new List<OfferWallCacheItem>();
        foreach (var item in Items)
        {
            if (DateTime.TryParse(item.ExpirationDate, out expirationDate))
            {
                if (toTime > expirationDate)
                {
                    res.Add(item);
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Every item with the ID gets the new expiration date while keeping its old Path; only when
    /// none matches is a new item added with the given path.
    /// </summary>
    public void ReportBannerLoaded(int bannerId, DateTime expirationDate, string path)
    {
        var isFound = false;

        foreach (var item in Items)
        {
            if (item.ID == bannerId)
            {
                item.ExpirationDate = expirationDate.ToString("yyyy.MM.dd HH:mm:ss");
                isFound = true;
            }
        }

        if (!isFound)
        {
            var cacheItem = new OfferWallCacheItem();
            cacheItem.ExpirationDate = expirationDate.ToString("yyyy.MM.dd HH:mm:ss");
            cacheItem.ID = bannerId;
            cacheItem.Path = path;
            Items.Add(cacheItem);
        }
    }
}

public class OfferWallCacheItem
{
    private const string ID_KEY = "id";
    private const string EXPIRATION_DAY_KEY = "expiration_day";
    private const string PATH_KEY = "path";

    public int ID;
    public string ExpirationDate;
    public string Path;

    public void ReadFromJson(JsonObject.JSON json)
    {
        ID = json.ToInt(ID_KEY);
        ExpirationDate = json.ToString(EXPIRATION_DAY_KEY);
        Path = json.ToString(PATH_KEY);
    }

    public JsonObject.JSON ToJsonObject()
    {
        var json = new JsonObject.JSON();

        json.fields.Add(ID_KEY, ID);
        json.fields.Add(EXPIRATION_DAY_KEY, ExpirationDate);
        json.fields.Add(PATH_KEY, Path);

        return json;
    }
}
