// Stand-in for the remote servers that the game calls (its own game, update, cross-promo, offer-wall,
// purchase-check and media servers, and the VK / OK / Facebook APIs): one small program on 127.0.0.1.
// It answers from a data folder given at its start and from what it was sent, and prints each request.
// The game reaches it through the engine stand-in's WWW, which sends the hosts named in UNITY_HOSTS here
// and keeps the host name in the Host header; each service registers its routes in a Map...Routes method.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static partial class StandInServer
{
    private static readonly List<Route> _routes = new List<Route>();

    /// <summary>The data folder the server answers from.</summary>
    public static string DataFolder { get; private set; }

    public static int Port { get; private set; }

    public static void Main(string[] args)
    {
        int port = 8080;
        string data = Path.Combine(AppContext.BaseDirectory, "data");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port")
            {
                port = int.Parse(args[i + 1]);
            }
            else if (args[i] == "--data")
            {
                data = args[i + 1];
            }
        }
        WebApplication app = Start(port, data);
        Console.WriteLine("Stand-in server on 127.0.0.1:" + Port + ", data " + DataFolder);
        Console.WriteLine("UNITY_HOSTS=" + HostsSetting());
        app.WaitForShutdownAsync().GetAwaiter().GetResult();
    }

    /// <summary>Starts the server on 127.0.0.1 (port 0 takes a free one) and answers from dataFolder.</summary>
    public static WebApplication Start(int port, string dataFolder)
    {
        DataFolder = Path.GetFullPath(dataFolder);
        if (_routes.Count == 0)
        {
            foreach (MethodInfo map in typeof(StandInServer).GetMethods(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(m => m.Name.StartsWith("Map") && m.Name.EndsWith("Routes") && m.GetParameters().Length == 0))
            {
                map.Invoke(null, null);
            }
        }
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        WebApplication app = builder.Build();
        app.Run(Answer);
        app.StartAsync().GetAwaiter().GetResult();
        Port = new Uri(app.Urls.First()).Port;
        return app;
    }

    /// <summary>The UNITY_HOSTS setting that sends every host with a route to this server.</summary>
    public static string HostsSetting()
    {
        return string.Join(",", _routes.Select(r => r.Host).Distinct().Select(h => h + "=127.0.0.1:" + Port));
    }

    /// <summary>Registers a handler for the requests to host whose path starts with pathPrefix.</summary>
    private static void Map(string host, string pathPrefix, Func<HttpContext, Task> handler)
    {
        _routes.Add(new Route { Host = host, Path = pathPrefix, Handler = handler });
    }

    private static async Task Answer(HttpContext context)
    {
        string host = context.Request.Host.Host;
        string path = context.Request.Path.Value ?? "/";
        Console.WriteLine("[server] " + context.Request.Method + " " + host + path + context.Request.QueryString);
        Route route = _routes.Where(r => string.Equals(r.Host, host, StringComparison.OrdinalIgnoreCase) && path.StartsWith(r.Path))
            .OrderByDescending(r => r.Path.Length).FirstOrDefault();
        if (route == null)
        {
            context.Response.StatusCode = 404;
            await context.Response.WriteAsync("no route for " + host + path);
            return;
        }
        await route.Handler(context);
    }

    private class Route
    {
        public string Host;
        public string Path;
        public Func<HttpContext, Task> Handler;
    }
}
