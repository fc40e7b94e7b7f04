/*
 * Checks that a fresh app start shows the start page with a skip option, asks for notification
 * permission, exposes the messaging token and creates one notification channel. It then checks
 * that a later start with the first session's data, server and URL skips that page and shows Home
 * with server content.
 */
using System.Linq;
using System.Threading.Tasks;
using ObreRo.Interfaces;
using Xamarin.Forms;
using Xunit;

namespace ObreRo.Tests
{
    [Collection(PhoneCollection.Name)]
    public class StartTests
    {
        [Fact]
        public async Task FirstStartShowsWelcomeThenLaterStartsShowTheMainPageWithHomeContent()
        {
            string data;
            var server = default(Microsoft.AspNetCore.Builder.WebApplication);
            string url;
            await using (var first = await AppSession.StartAsync())
            {
                Assert.Contains("== AppStartPage", first.Started);
                Assert.Contains("Skip for now", first.Started);
                Assert.Contains("[phone] permission asked and granted: android.permission.POST_NOTIFICATIONS", first.Started);
                Assert.Equal(Firebase.Messaging.FirebaseMessaging.Token, first.OnMain(() => DependencyService.Get<IPushNotificationService>().Token));
                // Single makes the test fail if the app has no notification channels or more than
                // one.
                Assert.Equal("unleashed_notifications", first.OnMain(() =>
                    ((global::Android.App.NotificationManager)ObreRo.Android.MainActivity.Instance.GetSystemService(global::Android.Content.Context.NotificationService)).NotificationChannels.Single().Id));
                (data, server, url) = (first.Data, first.Server, first.Url);
                // The server is kept in the local but cleared from the first session before its
                // block ends, so the second start gets it.
                first.Server = null;
            }
            // Passing the earlier data marks this as a repeat start, not a fresh install.
            await using var second = await AppSession.StartAsync(data, server, url);
            Assert.DoesNotContain("AppStartPage", second.Started);
            var home = second.Run("screen");
            Assert.Contains("Home", home);
            Assert.Contains("Two tons of food sorted", home); // a recent story from the server
        }
    }
}
