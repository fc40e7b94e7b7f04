/*
 * Identifies a device for push notifications by its external handle and its platform type; both
 * are required.
 */
using RalviRix.Interfaces;
using System.ComponentModel.DataAnnotations;

namespace RalviRix.Mobile.Models.Account
{
    public class RegisterDeviceDTO
    {
        [Required]
        public string ExternalDeviceHandle { get; set; }
        [Required]
        public PushNotificationPlatformType PlatformType { get; set; }
    }
}
