/*
 * Contract for push notifications: a settable device token, a NotificationReceived event with a
 * method that fires it, and async device registration and removal.
 */
using System;
using ObreRo.Models;
using RalviRix.Mobile.Models.Account;

namespace ObreRo.Interfaces
{
    public interface IPushNotificationService
    {
        event EventHandler<PushNotificationModel> NotificationReceived;

        string Token { get; set; }
        
        void FireNotificationReceived(PushNotificationModel parameters);

        System.Threading.Tasks.Task<RegisterDeviceResultDTO> RegisterDevice();
        
        System.Threading.Tasks.Task<RemoveDeviceResultDTO> RemoveDevice();
    }
}
