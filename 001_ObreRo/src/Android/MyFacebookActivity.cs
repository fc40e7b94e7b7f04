/*
 * Registers the Facebook SDK's activities with Android under fixed Java class names. The login
 * activity handles keyboard, orientation and screen size changes itself rather than being
 * restarted.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Facebook;

namespace ObreRo.Android
{
    [Activity(Label = "Unleashed", Name = "OneAtATime.Android.MyFacebookActivity", ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize)]
    public class MyFacebookActivity : FacebookActivity
    {

    }

    /// <summary>
    /// Exported so the browser can hand the login result back: it accepts browsable view intents
    /// whose scheme matches either Facebook login scheme from the string resources.
    /// </summary>
    [Activity(Name = "OneAtATime.Android.MyCustomTabActivity", Exported = true)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataSchemes = new[] { "@string/fb_login_protocol_scheme", "@string/fb_login_protocol_scheme_old" })]
    public class MyCustomTabActivity : CustomTabActivity
    {

    }
}
