/*
 * Holds this device's push token, registers it with the backend API whenever it changes, and
 * passes incoming notifications on to subscribers through an event. Registration first checks for
 * a token, a logged-in user and an API client, and returns an error result instead of calling when
 * one is missing. Removal checks only the token and login. The assembly attribute registers the
 * class with the Xamarin.Forms DependencyService, so it can be resolved through that service.
 */
using System;
using System.Threading.Tasks;
using ObreRo.Interfaces;
using ObreRo.Models;
using RalviRix.Interfaces;
using RalviRix.Mobile.Models.Account;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ObreRo.Services.PushNotificationService))]

namespace ObreRo.Services
{
    public class PushNotificationService : IPushNotificationService
    {
        private string token;

        public event EventHandler<PushNotificationModel> NotificationReceived;

        public PushNotificationService()
        {
        }

        public string Token
        {
            get => token;
            set {
                if (token != value)
                {
                    token = value;
                    // Fire-and-forget: the registration result, errors included, is discarded, and
                    // assigning the same token again does not re-register.
                    _ = RegisterDevice();
                }
            }
        }
        
        public void FireNotificationReceived(PushNotificationModel parameters)
        {
            // Handlers run synchronously on the calling thread; with no subscribers nothing
            // happens.
            NotificationReceived?.Invoke(this, parameters);
        }
        
        public async Task<RegisterDeviceResultDTO> RegisterDevice()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Token))
                {
                    return RegisterDeviceResultDTO.Error("Token is empty");
                }

                if (!App.Instance.IsLoggedIn)
                {
                    return RegisterDeviceResultDTO.Error("You must be logged in to register a device");
                }

                if (App.Instance.Client == null)
                {
                    return RegisterDeviceResultDTO.Error("API Client is null");
                }

                // Any platform other than iOS is reported as Android.
                var platformType = Device.RuntimePlatform == "iOS"
                    ? PushNotificationPlatformType.iOS
                    : PushNotificationPlatformType.Android;

                return await App.Instance.Client.RegisterDevice(new RegisterDeviceDTO
                {
                    ExternalDeviceHandle = Token,
                    PlatformType = platformType
                });
            }
            catch(Exception ex)
            {
                // Exceptions from the client call, or from the checks above, become an error
                // result carrying the message.
                return RegisterDeviceResultDTO.Error(ex.Message);
            }  
        }
        
        /// <summary>
        /// Unlike registration, exceptions from the client call here propagate to the caller.
        /// </summary>
        public async Task<RemoveDeviceResultDTO> RemoveDevice()
        {
            if (string.IsNullOrWhiteSpace(Token))
            {
                return RemoveDeviceResultDTO.Error("Token is empty");
            }

            if (!App.Instance.IsLoggedIn)
            {
                return RemoveDeviceResultDTO.Error("You must be logged in to register a device");
            }

            return await App.Instance.Client.RemoveDevice(new RemoveDeviceDTO
            {                 
                ExternalDeviceHandle = Token
            });
        }
    }
}
