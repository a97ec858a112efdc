// Stands in for the shop's web API (which cannot be had): an ASP.NET Core minimal API on
// 127.0.0.1 whose routes do the work on in-memory data seeded from seed.json. Requests and
// answers are JSON written by Newtonsoft.Json, with the data layer's own entity classes.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxtaLia.Api
{
    /// <summary>
    /// Starts the stand-in in the calling process (tests, the host program) or as a program of its
    /// own: `dotnet run --project stubs/Api [port]`.
    /// </summary>
    public static class ApiServer
    {
        // The server the last Start began; Main runs until it is stopped (Ctrl+C or SIGTERM).
        static WebApplication started;

        /// <summary>
        /// Listens on 127.0.0.1 at the port (0: any free one) and returns the base URL once it
        /// listens; the data layer takes it as its service address.
        /// </summary>
        public static async Task<string> Start(int port)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            var app = builder.Build();
            var shop = new Shop(Seed.Load());
            Routes.Map(app, shop);
            await app.StartAsync();
            started = app;
            string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return address.TrimEnd('/') + "/";
        }

        public static async Task Main(string[] args)
        {
            string url = await Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine(url);
            await started.WaitForShutdownAsync();
        }
    }

    /// <summary>
    /// An error answer: the HTTP status and {"ErrorCode", "Message"}.
    /// </summary>
    public class ApiError : Exception
    {
        public int Status { get; }
        public string Code { get; }

        public ApiError(string code, string message, int status = 400) : base(message)
        {
            Code = code;
            Status = status;
        }
    }

    static class Json
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        public static async Task<JToken> Body(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body))
            {
                string text = await reader.ReadToEndAsync();
                return string.IsNullOrWhiteSpace(text) ? JValue.CreateNull() : JToken.Parse(text);
            }
        }

        public static async Task Write(HttpContext context, int status, object value)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(value, settings));
        }

        public static async Task Html(HttpContext context, string html)
        {
            context.Response.ContentType = "text/html";
            await context.Response.WriteAsync(html);
        }
    }
}
