/*
 * Wraps the Facebook Android SDK login behind one shared instance. The constructor registers the
 * instance as the login callback. Login starts a read-permission login from the main activity, and
 * the activity result must be passed to OnActivityResult before the SDK calls OnSuccess, OnCancel
 * or OnError. OnSuccess keeps the access token and sends a Graph "me" request, whose JSON reaches
 * OnCompleted. OnCompleted turns it into a FacebookAccount carrying that token and raises
 * OnSignIn. Cancellation, errors and an empty profile raise OnFail with a message.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using OneAtATime.Common;
using Org.Json;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;

namespace ObreRo.Android.Services
{
    public class FacebookAndroid : Java.Lang.Object, IFacebookCallback, GraphRequest.IGraphJSONObjectCallback
    {
        /// <summary>
        /// Created during class initialization, so the callback registration in the constructor
        /// happens on first use of Instance.
        /// </summary>
        public static FacebookAndroid Instance { get; private set; } = new FacebookAndroid();
        private ICallbackManager mCallbackManager;
        private MyProfileTracker mProfileTracker;
        /// <summary>
        /// Set in OnSuccess and copied into the account in ToMeta, so it holds the token of the
        /// latest successful login.
        /// </summary>
        private string accessTokenString;

        public delegate void SignInDelegate(FacebookAccount account);
        public delegate void VoidDelegate(string message);

        public event SignInDelegate OnSignIn;
        public event VoidDelegate  OnFail;

        /// <summary>
        /// CallerMemberName fills m with the calling member, so the call in OnCancel logs
        /// "[OnCancel] Cancelled".
        /// </summary>
        public void Log(string s, [System.Runtime.CompilerServices.CallerMemberName] string m = null)
        {
            RedCorners.Forms.Systems.LogSystem.Instance.Log("[" + m + "] " + s);
        }

        public FacebookAndroid()
        {
            Setup();
        }

        [Obsolete]
        private void Setup()
        {

            Profile currentProfile = null;
            // Both branches give null, so the profile tracker is never set up here; the callback
            // manager is, so login results reach OnSuccess, OnCancel and OnError.
            currentProfile = Vars.UseProductionServer? null: null;
            if(currentProfile!=null)
            {
                mProfileTracker = new MyProfileTracker();
                mProfileTracker.StartTracking();
                mProfileTracker.mOnprofileChanged += mProfileTracker_mOnprofileChanged;
                if (AccessToken.CurrentAccessToken != null && Profile.CurrentProfile!= null)
                {
                    Log("You are logged in!");
                }
            }
            mCallbackManager = CallbackManagerFactory.Create();
            LoginManager.Instance.RegisterCallback(mCallbackManager, this);
        }

        public void OnCancel()
        {
            Log("Cancelled");
            OnFail?.Invoke("User cancelled the Facebook authentication");
        }

        public void OnError(FacebookException p0)
        {
            Log("Error");
            OnFail?.Invoke(p0.Message);
        }

        /// <summary>
        /// The response comes back to OnCompleted because this instance is passed as the Graph
        /// callback. Only the listed profile fields are requested.
        /// </summary>
        public void OnSuccess(Java.Lang.Object p0)
        {
            Log(string.Format("Succeeded: {0}", (p0 as LoginResult)));
            var loginResult = (p0 as LoginResult);
            accessTokenString = loginResult.AccessToken.Token;
            Log($"{loginResult.AccessToken.UserId} , {AccessToken.CurrentAccessToken}");
            var request = GraphRequest.NewMeRequest(loginResult.AccessToken, this);
            var parameters = new Bundle();
            parameters.PutString("fields", "id,first_name,last_name,name,email");
            request.Parameters = parameters;
            request.ExecuteAsync();
        }

        private void mProfileTracker_mOnprofileChanged(object sender, OnProfileChangeEventArgs e)
        {
            if (e.mProfile == null)
            {
                Log("Facebook profile is null");
                return;
            }
            Log("Profile Name: " + e.mProfile.Name
           + " Last Name: " + e.mProfile.LastName
           + " ID: " + e.mProfile.Id + " ");
            Log(e.mProfile.Name + " ID: " + e.mProfile.Id);
            
        }

        /// <summary>
        /// Must be called by the activity that receives the login result; without it, none of the
        /// login callbacks run.
        /// </summary>
        public void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            Log("Processing Callback...");
            mCallbackManager.OnActivityResult(requestCode, resultCode, data);
        }

        public void Login()
        {
            // The email field requested in OnSuccess needs the email permission asked for here.
            LoginManager.Instance.LogInWithReadPermissions(MainActivity.Instance, new List<string> { "public_profile", "email" });
        }

        public void Logout()
        {
            // SDK errors are logged instead of thrown to the caller.
            try
            {
                LoginManager.Instance.LogOut();
            }
            catch(Exception e)
            {
                Log(e.ToString());
            }
        }

        public void OnCompleted(JSONObject jobject, GraphResponse response)
        {
            Log($"jsonobject from facebook json Graph is: {jobject} ");
            Log($"GraphResponse from facebook json Graph is: {response} ");
            // A null JSON object means the profile could not be read, so the failure event is
            // raised instead of deserializing.
            if (jobject == null)
            {
                OnFail?.Invoke("Could not read the Facebook profile");
                return;
            }
            OnSignIn?.Invoke(ToMeta(jobject));
        }

        FacebookAccount ToMeta(JSONObject j)
        {
            // Newtonsoft.Json maps the Graph JSON onto FacebookAccount. The token is added
            // afterwards because none of the requested fields hold it.
            var result = JsonConvert.DeserializeObject<FacebookAccount>(j.ToString());
            result.Token = this.accessTokenString;
            return result;
        }
    }

    /// <summary>
    /// Forwards SDK profile changes to mOnprofileChanged when a handler is attached.
    /// </summary>
    public class MyProfileTracker :  ProfileTracker
    {
        public EventHandler<OnProfileChangeEventArgs> mOnprofileChanged;

        protected override void OnCurrentProfileChanged(Profile oldProfile, Profile currentProfile)
        {
            if(mOnprofileChanged != null)
            {
                mOnprofileChanged(this, new OnProfileChangeEventArgs(currentProfile));
            }
        }

       
    }

    /// <summary>
    /// Carries the new profile, which can be null; the handler in FacebookAndroid checks for that.
    /// </summary>
    public class OnProfileChangeEventArgs : EventArgs
    {
        public Profile mProfile;

        public OnProfileChangeEventArgs(Profile profile)
        {
            mProfile = profile;
        }
    }
}
