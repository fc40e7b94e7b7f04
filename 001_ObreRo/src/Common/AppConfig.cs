/*
 * Holds the app's fixed settings as public static fields: the about-page content, the enabled
 * tabs, the shadow look and the font names. The fields are not readonly, so any code can reassign
 * them, and XAML reads whatever value is current when it loads.
 */
using System.Collections.Generic;
using OneAtATime.Common.Enums;
using Xamarin.Forms;

namespace OneAtATime.Common
{
    /// <summary>
    /// Per-app settings of this build; XAML reads them through x:Static.
    /// </summary>
    public static class AppConfig
    {
        public static string AboutUrl = "https://www.unleashed.example/about";
        public static string AboutText = "<p><b>Unleashed</b> connects you with opportunities to serve in your community.</p>";
        public static string AboutVideoUrl = "https://www.unleashed.example/about/video";

        /// <summary>
        /// Lists all eight AppTab members, so as written no tab is left out.
        /// </summary>
        public static IReadOnlyList<AppTab> EnabledTabs = new[]
        {
            AppTab.Home, AppTab.Serve, AppTab.Categories, AppTab.Stories, AppTab.Profile, AppTab.Lifeplan, AppTab.About, AppTab.MemberInfo
        };

        /// <summary>
        /// Black at alpha 0.25, on the 0 to 1 scale of Color.FromRgba's double overload.
        /// </summary>
        public static Color ShadowColor = Color.FromRgba(0, 0, 0, 0.25);
        public static float Frame2ShadowRadius = 6;

        public static string RegularFont = "OpenSans-Regular";
        public static string SemiBoldFont = "OpenSans-SemiBold";
        public static string BoldFont = "OpenSans-Bold";
    }
}
