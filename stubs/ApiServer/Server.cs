// Stands in for the app's mobile API server (not available here): an ASP.NET Core minimal API on
// loopback that answers every call of the app's ApiClient from the state in memory.
//   dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080 [--seed path/to/seed.json]
// Texts, e-mails and pushes it would send are written to the console instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RalviRix.Mobile.Models;

namespace ApiServer
{
    /// <summary>Login paths ignore any bearer token; Anyone answers anonymous callers too.</summary>
    public enum Access { Login, Anyone, Member }

    public class Call
    {
        public HttpContext Http;
        public State S;
        public Member Me;
        public string Body;
        public IFormCollection Form;
        public T Read<T>() where T : new() => JsonConvert.DeserializeObject<T>(Body ?? "") ?? new T();
        public int Id(string name) => int.Parse((string)Http.Request.RouteValues[name]);
        public int? OptionalId(string name) => int.TryParse(Http.Request.RouteValues[name] as string, out var v) ? v : null;
        public string Field(string name) => Form == null ? null : (string)Form[name];
        public string Query(string name) => Http.Request.Query[name].FirstOrDefault();
        public int? QueryInt(string name) => int.TryParse(Query(name), out var v) ? v : null;
    }

    public static class Server
    {
        /// <summary>The last text, e-mail or push this server "sent" to a phone number, address or device, as its console shows it.</summary>
        public static string LastMessageTo(WebApplication server, string recipient)
        {
            var state = server.Services.GetRequiredService<State>();
            lock (state)
                return state.Sent.TryGetValue(recipient, out var text) ? text : null;
        }

        public static async Task Main(string[] args) => await Build(args, null).RunAsync();

        /// <summary>Starts a server with fresh state on url (e.g. http://127.0.0.1:5081); stop it with StopAsync.</summary>
        public static async Task<WebApplication> StartAsync(string url, string seedPath = null)
        {
            var app = Build(new[] { "--urls", url }, seedPath);
            await app.StartAsync();
            return app;
        }

        static WebApplication Build(string[] args, string seedPath)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var url = builder.Configuration["urls"]?.Split(';')[0] ?? "http://127.0.0.1:5080";
            builder.WebHost.UseUrls(url);
            var state = State.Load(seedPath ?? builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"), url.TrimEnd('/') + "/");
            builder.Services.AddSingleton(state);
            var app = builder.Build();
            app.MapGet("/media/{name}", (string name) =>
            {
                lock (state)
                    return state.Media.FirstOrDefault(m => m.Name == name) is { } m ? Results.Bytes(m.Bytes, m.ContentType) : Results.NotFound();
            });
            app.MapGet("/share/{kind}/{id:int}", (string kind, int id) =>
            {
                lock (state)
                {
                    var (title, text) = kind == "stories"
                        ? state.Stories.FirstOrDefault(x => x.StoryID == id) is { } story ? (story.Title, story.Message) : default
                        : state.Opp(id) is { } o ? (o.Name, o.Description) : default;
                    return title == null ? Results.NotFound() : Results.Content(
                        $"<html><body><h1>{WebUtility.HtmlEncode(title)}</h1><p>{WebUtility.HtmlEncode(text)}</p></body></html>", "text/html");
                }
            });
            AccountApi.Map(app, state);
            OpportunityApi.Map(app, state);
            SocialApi.Map(app, state);
            Console.WriteLine($"ApiServer (stand-in for the app's mobile API) on {state.BaseUrl}");
            return app;
        }

        /// <summary>
        /// Maps one endpoint. The handler runs under the state's lock and returns an IResult, a DTO
        /// (sent as Newtonsoft JSON, 200) or null (404). An unknown bearer token gets 401 except on
        /// login paths, which never answer 401.
        /// </summary>
        public static void On(WebApplication app, State s, string method, string pattern, Access access, Func<Call, object> handler)
        {
            app.MapMethods(pattern, new[] { method }, async (HttpContext http) =>
            {
                var call = new Call { Http = http, S = s };
                var auth = http.Request.Headers.Authorization.ToString();
                if (access != Access.Login && auth.StartsWith("Bearer "))
                {
                    lock (s)
                        call.Me = s.Tokens.TryGetValue(auth.Substring(7), out var id) ? s.Member(id) : null;
                    if (call.Me == null)
                        return Results.Text("The sign-in has expired. Please sign in again.", statusCode: 401);
                }
                if (access == Access.Member && call.Me == null)
                    return Results.Text("Please sign in.", statusCode: 401);
                if (http.Request.HasFormContentType)
                    call.Form = await http.Request.ReadFormAsync();
                else
                    call.Body = await new StreamReader(http.Request.Body).ReadToEndAsync();
                object result;
                try
                {
                    lock (s)
                        result = handler(call);
                }
                catch (Exception e) when (e is JsonException || e is FormatException)
                {
                    result = Fail(400, "The request is not valid: " + e.Message);
                }
                return result as IResult ?? (result == null ? Fail(404, "Not found.")
                    : Results.Content(JsonConvert.SerializeObject(result), "application/json"));
            });
        }

        public static IResult Fail(int status, string message) => Results.Text(message, statusCode: status);
        public static IResult Json(object value, int status) => Results.Content(JsonConvert.SerializeObject(value), "application/json", null, status);
        public static SimpleApiResultDTO Result(bool ok, string error = null) => new SimpleApiResultDTO { IsSuccess = ok, ErrorMessage = error };

        public static PagedListResult<T> Page<T>(IEnumerable<T> all, int? page, int? pageSize)
        {
            var list = all.ToList();
            int number = Math.Max(1, page ?? 1), size = Math.Clamp(pageSize ?? 10, 1, 100);
            return new PagedListResult<T>
            {
                PageInfo = new RalviRix.Interfaces.PageModel { TotalRecords = list.Count, Page = number, PageSize = size },
                Results = list.Skip((number - 1) * size).Take(size).ToList()
            };
        }
    }
}
