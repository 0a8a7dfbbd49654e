// Stand-in routes for the game's two purchase-check servers: the Google Play check (https://purchase-check.example,
// GET /mobile/purchases/?packageName=&productId=&token=&price=&orderId=, answering as Google Play's purchase record)
// and the App Store check (http://ios-purchase.example:3030 and its test twin ios-purchase-test.example, POST
// /mobile/ipurchases/ with the form fields receipt and price, answering an App Store receipt status).
// Every receipt is "not valid" unless a test's own call to SetPurchaseValid named it; nothing else makes one valid.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public static partial class StandInServer
{
    private const string CHECKED_PACKAGE = "com.brileren.Mermaid";
    private const int APPLE_STATUS_VALID = 0;
    private const int APPLE_STATUS_NOT_AUTHENTICATED = 21003;

    // Receipt token -> the product it pays for; filled only by tests.
    private static readonly Dictionary<string, string> _validPurchases = new Dictionary<string, string>();

    /// <summary>For tests only: the check servers accept the purchase of productId that carries this receipt token.</summary>
    public static void SetPurchaseValid(string productId, string token)
    {
        lock (_validPurchases)
        {
            _validPurchases[token] = productId;
        }
    }

    /// <summary>For tests only: every receipt is "not valid" again.</summary>
    public static void ClearValidPurchases()
    {
        lock (_validPurchases)
        {
            _validPurchases.Clear();
        }
    }

    private static void MapPurchaseCheckRoutes()
    {
        Map("purchase-check.example", "/mobile/purchases/", CheckGooglePlayPurchase);
        Map("ios-purchase.example", "/mobile/ipurchases/", CheckAppStoreReceipt);
        Map("ios-purchase-test.example", "/mobile/ipurchases/", CheckAppStoreReceipt);
    }

    private static bool IsPurchaseValid(string productId, string token)
    {
        lock (_validPurchases)
        {
            string product;
            return !string.IsNullOrEmpty(token) && _validPurchases.TryGetValue(token, out product)
                && (productId == null || product == productId);
        }
    }

    private static async Task CheckGooglePlayPurchase(HttpContext context)
    {
        IQueryCollection query = context.Request.Query;
        string answer;
        if (query["packageName"] == CHECKED_PACKAGE && IsPurchaseValid(query["productId"], query["token"]))
        {
            answer = "{\"kind\":\"androidpublisher#productPurchase\",\"purchaseTimeMillis\":\""
                + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "\",\"purchaseState\":0,\"consumptionState\":0,"
                + "\"developerPayload\":\"\",\"orderId\":\"" + query["orderId"] + "\"}";
        }
        else
        {
            answer = "{\"errors\":[{\"domain\":\"androidpublisher\",\"reason\":\"purchaseTokenNotFound\","
                + "\"message\":\"The purchase token was not found.\"}]}";
        }
        context.Response.ContentType = "application/json";
        await context.Response.WriteAsync(answer);
    }

    private static async Task CheckAppStoreReceipt(HttpContext context)
    {
        string receipt = null;
        if (context.Request.HasFormContentType)
        {
            IFormCollection form = await context.Request.ReadFormAsync();
            receipt = form["receipt"];
        }
        int status = IsPurchaseValid(null, receipt) ? APPLE_STATUS_VALID : APPLE_STATUS_NOT_AUTHENTICATED;
        context.Response.ContentType = "application/json";
        await context.Response.WriteAsync("{\"status\":" + status + "}");
    }
}
