// Stand-in for the marketing web form, the dealer locator, the event service and the results upload service that the app calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace StandIn.WebServices
{
    /// <summary>One accepted POST to /results/...</summary>
    public sealed class ResultsUpload
    {
        public ResultsUpload(string path, string body, string session, string receivedSession)
        {
            Path = path;
            Body = body;
            Session = session;
            ReceivedSession = receivedSession;
        }

        /// <summary>Request path and query, e.g. "/results/upload".</summary>
        public string Path { get; }
        /// <summary>The JSON body as received.</summary>
        public string Body { get; }
        /// <summary>The session cookie value handed back in Set-Cookie.</summary>
        public string Session { get; }
        /// <summary>The session cookie the client sent with the request, or null.</summary>
        public string ReceivedSession { get; }
    }

    public static class Server
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>AppContext.BaseDirectory/data: the project's data folder as copied to the output.</summary>
        public static string DefaultDataFolder => Path.Combine(AppContext.BaseDirectory, "data");

        private static readonly object Gate = new object();
        private static readonly List<IReadOnlyDictionary<string, string>> _submissions = new List<IReadOnlyDictionary<string, string>>();
        private static readonly List<ResultsUpload> _uploads = new List<ResultsUpload>();

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNamingPolicy = null };

        /// <summary>Snapshot of the accepted /form submissions, oldest first (shared by all servers in the process).</summary>
        public static IReadOnlyList<IReadOnlyDictionary<string, string>> Submissions
        {
            get { lock (Gate) return _submissions.ToArray(); }
        }

        /// <summary>Snapshot of the accepted /results uploads, oldest first (shared by all servers in the process).</summary>
        public static IReadOnlyList<ResultsUpload> Uploads
        {
            get { lock (Gate) return _uploads.ToArray(); }
        }

        /// <summary>
        /// Builds and starts the server (not blocking), serving eventsFile at /events (default
        /// DATA/events.json); the caller stops it with StopAsync/DisposeAsync.
        /// </summary>
        public static WebApplication Start(string url, string dataFolder, string eventsFile)
        {
            WebApplication app = Build(url, dataFolder, eventsFile);
            try
            {
                app.StartAsync().GetAwaiter().GetResult();
            }
            catch
            {
                ((IDisposable)app).Dispose();
                throw;
            }
            return app;
        }

        /// <summary>
        /// Builds the app without starting it. url must be http://127.0.0.1:PORT (null: DefaultUrl; port 0
        /// picks a free port, read it from app.Urls after start). dataFolder null: DefaultDataFolder.
        /// eventsFile null: DATA/events.json.
        /// </summary>
        public static WebApplication Build(string url, string dataFolder, string eventsFile)
        {
            url = CheckUrl(url ?? DefaultUrl);
            dataFolder = Path.GetFullPath(dataFolder ?? DefaultDataFolder);
            eventsFile = Path.GetFullPath(eventsFile ?? Path.Combine(dataFolder, "events.json"));
            if (!Directory.Exists(dataFolder))
                throw new DirectoryNotFoundException("Data folder not found: " + dataFolder);

            DealerLocator locator = DealerLocator.Load(dataFolder);

            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = new string[0],
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);

            WebApplication app = builder.Build();
            app.Urls.Clear();
            app.Urls.Add(url);

            app.Lifetime.ApplicationStarted.Register(() =>
                Console.WriteLine("Stand-in web services listening on " + string.Join(", ", app.Urls)
                    + " (data: " + dataFolder + ", events: " + eventsFile + ")"));

            app.MapPost("/form", (Func<HttpContext, Task>)HandleFormAsync);
            app.MapGet("/locator/{zip}/{a}/{b}/{miles}", (Func<HttpContext, Task>)(ctx => HandleLocatorAsync(ctx, locator)));
            app.MapGet("/events", (Func<HttpContext, Task>)(ctx => HandleEventsAsync(ctx, eventsFile)));
            app.MapPost("/results/{**rest}", (Func<HttpContext, Task>)HandleResultsAsync);

            return app;
        }

        private static string CheckUrl(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)
                || uri.Scheme != Uri.UriSchemeHttp
                || uri.Host != "127.0.0.1"
                || (uri.AbsolutePath != "/" && uri.AbsolutePath != ""))
            {
                throw new ArgumentException("The address must be http://127.0.0.1:PORT (got \"" + url + "\").");
            }
            return "http://127.0.0.1:" + uri.Port.ToString(CultureInfo.InvariantCulture);
        }

        // ---- POST /form -------------------------------------------------------------------------

        private static async Task HandleFormAsync(HttpContext ctx)
        {
            string body = await ReadBodyAsync(ctx.Request);
            Dictionary<string, string> fields = ParseForm(body);

            string line = string.Join(", ", fields.Select(f => f.Key + "=" + f.Value));
            if (!fields.TryGetValue("email", out string email) || string.IsNullOrWhiteSpace(email))
            {
                Console.WriteLine("form: refused (no email): " + line);
                await WriteTextAsync(ctx, 400, "The email field is required.");
                return;
            }

            lock (Gate) _submissions.Add(fields);
            Console.WriteLine("form: " + line);
            await WriteTextAsync(ctx, 200, "Thank you.");
        }

        /// <summary>Decodes an x-www-form-urlencoded body ('+' is a space); the first of repeated names wins.</summary>
        private static Dictionary<string, string> ParseForm(string body)
        {
            var fields = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (string pair in body.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
                if (!fields.ContainsKey(name)) fields[name] = value;
            }
            return fields;
        }

        // ---- GET /locator/{zip}/{a}/{b}/{miles} ---------------------------------------------------

        private static Task HandleLocatorAsync(HttpContext ctx, DealerLocator locator)
        {
            string zip = (string)ctx.Request.RouteValues["zip"];
            string milesText = (string)ctx.Request.RouteValues["miles"];

            if (!double.TryParse(milesText, NumberStyles.Float, CultureInfo.InvariantCulture, out double miles)
                || double.IsNaN(miles) || miles < 0)
            {
                Console.WriteLine("locator: zip " + zip + ", bad miles \"" + milesText + "\"");
                return WriteTextAsync(ctx, 400, "Miles must be a non-negative number.");
            }

            LocatorReply reply = locator.Search(zip, miles);
            if (reply == null)
            {
                Console.WriteLine("locator: zip " + zip + " within " + milesText + " miles: unknown zip");
                return WriteTextAsync(ctx, 404, "Unknown zip code.");
            }

            Console.WriteLine("locator: zip " + zip + " within " + milesText + " miles: " + reply.ResultCount + " found"
                + (reply.ResultCount > 0 ? " (" + string.Join(", ", reply.Locations.Select(l => l["BusinessName"] + " " + l["Distance"] + " mi")) + ")" : ""));
            return WriteJsonAsync(ctx, 200, JsonSerializer.SerializeToUtf8Bytes(reply, JsonOptions));
        }

        // ---- GET /events --------------------------------------------------------------------------

        private static async Task HandleEventsAsync(HttpContext ctx, string eventsFile)
        {
            if (!File.Exists(eventsFile))
            {
                Console.WriteLine("events: file not found: " + eventsFile);
                await WriteTextAsync(ctx, 404, "No events file.");
                return;
            }

            byte[] bytes = await File.ReadAllBytesAsync(eventsFile);
            Console.WriteLine("events: served " + eventsFile + " (" + bytes.Length + " bytes)");
            await WriteJsonAsync(ctx, 200, bytes);
        }

        // ---- POST /results/{**rest} ---------------------------------------------------------------

        private static async Task HandleResultsAsync(HttpContext ctx)
        {
            string path = ctx.Request.Path.Value + ctx.Request.QueryString.Value;
            string body = await ReadBodyAsync(ctx.Request);

            try
            {
                using (JsonDocument.Parse(body)) { }
            }
            catch (JsonException)
            {
                Console.WriteLine("results: " + path + ": refused, body is not JSON (" + body.Length + " chars)");
                await WriteTextAsync(ctx, 400, "The body must be JSON.");
                return;
            }

            string session = Guid.NewGuid().ToString();
            ctx.Request.Cookies.TryGetValue("session", out string receivedSession);
            lock (Gate) _uploads.Add(new ResultsUpload(path, body, session, receivedSession));
            Console.WriteLine("results: " + path + ": " + body.Length + " chars of JSON, session " + session
                + (receivedSession != null ? " (client sent session " + receivedSession + ")" : ""));

            ctx.Response.Headers.Append("Set-Cookie", "session=" + session + "; Path=/");
            await WriteJsonAsync(ctx, 200, JsonSerializer.SerializeToUtf8Bytes(
                new Dictionary<string, string> { { "status", "ok" }, { "session", session } }));
        }

        // ---- helpers ------------------------------------------------------------------------------

        private static async Task<string> ReadBodyAsync(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body, new UTF8Encoding(false)))
                return await reader.ReadToEndAsync();
        }

        private static Task WriteTextAsync(HttpContext ctx, int status, string text)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/plain; charset=utf-8";
            return ctx.Response.WriteAsync(text + "\n");
        }

        private static Task WriteJsonAsync(HttpContext ctx, int status, byte[] json)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength = json.Length;
            return ctx.Response.Body.WriteAsync(json, 0, json.Length);
        }
    }
}
