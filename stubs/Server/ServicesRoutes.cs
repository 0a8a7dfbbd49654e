// Stand-in routes for the game's services beside play: the app-update server, cross-promo (banners and the
// statistics events its EventTracker posts), the offer wall, their banner CDN and the map backgrounds' asset CDN.
// Each answers from the data folder's services/ files; the requests and the cross-promo events it was sent are kept.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public static partial class StandInServer
{
    /// <summary>The bodies of the cross-promo statistics events received, in order.</summary>
    public static readonly List<string> TrackedEvents = new List<string>();

    /// <summary>The requests the services' files were asked with ("host/path?query"), in order.</summary>
    public static readonly List<string> ServiceRequests = new List<string>();

    private static void MapServicesRoutes()
    {
        // http://updates.example:3071?platform=Android&version=1.2.3 -> the newest version for the platform.
        Map("updates.example", "/", c => SendServicesFile(c, "updates", Query(c, "platform", "Android") + ".json", "application/json"));

        // http://crosspromo.example/v1?clientId=130&acceptedFormats=...&targetLocale=en -> the client's banners.
        Map("crosspromo.example", "/v1", c => SendServicesFile(c, "crosspromo", "client-" + Query(c, "clientId", "") + ".json", "application/json"));
        Map("crosspromo.example", "/v1/events", TrackEvent);

        // https://offers.example/v1?clientId=235&targetLocale=en -> the client's offer-wall banners.
        Map("offers.example", "/v1", c => SendServicesFile(c, "offers", "client-" + Query(c, "clientId", "") + ".json", "application/json"));

        // The banners' pictures: "http:" + ClientInfo.CDNBaseUrl + DisplayInfo.path.
        Map("cdn.crosspromo.example", "/", c => SendServicesFile(c, "cdn", c.Request.Path.Value, "image/png"));

        // https://assets-cdn.example/map_levels/unity5/Android/mapbackground3 -> the season's background bundle.
        Map("assets-cdn.example", "/map_levels/", c => SendServicesFile(c, "assets", c.Request.Path.Value, "application/octet-stream"));
    }

    private static string Query(HttpContext context, string name, string fallback)
    {
        string value = context.Request.Query[name];
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    private static async Task SendServicesFile(HttpContext context, string folder, string relativePath, string contentType)
    {
        lock (ServiceRequests)
        {
            ServiceRequests.Add(context.Request.Host.Host + context.Request.Path + context.Request.QueryString);
        }
        string root = Path.GetFullPath(Path.Combine(DataFolder, "services", folder));
        string file = Path.GetFullPath(Path.Combine(root, relativePath.TrimStart('/')));
        if (!file.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(file))
        {
            context.Response.StatusCode = 404;
            await context.Response.WriteAsync("not found: " + relativePath);
            return;
        }
        context.Response.ContentType = contentType;
        await context.Response.SendFileAsync(file);
    }

    private static async Task TrackEvent(HttpContext context)
    {
        if (HttpMethods.IsPost(context.Request.Method))
        {
            string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            lock (TrackedEvents)
            {
                TrackedEvents.Add(body);
            }
            await context.Response.WriteAsJsonAsync(new { success = true });
            return;
        }
        string[] events;
        lock (TrackedEvents)
        {
            events = TrackedEvents.ToArray();
        }
        await context.Response.WriteAsJsonAsync(new { events = events });
    }
}
