/*
 * Central constants and computed settings: the API address and organization chosen by the server
 * flag in Settings, display date and time formats, fonts and shadow values taken from AppConfig,
 * and the key names for push notification data.
 */
using OneAtATime.Common;
using Xamarin.Forms;

namespace ObreRo
{
    public static class Vars
    {
        public const string GoogleMapsKey = "YOUR_GOOGLE_MAPS_API_KEY";

        public const string QAApiUrl = "https://mobileapi.qa.example/";
        public const string QAOrganization = "YOUR_QA_ORGANIZATION_ID";

        public const string ProductionApiUrl = "https://mobileapi.prod.example/";
        public const string ProductionOrganization = "YOUR_PRODUCTION_ORGANIZATION_ID";

        public static string AboutUrl => AppConfig.AboutUrl;
        public const string DateStringFormat = "MM / dd / yyyy";
        public const string LongDateStringFormat = "ddd, MMM d, yyyy";
        public const string LongDateTimeStringFormat = "ddd, MMM d, yyyy h:mm tt";
        public const string TimeStringFormat = "h:mm tt";

        public const string AppShortName = "Unleashed";

        public const string RaygunKey = "YOUR_RAYGUN_API_KEY";

        public const uint AnimationDuration = 100;

        /// <summary>
        /// Defaults to production while settings have not been loaded.
        /// </summary>
        public static bool UseProductionServer => Settings.Instance?.UseProductionServer ?? true;

        /// <summary>
        /// Read when the client is built, so a server change needs a restart to take effect.
        /// OBRERO_API_URL, when set, points the app at another server (e.g. the local stand-in).
        /// </summary>
        public static string ApiUrl => System.Environment.GetEnvironmentVariable("OBRERO_API_URL") ?? (UseProductionServer ? ProductionApiUrl : QAApiUrl);

        /// <summary>
        /// Follows the same flag but not the environment override, so pointing ApiUrl elsewhere
        /// keeps the organization of the selected server.
        /// </summary>
        public static string Organization => UseProductionServer ? ProductionOrganization : QAOrganization;

        public static Color ShadowColor => AppConfig.ShadowColor;

        public static float Frame2ShadowRadius => AppConfig.Frame2ShadowRadius;

        /// <summary>
        /// Unlike the expression-bodied members above, these three font names are read from
        /// AppConfig once, when Vars is first used.
        /// </summary>
        public static string RegularFont { get; } = AppConfig.RegularFont;

        public static string SemiBoldFont { get; } = AppConfig.SemiBoldFont;

        public static string BoldFont { get; } = AppConfig.BoldFont;

        /// <summary>
        /// String keys naming the fields of push notification data.
        /// </summary>
        public const string PushNotificationOpportunityId = "opportunityId";
        public const string PushNotificationOpportunityName = "opportunityName";
        public const string PushNotificationStoryId = "storyId";
        public const string PushNotificationType = "notificationType";

        #region SettingsVars
        public static string AppleSignInWebAuthUrl => UseProductionServer ? null : null;

        public static string AppleSignInWebCallbackUriScheme => null;
        #endregion
    }
}
