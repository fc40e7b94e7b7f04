// Stand-in for the Raygun4Xamarin.Forms crash-reporting service: nothing is sent anywhere; what
// it would report (start-up, settings, unhandled exceptions) is written to the console.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Raygun4Xamarin.Forms
{
    public class RaygunSettings
    {
        public RaygunSettings(string apiKey) => ApiKey = apiKey;

        public string ApiKey { get; }

        public string ApplicationVersion { get; set; }
    }

    public class RaygunClient
    {
        readonly RaygunSettings settings;

        RaygunClient(RaygunSettings settings) => this.settings = settings;

        public static RaygunClient Current { get; private set; }

        public static void Init(RaygunSettings settings)
        {
            Current = new RaygunClient(settings);
            Console.WriteLine($"[raygun] init, key {settings.ApiKey}, version {settings.ApplicationVersion}");
        }

        public List<string> Tags { get; set; } = new List<string>();

        bool crashReporting;
        static bool hooked;

        public void EnableCrashReporting()
        {
            crashReporting = true;
            // Hooked once per process; the client current at the time of the crash reports it.
            if (!hooked)
            {
                hooked = true;
                AppDomain.CurrentDomain.UnhandledException += (s, e) => Current?.Report(e.ExceptionObject as Exception);
                TaskScheduler.UnobservedTaskException += (s, e) => Current?.Report(e.Exception);
            }
            Console.WriteLine("[raygun] crash reporting on");
        }

        /// <summary>
        /// In this stub it only prints a line, while the real client starts recording user sessions
        /// and screen timings to send to Raygun.
        /// </summary>
        public void EnableRealUserMonitoring() => Console.WriteLine("[raygun] real user monitoring on");

        public void EnableNetworkPerformanceMonitoring() => Console.WriteLine("[raygun] network performance monitoring on");

        void Report(Exception exception)
        {
            if (crashReporting)
                Console.WriteLine($"[raygun] crash report (version {settings.ApplicationVersion}, tags {string.Join(",", Tags ?? new List<string>())}): {exception}");
        }
    }
}

namespace Raygun4Xamarin.Forms.Android
{
    public static class RaygunPlatform
    {
        public static void Configure(global::Android.App.Activity activity)
        {
            Console.WriteLine("[raygun] configured for " + activity?.GetType().Name);
        }
    }
}
