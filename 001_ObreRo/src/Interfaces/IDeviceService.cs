/*
 * Contract for reading the application's notification setting as a boolean.
 */
using RalviRix.Mobile.Api.Client;

namespace ObreRo.Interfaces
{
    public interface IDeviceService
    {
        bool GetApplicationNotificationSettings();
    }
}
