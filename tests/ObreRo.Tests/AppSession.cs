using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using StandIn;
using Xunit;

namespace ObreRo.Tests
{
    /// <summary>One phone runs in a process at a time (Forms, MessagingCenter and the console are shared).</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class PhoneCollection { public const string Name = "phone"; }

    /// <summary>
    /// The program as start.sh runs it: the API server stand-in on a free loopback port and the app
    /// started on the phone stand-in, pointed at it through OBRERO_API_URL, with its own data folder.
    /// </summary>
    public sealed class AppSession : IAsyncDisposable
    {
        public WebApplication Server { get; set; }
        public Phone Phone { get; private set; }
        public string Url { get; private set; }
        public string Data { get; private set; }
        /// <summary>What the phone printed at start (its log, then the first screen).</summary>
        public string Started { get; private set; }

        /// <param name="data">The phone's data folder; a new one (a fresh install) when null.</param>
        /// <param name="server">A server to reuse (a later start of the same phone); a new one when null.</param>
        public static async Task<AppSession> StartAsync(string data = null, WebApplication server = null, string url = null)
        {
            var session = new AppSession { Server = server, Url = url };
            if (session.Server == null)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                session.Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
                listener.Stop();
                session.Server = await ApiServer.Server.StartAsync(session.Url);
            }
            session.Data = data ?? Directory.CreateTempSubdirectory("obrero-phone").FullName;
            FreshProcess();
            Environment.SetEnvironmentVariable("OBRERO_API_URL", session.Url);
            Environment.SetEnvironmentVariable("PHONE_DATA", session.Data);
            session.Phone = new Phone();
            session.Started = session.Phone.Start() + session.Phone.Run("wait 2500");
            return session;
        }

        /// <summary>
        /// Each start is a new process on a phone: the app's own singletons (settings, data sources,
        /// systems, services) start empty and load from the data folder again, and no popup is open.
        /// </summary>
        static void FreshProcess()
        {
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            foreach (var type in typeof(App).Assembly.GetTypes())
            {
                if (type == typeof(App) || type.Namespace?.StartsWith("ObreRo.Android") != false)
                    continue;
                var instance = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
                if (instance?.PropertyType == type && instance.GetSetMethod(true) != null)
                    instance.SetValue(null, type == typeof(Settings) ? null : Activator.CreateInstance(type, true));
                type.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
            }
        }

        /// <summary>A fresh install, past the welcome page ("Skip for now"), on the main page.</summary>
        public static async Task<AppSession> StartOnMainAsync()
        {
            var session = await StartAsync();
            session.Run("tap \"Skip for now\"");
            return session;
        }

        public string Run(string command) => Phone.Run(command);

        public T OnMain<T>(Func<T> func) => Phone.OnMain(func);

        /// <summary>Signs in through the app's login screen (user name and password tab) as the member would.</summary>
        public string SignIn(string user = "jane", string password = "Volunteer1!")
        {
            OnMain(() =>
            {
                App.Instance.ShowLoginPage();
                return 0;
            });
            OnMain(() =>
            {
                var login = (ViewModels.LoginViewModel)App.Instance.MainPage.Navigation.ModalStack[^1].BindingContext;
                login.Tab = ViewModels.LoginViewModel.Tabs.UserPass;
                login.UserName = user;
                login.Password = password;
                login.LoginCommand.Execute(null);
                return 0;
            });
            return Run("wait 500");
        }

        public async ValueTask DisposeAsync()
        {
            Phone?.Dispose();
            if (Server != null)
            {
                await Server.StopAsync();
                await Server.DisposeAsync();
            }
        }
    }
}
