// Stands in for Android.App: the Application and Activity the system creates and drives through
// their lifecycle (here the phone calls the Perform* entry points), the manifest attributes the
// phone reads to find them, activity results and the notification manager.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    public class Application : Context
    {
        static Context current;

        public Application() { current = this; }
        public Application(IntPtr handle, Runtime.JniHandleOwnership transfer) : this() { }

        /// <summary>The app's context: the Application the system created, once there is one.</summary>
        public static Context Context => current ??= new Context();

        public virtual void OnCreate() { }
    }

    public class Service : Context { }

    public class Activity : Context
    {
        public Intent Intent { get; set; }
        public bool IsStopped { get; private set; } = true;
        public bool IsFinishing { get; private set; }

        /// <summary>
        /// The lifecycle bases from OnCreate to OnDestroy are empty here; on Android an override
        /// must call its base or the system throws SuperNotCalledException, which this stub never
        /// checks.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Runtime.GeneratedEnum] Permission[] grantResults) { }

        /// <summary>Without anything else to go back to, back finishes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            MainQueue.Later(() =>
            {
                PerformStop();
                OnDestroy();
                Console.WriteLine("[phone] the app closed (its activity finished)");
            });
        }

        public bool MoveTaskToBack(bool nonRoot)
        {
            MainQueue.Later(() =>
            {
                PerformStop();
                Console.WriteLine("[phone] home screen (the app went to the background)");
            });
            return true;
        }

        /// <summary>The answer comes later through OnRequestPermissionsResult; the user grants them.</summary>
        public void RequestPermissions(string[] permissions, int requestCode) => MainQueue.Later(() =>
        {
            Console.WriteLine("[phone] permission asked and granted: " + string.Join(", ", permissions));
            OnRequestPermissionsResult(requestCode, permissions, Grant(permissions));
        });

        // What the system does to the activity (the phone calls these).
        public void PerformLaunch(Intent intent)
        {
            Intent = intent;
            OnCreate(null);
            PerformRestart(first: true);
        }

        public void PerformStop()
        {
            if (IsStopped) return;
            OnPause();
            OnStop();
            IsStopped = true;
        }

        public void PerformRestart() => PerformRestart(first: false);

        void PerformRestart(bool first)
        {
            if (!IsStopped || IsFinishing) return;
            IsStopped = false;
            if (!first) OnRestart();
            OnStart();
            OnResume();
        }

        /// <summary>A SingleTop activity gets a new intent: paused around it, or brought back when stopped.</summary>
        public void PerformNewIntent(Intent intent)
        {
            if (IsStopped) { OnNewIntent(intent); PerformRestart(); return; }
            OnPause();
            OnNewIntent(intent);
            OnResume();
        }

        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>
    /// Android also defines Unspecified (-1000) and Max (5); this stub has only these five values.
    /// </summary>
    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        readonly List<NotificationChannel> channels = new List<NotificationChannel>();

        public IList<NotificationChannel> NotificationChannels { get { lock (channels) return channels.ToList(); } }

        /// <summary>Creating a channel that exists again keeps one channel with that id.</summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
            {
                // This stub replaces the stored channel wholesale, importance included, and moves
                // it to the end of the list; Android keeps an existing channel, updates only its
                // name and description, and lowers its importance only when the user has not
                // changed the channel's settings.
                channels.RemoveAll(c => c.Id == channel.Id);
                channels.Add(channel);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public string Name { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string[] DataSchemes { get; set; }
    }
}
