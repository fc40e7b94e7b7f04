/*
 * Names the device to remove by the same external handle used to register it.
 */
using System.ComponentModel.DataAnnotations;

namespace RalviRix.Mobile.Models.Account
{
    public class RemoveDeviceDTO
    {
        [Required]
        public string ExternalDeviceHandle { get; set; }
    }
}
