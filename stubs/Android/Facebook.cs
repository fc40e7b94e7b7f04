// Stands in for the Facebook SDK (Xamarin.Facebook, Xamarin.Facebook.Login), a sign-in service: no
// Facebook here, so a log-in is answered as cancelled by the user, and log-out clears the current
// access token and profile.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Org.Json;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Facebook
{
    public class FacebookActivity : Activity { }
    public class CustomTabActivity : Activity { }

    public static class FacebookSdk
    {
        const int RequestCodeOffset = 0xface;
        public static bool IsFacebookRequestCode(int requestCode) => requestCode >= RequestCodeOffset && requestCode < RequestCodeOffset + 100;
    }

    public class FacebookException : Exception
    {
        public FacebookException(string message) : base(message) { }
    }

    public interface IFacebookCallback
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();

        sealed class CallbackManager : Java.Lang.Object, ICallbackManager
        {
            /// <summary>No Facebook activity runs here, so no result is ever Facebook's to take.</summary>
            public bool OnActivityResult(int requestCode, int resultCode, Intent data) => false;
        }
    }

    public class AccessToken : Java.Lang.Object
    {
        public AccessToken(string token, string userId) { Token = token; UserId = userId; }
        public static AccessToken CurrentAccessToken { get; set; }
        public string Token { get; }
        public string UserId { get; }
    }

    public class Profile : Java.Lang.Object
    {
        static Profile current;

        public Profile(string id, string firstName, string lastName, string name) { Id = id; FirstName = firstName; LastName = lastName; Name = name; }
        public string Id { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string Name { get; }

        /// <summary>Setting it tells the tracking ProfileTrackers.</summary>
        public static Profile CurrentProfile
        {
            get => current;
            set
            {
                var old = current;
                current = value;
                // Trackers hear every set, even of the same profile again, while the Facebook SDK
                // tells them only when the profile changes.
                ProfileTracker.Changed(old, value);
            }
        }
    }

    public abstract class ProfileTracker : Java.Lang.Object
    {
        static readonly List<ProfileTracker> tracking = new List<ProfileTracker>();

        /// <summary>
        /// Tracking starts only here, while the SDK's ProfileTracker constructor already starts
        /// tracking.
        /// </summary>
        public void StartTracking() { lock (tracking) if (!tracking.Contains(this)) tracking.Add(this); }
        public void StopTracking() { lock (tracking) tracking.Remove(this); }
        protected abstract void OnCurrentProfileChanged(Profile oldProfile, Profile currentProfile);

        internal static void Changed(Profile oldProfile, Profile currentProfile)
        {
            ProfileTracker[] all;
            lock (tracking) all = tracking.ToArray();
            foreach (var tracker in all) tracker.OnCurrentProfileChanged(oldProfile, currentProfile);
        }
    }

    public class GraphResponse : Java.Lang.Object
    {
        readonly string text;
        internal GraphResponse(string text) { this.text = text; }
        public override string ToString() => text;
    }

    /// <summary>The "me" request answers from the current profile, with the fields asked for.</summary>
    public class GraphRequest : Java.Lang.Object
    {
        readonly IGraphJSONObjectCallback callback;
        GraphRequest(IGraphJSONObjectCallback callback) { this.callback = callback; }

        public Bundle Parameters { get; set; }

        /// <summary>
        /// accessToken is ignored, while the SDK sends it with the Graph API request.
        /// </summary>
        public static GraphRequest NewMeRequest(AccessToken accessToken, IGraphJSONObjectCallback callback) => new GraphRequest(callback);

        public void ExecuteAsync()
        {
            var p = Profile.CurrentProfile;
            var all = new Dictionary<string, string> { ["id"] = p?.Id, ["first_name"] = p?.FirstName, ["last_name"] = p?.LastName, ["name"] = p?.Name };
            var fields = Parameters?.GetString("fields")?.Split(',') ?? all.Keys.ToArray();
            var json = System.Text.Json.JsonSerializer.Serialize(all.Where(kv => fields.Contains(kv.Key) && kv.Value != null).ToDictionary(kv => kv.Key, kv => kv.Value));
            MainQueue.Later(() => callback.OnCompleted(new JSONObject(json), new GraphResponse("{Response: responseCode: 200, graphObject: " + json + "}")));
        }

        public interface IGraphJSONObjectCallback
        {
            void OnCompleted(JSONObject jsonObject, GraphResponse response);
        }
    }
}

namespace Xamarin.Facebook.Login
{
    public class LoginResult : Java.Lang.Object
    {
        public LoginResult(AccessToken accessToken) { AccessToken = accessToken; }
        public AccessToken AccessToken { get; }
    }

    public class LoginManager : Java.Lang.Object
    {
        IFacebookCallback callback;

        public static LoginManager Instance { get; } = new LoginManager();

        /// <summary>
        /// callbackManager is ignored, while the SDK ties the callback to that manager, whose
        /// OnActivityResult delivers login results.
        /// </summary>
        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) => this.callback = callback;

        /// <summary>There is no Facebook to sign in with: the registered callback hears OnCancel.</summary>
        public void LogInWithReadPermissions(Activity activity, IList<string> permissions)
        {
            Console.WriteLine("[phone] facebook login " + string.Join(",", permissions) + ": cancelled");
            var registered = callback;
            if (registered != null) MainQueue.Later(registered.OnCancel);
        }

        public void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Profile.CurrentProfile = null;
        }
    }
}
