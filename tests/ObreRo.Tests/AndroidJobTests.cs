/*
 * Each test starts an app session on the main thread, signs in, then drives it with phone commands
 * such as tap, back, push, intent, token and wait, in the order a user would. It then checks the
 * server's account state, the popup stack and the main view model. Reads of Xamarin state go
 * through OnMain. The shared phone collection keeps these tests from running in parallel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using ObreRo.ViewModels;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace ObreRo.Tests
{
    /// <summary>The Android side's jobs as the phone starts them: device token, push messages, notification taps, back button.</summary>
    [Collection(PhoneCollection.Name)]
    public class AndroidJobTests
    {
        /// <summary>
        /// The first test keeps the list it gets before sign-in and asserts on that same list after
        /// later steps.
        /// </summary>
        static List<string> Devices(AppSession s, string user) => s.Server.Services.GetRequiredService<ApiServer.State>().Account(user).Devices;

        /// <summary>
        /// The count is the number of open popups, read on the main thread.
        /// </summary>
        static int Popups(AppSession s) => s.OnMain(() => PopupNavigation.Instance.PopupStack.Count);

        [Fact]
        public async Task DeviceTokenIsRegisteredOnceSignedInAndRemovedAtSignOut()
        {
            await using var s = await AppSession.StartOnMainAsync();
            var devices = Devices(s, "jane");
            Assert.Empty(devices);
            s.SignIn();
            // Signing in registers the phone's current Firebase token for the account.
            Assert.Contains(Firebase.Messaging.FirebaseMessaging.Token, devices);
            s.Run("token fcm-refreshed");
            Assert.Contains("fcm-refreshed", devices);
            s.Run("back"); // from the life plan that sign-in opens
            s.Run("tap \"More\"");
            s.Run("tap \"Profile\"");
            s.Run("tap \"Log Out\"");
            Assert.DoesNotContain("fcm-refreshed", devices);
        }

        [Fact]
        public async Task PushShowsAToastForFourSecondsWhoseButtonOpensTheDiscussion()
        {
            await using var s = await AppSession.StartOnMainAsync();
            s.SignIn();
            // An unknown notification type and a story id of 0 open no toast, so the popup count
            // stays 0.
            s.Run("push notificationType=Bogus opportunityId=4");
            s.Run("push notificationType=Stories storyId=0");
            Assert.Equal(0, Popups(s));
            Assert.Contains("View story", s.Run("push notificationType=Stories storyId=2"));
            // 4200 ms is past the four-second toast, which closes by itself without opening the
            // story.
            s.Run("wait 4200");
            Assert.Equal(0, Popups(s));
            Assert.DoesNotContain("My first beach cleanup", s.Run("screen"));
            Assert.Contains("Message added in Garden discussion.", s.Run("push notificationType=Discussions opportunityId=4 opportunityName=Garden"));
            Assert.Contains("Type your message...", s.Run("tap \"Go to discussion\""));
        }

        [Fact]
        public async Task NotificationTapsOpenTheirPageWithoutAToast()
        {
            await using var s = await AppSession.StartOnMainAsync();
            s.SignIn();
            // The first phone is disposed before a second one starts with notification extras, as
            // if launched from a tap.
            s.Phone.Dispose();
            // Launched from a tap while signed in: held until the main page is there, then opened.
            using var phone = new StandIn.Phone();
            Assert.Contains("My first beach cleanup", phone.Start("notificationType=Stories", "storyId=2") + phone.Run("wait 2500"));
            Assert.Contains("== MainPage ==", phone.Run("back"));
            // An intent that arrives while the app runs opens the opportunity details and shows no
            // popup.
            var details = phone.Run("intent notificationType=Default opportunityId=4");
            Assert.Contains("Get Directions", details);
            Assert.DoesNotContain("(popup)", details);
        }

        [Fact]
        public async Task BackClosesThePopupThenTheSideBarThenGoesHomeThenLeavesTheApp()
        {
            await using var s = await AppSession.StartOnMainAsync();
            s.SignIn();
            s.Run("back"); // from the life plan that sign-in opens
            s.Run("tap \"More\"");
            s.Run("back");
            Assert.Equal(0, Popups(s));
            s.Run("tap \"Serve\"");
            s.Run("tap \"Sort\"");
            // Back closes only the sort side bar, and the Serve tab stays selected.
            s.Run("back");
            Assert.Equal((false, MainViewModel.Tabs.Serve), s.OnMain(() => (App.Instance.ViewModel.Sort.IsSideBarOpen, App.Instance.ViewModel.Tab)));
            s.Run("back");
            Assert.Equal(MainViewModel.Tabs.Home, s.OnMain(() => App.Instance.ViewModel.Tab));
            s.Run("tap \"More\"");
            s.Run("tap \"Profile\"");
            s.Run("tap \"Delete Account\"");
            // Back closes the delete confirmation and leaves the Profile tab selected.
            s.Run("back");
            Assert.Equal((false, MainViewModel.Tabs.Profile), s.OnMain(() => (App.Instance.ViewModel.ConfirmationPopupViewModel.IsSideBarOpen, App.Instance.ViewModel.Tab)));
            s.Run("back");
            Assert.Equal(MainViewModel.Tabs.Home, s.OnMain(() => App.Instance.ViewModel.Tab));
            // On Home with nothing open, back leaves the app.
            Assert.Contains("[phone] home screen", s.Run("back"));
        }
    }
}
