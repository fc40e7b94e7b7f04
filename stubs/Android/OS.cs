// Stands in for Android.OS (Bundle, Build) and the Android root Manifest constants.
using System.Collections.Generic;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        public void PutString(string key, string value) => strings[key] = value;
        /// <summary>
        /// Strings only here; Android's Bundle holds other types too.
        /// </summary>
        public string GetString(string key) => strings.TryGetValue(key, out var v) ? v : null;
    }

    public enum BuildVersionCodes { O = 26, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The phone runs Android 13.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}
