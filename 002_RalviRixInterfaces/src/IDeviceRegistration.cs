/*
 * Read-only view of a device registration tying a user and organization to an external device
 * handle and push platform.
 */
using System;

namespace RalviRix.Interfaces
{
    public interface IDeviceRegistration
    {
        int Id { get; }
        Guid RegistrationGuid { get; }
        int WhiteLabelOrganizationId { get; }
        int UserId { get; }
        string ExternalDeviceHandle { get; }
        PushNotificationPlatformType PlatformType { get; }
    }
}
