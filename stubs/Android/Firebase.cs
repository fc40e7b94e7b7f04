// Stands in for Google Play services (Android.Gms.Common, Android.Gms.Tasks) and Firebase Cloud
// Messaging (Firebase.Messaging): Play services are present, and the device has a messaging token,
// made once and kept in the phone's data folder until a new one is handed out (OnNewToken).
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    /// <summary>A pending result; success listeners are called on the main thread once it is there.</summary>
    public class Task : Java.Lang.Object
    {
        readonly List<IOnSuccessListener> listeners = new List<IOnSuccessListener>();
        Java.Lang.Object result;
        bool complete;

        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            lock (listeners)
            {
                if (!complete) { listeners.Add(listener); return this; }
            }
            MainQueue.Later(() => listener.OnSuccess(result));
            return this;
        }

        internal void SetResult(Java.Lang.Object value)
        {
            IOnSuccessListener[] waiting;
            lock (listeners)
            {
                result = value;
                complete = true;
                waiting = listeners.ToArray();
                listeners.Clear();
            }
            foreach (var listener in waiting) MainQueue.Later(() => listener.OnSuccess(value));
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        static string TokenFile => Path.Combine(Xamarin.Forms.Platform.Android.PhoneStorage.Root, "fcm_token");

        /// <summary>The device's token, as the phone knows it now; set when a new one is handed out.</summary>
        public static string Token
        {
            get
            {
                if (File.Exists(TokenFile)) return File.ReadAllText(TokenFile);
                Token = "fcm-" + Guid.NewGuid().ToString("N");
                return File.ReadAllText(TokenFile);
            }
            set
            {
                Directory.CreateDirectory(Path.GetDirectoryName(TokenFile));
                File.WriteAllText(TokenFile, value);
            }
        }

        /// <summary>Completes in the background with the token (a Java string).</summary>
        public Android.Gms.Tasks.Task GetToken()
        {
            var task = new Android.Gms.Tasks.Task();
            System.Threading.Tasks.Task.Run(() => task.SetResult(new Java.Lang.String(Token)));
            return task;
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = new Dictionary<string, string>(data); }
        public IDictionary<string, string> Data { get; }
    }
}
