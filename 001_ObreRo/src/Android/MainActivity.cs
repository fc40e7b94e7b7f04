/*
 * Android entry point that hosts the Xamarin.Forms app and connects it to push notifications. The
 * application class only runs the base startup. On its first OnCreate the activity sets up the
 * media, popup, Essentials, Forms, image-loading, material and maps libraries, and gives the image
 * loader a gzip-enabled HTTP client. It then asks Firebase for a push token, loads App and handles
 * any notification extras on the launch intent. Later intents for the single-top activity arrive
 * through OnNewIntent and go through the same notification handling. Permission results, activity
 * results and back presses are passed on to the libraries that expect them.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Gms.Common;
using Android.Gms.Tasks;
using Android.Runtime;
using AndroidX.Work;
using AiForms.Layouts;
using FFImageLoading.Config;
using FFImageLoading.Forms.Platform;
using Firebase.Messaging;
using RedCorners.Forms.GoogleMaps;
using ObreRo.Android.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Result = Android.App.Result;
using Console = System.Console;
using Xamarin.Android.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using ObreRo.Models;
using RalviRix.Interfaces;
using ObreRo.Interfaces;
using RalviRix.Mobile.Models.Services.Implementations;

namespace ObreRo.Android
{
    /// <summary>
    /// Debuggable is fixed to false and the label and icon are set here for the whole application;
    /// the class adds nothing beyond the base startup.
    /// </summary>
    [Application(Debuggable = false, Label = "Unleashed", Icon = "@mipmap/icon_Unleashed")]
    public class MyApplication : global::Android.App.Application
    {
        /// <summary>
        /// The Android runtime uses this (IntPtr, JniHandleOwnership) constructor to create the
        /// managed wrapper for the Java-side application object.
        /// </summary>
        public MyApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
        }

    }

    /// <summary>
    /// SingleTop sends a new intent for the activity already on top to OnNewIntent instead of
    /// creating a second instance. Listing ScreenSize and Orientation in ConfigurationChanges keeps
    /// those changes from recreating the activity.
    /// </summary>
    [Activity(Label = "Unleashed", Icon = "@mipmap/icon_Unleashed", Theme = "@style/MainTheme", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop)]
    public class MainActivity : FormsAppCompatActivity, global::Android.Gms.Tasks.IOnSuccessListener
    {
        /// <summary>
        /// Set only inside OnCreate, and also serves as the guard that keeps the setup block from
        /// running twice on the same object.
        /// </summary>
        public static MainActivity Instance
        {
            get; private set;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Both layout resources must be set before base.OnCreate, which inflates the tab and
            // toolbar views.
            TabLayoutResource = Resource.Layout.tabs;
            ToolbarResource = Resource.Layout.toolbar;

            // Lets us switch between Light and Dark Mode
            AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode = AndroidX.AppCompat.App.AppCompatDelegate.ModeNightNo;

            base.OnCreate(savedInstanceState);

            // OnCreate gets called twice but the first time uses a different context
            // We only want to init once.
            if (this != Instance)
            {
                // Instance is assigned before any setup, so a repeated OnCreate on this same
                // object skips the whole block.
                Instance = this;
                NativeMedia.Platform.Init(this, savedInstanceState);
                Rg.Plugins.Popup.Popup.Init(this);
                Xamarin.Essentials.Platform.Init(this, savedInstanceState);
                // Platform libraries are set up before and around Forms.Init, and all of it must
                // finish before LoadApplication creates the first pages.
                Forms.Init(this, savedInstanceState);
                // Registers the cached-image renderer and its image view handler so pages can use
                // cached images once App is loaded.
                CachedImageRenderer.Init(true);
                CachedImageRenderer.InitImageViewHandler();

                // The 5-minute connect timeout matches the 300-second header and read timeouts
                // given to the image loader below.
                var httpClientHandler = new AndroidClientHandler()
                {
                    ConnectTimeout = TimeSpan.FromMinutes(5),
                };
                // The handler decompresses gzip and deflate bodies itself, while the
                // Accept-Encoding header sent with each request names only gzip.
                httpClientHandler.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;

                var httpClient = new HttpClient(httpClientHandler);
                httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));

                // This client is used only by the image loader. Downloaded images stay on disk for
                // 60 days whatever the server's cache headers say, because reading the duration
                // from headers is switched off.
                FFImageLoading.ImageService.Instance.Initialize(new Configuration()
                {
                    HttpClient = httpClient,
                    HttpHeadersTimeout = 300,
                    HttpReadTimeout = 300,
                    DiskCacheDuration = TimeSpan.FromDays(60),
                    TryToReadDiskCacheDurationFromHttpHeaders = false,
                    ExecuteCallbacksOnUIThread = true
                });

                Xamarin.Forms.FormsMaterial.Init(this, savedInstanceState);
                RedCorners.Forms.GoogleMapsSystem.Init(this, savedInstanceState);

                // A token is requested only when a push service implementation is registered and
                // Google Play services reports Success; the token arrives later in OnSuccess,
                // because this activity is the listener.
                if (DependencyService.Get<IPushNotificationService>() != null && NotificationsSupported)
                {
                    FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(this);
                }


                // App is loaded before the intent is handled, so the notification event has
                // subscribers when the queued main-thread work runs.
                LoadApplication(new App());
                ProcessNotificationActions(this.Intent);

                // Runs on each first-time setup; creating a channel whose ID already exists does
                // not add a second channel.
                CreateNotificationChannel();
            }

        }

        protected override void OnStart()
        {
            base.OnStart();
            // POST_NOTIFICATIONS needs a runtime request only from API 33 (Tiramisu), so older
            // versions skip it. OnStart runs each time the activity becomes visible, so the
            // request repeats until it is granted.
            string[] PERMISSIONS = {
             global::Android.Manifest.Permission.PostNotifications
             };
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                if (CheckSelfPermission(global::Android.Manifest.Permission.PostNotifications) != Permission.Granted)
                {
                    RequestPermissions(PERMISSIONS, 0);
                }
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Handles the extras of a tapped notification when the activity is already running.
            ProcessNotificationActions(intent);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Essentials needs these results for its own permission requests; the base class
            // receives them as well.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Callback for the GetToken task. The Java result object is turned into the token string
        /// with ToString.
        /// </summary>
        public void OnSuccess(Java.Lang.Object result)
        {
            var service = DependencyService.Get<IPushNotificationService>();
            if (service != null)
            {
                service.Token = result.ToString();
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // NativeMedia is checked first, then Facebook's request codes. The base class always
            // gets the result as well.
            if (NativeMedia.Platform.CheckCanProcessResult(requestCode, resultCode, data))
            {
                NativeMedia.Platform.OnActivityResult(requestCode, resultCode, data);
            }
            else if (Xamarin.Facebook.FacebookSdk.IsFacebookRequestCode(requestCode))
            {
                FacebookAndroid.Instance.OnActivityResult(requestCode, (int)resultCode, data);
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// base.OnBackPressed is passed as the fallback that the popup library calls when no popup
        /// takes the press.
        /// </summary>
        public override void OnBackPressed()
        {
            // Handle the popup's back button
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }

        /// <summary>
        /// Reads four string extras. A positive opportunityId takes precedence; otherwise a
        /// positive storyId is used. Example: opportunityId "0" and storyId "12" fire a story event
        /// with StoryId 12, while two missing ids fire nothing. ShowToast is false in both cases.
        /// Enum.TryParse fails on a null type, so an ordinary launch intent without extras does
        /// nothing.
        /// </summary>
        private void ProcessNotificationActions(Intent intent)
        {
            try
            {
                // Always process on the main thread to safely use MessagingCenter
                Device.BeginInvokeOnMainThread(() =>
                {
                    var opportunityId = intent.GetStringExtra("opportunityId");
                    var opportunityName = intent.GetStringExtra("opportunityName");
                    var storyId = intent.GetStringExtra("storyId");
                    var notificationType = intent.GetStringExtra("notificationType");
                    Console.WriteLine("Debug-- ProcessNotificationActions " + notificationType + " " + opportunityId + " " + storyId);
                    // Enum.TryParse accepts member names and also numeric strings.
                    if (Enum.TryParse(notificationType, out PushNotificationType pushNotificationType))
                    {
                        var pushService = DependencyService.Get<IPushNotificationService>();
                        if (int.TryParse(opportunityId, out int id) && id > 0)
                        {
                            pushService.FireNotificationReceived(new PushNotificationModel
                            {
                                OpportunityId = id,
                                OpportunityName = opportunityName,
                                PushNotificationType = pushNotificationType,
                                ShowToast = false
                            });
                        }
                        else if (int.TryParse(storyId, out int sid))
                        {
                            if (sid > 0)
                            {
                                pushService.FireNotificationReceived(new PushNotificationModel
                                {
                                    StoryId = sid,
                                    PushNotificationType = pushNotificationType,
                                    ShowToast = false
                                });
                            }
                        }

                    }
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Checked again on every read; any result other than Success, such as missing or outdated
        /// Play services, stops the token request.
        /// </summary>
        public bool NotificationsSupported
        {
            get => GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this) == ConnectionResult.Success;
        }

        private void CreateNotificationChannel()
        {
            if (global::Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            // The ID can be any value, but should be unique within your app.
            var channel = new NotificationChannel(
                GetString(Resource.String.default_notification_channel_id),
                "Unleashed",
                NotificationImportance.Default)
            {
                Description = ("Unleashed notifications appear in this channel")
            };

            // The channel's ID comes from the string resource default_notification_channel_id.
            var notificationManager = (NotificationManager)GetSystemService(global::Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
