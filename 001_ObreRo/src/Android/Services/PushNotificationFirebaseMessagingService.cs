/*
 * Receives Firebase Cloud Messaging callbacks and hands them to the shared push notification
 * service on the main thread. A new registration token is stored on the service. A data message
 * with a recognized notificationType becomes an opportunity or story notification, which is fired
 * through the service with a toast requested. Other messages are ignored.
 */
using System;
using Android.App;
using Firebase.Messaging;
using ObreRo.Enums;
using ObreRo.Interfaces;
using ObreRo.Models;
using Xamarin.Forms;

namespace ObreRo.Android.Services
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class PushNotificationFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);

            // Firebase calls this off the main thread, so the service is used only inside
            // BeginInvokeOnMainThread. If no service is registered, the token is dropped.
            Device.BeginInvokeOnMainThread(() =>
            {
                var pushService = DependencyService.Get<IPushNotificationService>();
                
                if (pushService != null)
                {
                    pushService.Token = token;
                }
            });
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            // Only data payloads that carry notificationType are handled; any other message falls
            // through.
            if (message?.Data != null && message.Data.ContainsKey("notificationType"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Missing keys leave these values null, and int.TryParse rejects null, so a
                    // missing id just skips its branch.
                    var opportunityId = message.Data.TryGetValue("opportunityId", out var resultOpportunityId) ? resultOpportunityId : null;
                    var opportunityName = message.Data.TryGetValue("opportunityName", out var resultOpportunityName) ? resultOpportunityName : null;
                    var storyId = message.Data.TryGetValue("storyId", out var resultStoryId) ? resultStoryId : null;

                    var pushNotificationType = message.Data["notificationType"];

                    // A type name that doesn't parse to the enum drops the message.
                    if (Enum.TryParse(pushNotificationType, out RalviRix.Interfaces.PushNotificationType result))
                    {
                        var pushService = DependencyService.Get<IPushNotificationService>();

                        // The opportunity id takes precedence. Example: opportunityId "12" with
                        // storyId "5" fires one opportunity notification for 12, while
                        // opportunityId "0" with storyId "5" fires a story notification for 5.
                        if (int.TryParse(opportunityId, out var validOpportunityId) && validOpportunityId > 0)
                        {
                            pushService.FireNotificationReceived(new PushNotificationModel
                            {
                                OpportunityId = validOpportunityId,
                                OpportunityName = opportunityName,
                                PushNotificationType = result,
                                ShowToast = true
                            });

                            return;
                        }

                        if (int.TryParse(storyId, out var validStoryId) && validStoryId > 0)
                        {
                            pushService.FireNotificationReceived(new PushNotificationModel
                            {
                                StoryId = validStoryId,
                                PushNotificationType = result,
                                ShowToast = true
                            });
                        }
                        
                    }
                });
            }
        }
    }
}
