// Stand-in for the app's backend and the outside web services it calls: one in-memory ASP.NET Core
// server on 127.0.0.1 (free port); no real service is contacted.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace RentaVik.Server
{
    public static class ServerHost
    {
        /// <summary>
        /// Starts the server. The seed is read from seedPath, else the file named by RENTAVIK_SEED,
        /// else seed.json next to this assembly.
        /// </summary>
        public static async Task<ServerInstance> StartAsync(string seedPath = null)
        {
            if (string.IsNullOrEmpty(seedPath))
            {
                seedPath = Environment.GetEnvironmentVariable("RENTAVIK_SEED");
            }
            if (string.IsNullOrEmpty(seedPath))
            {
                seedPath = Path.Combine(AppContext.BaseDirectory, "seed.json");
            }
            return await StartAsync(Store.Load(seedPath), 0);
        }

        /// <summary>Starts a stopped server again on its port with what it held, as a backend back after an outage.</summary>
        public static Task<ServerInstance> RestartAsync(ServerInstance stopped)
        {
            return StartAsync(stopped.Store, new Uri(stopped.Url).Port);
        }

        static async Task<ServerInstance> StartAsync(Store store, int port)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping);
            var app = builder.Build();
            RoutesAccount.Map(app, store);
            RoutesExercise.Map(app, store);
            RoutesClub.Map(app, store);
            RoutesOutside.Map(app, store);
            await app.StartAsync();
            var url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new ServerInstance(app, store, url.TrimEnd('/'));
        }
    }

    public sealed class ServerInstance
    {
        readonly WebApplication app;

        internal ServerInstance(WebApplication app, Store store, string url)
        {
            this.app = app;
            Store = store;
            Url = url;
        }

        /// <summary>http://127.0.0.1:port, where every host of the app is served by path.</summary>
        public string Url { get; }

        public Store Store { get; }

        public async Task StopAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }
    }

    /// <summary>Request and answer helpers shared by the route files.</summary>
    internal static class Web
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        /// <summary>E1/E3 shape: {"error":"text"}.</summary>
        public static IResult Error(int status, string message)
        {
            return Results.Json(new { error = message }, statusCode: status);
        }

        /// <summary>E2 shape (vendor style, status 200): {"error":{"code":n,"message":"text"}}.</summary>
        public static IResult VendorError(int code, string message)
        {
            return Results.Json(new { error = new { code, message } });
        }

        public static IResult Ok()
        {
            return Results.Json(new { });
        }

        public static IResult Unauthorized()
        {
            return Error(401, "Unauthorized");
        }

        /// <summary>The credential of an Authorization header with the given scheme, or null.</summary>
        public static string Credential(HttpContext ctx, string scheme)
        {
            var h = ctx.Request.Headers.Authorization.ToString().Trim();
            return h.StartsWith(scheme + " ", StringComparison.OrdinalIgnoreCase) ? h.Substring(scheme.Length + 1).Trim() : null;
        }

        public static Account User(this Store s, HttpContext ctx)
        {
            var id = s.Tokens.AccessAccount(Credential(ctx, "Bearer"));
            return id != null && s.Accounts.TryGetValue(id, out var a) ? a : null;
        }

        public static async Task<string> Text(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
            return await reader.ReadToEndAsync();
        }

        /// <summary>The JSON body, or null when it is empty or not JSON.</summary>
        public static async Task<JsonNode> Body(HttpContext ctx)
        {
            try
            {
                return JsonNode.Parse(await Text(ctx));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static T Body<T>(string text) where T : class
        {
            try
            {
                return JsonSerializer.Deserialize<T>(text, Json);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The date and time as written by the client, any offset dropped.</summary>
        public static DateTime WallClock(string text)
        {
            return DateTimeOffset.Parse(text, System.Globalization.CultureInfo.InvariantCulture).DateTime;
        }

        public static string Str(this JsonNode n, string key)
        {
            var v = n is JsonObject o ? o[key] : null;
            return v is JsonValue ? v.ToString() : null;
        }
    }
}
