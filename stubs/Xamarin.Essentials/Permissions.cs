// Stand-in for Xamarin.Essentials Permissions: the phone's user grants every permission at once,
// except those named in env PHONE_DENY (comma-separated, e.g. "Camera,Photos"), which are refused.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission { }

        public class LocationWhenInUse : BasePermission { }

        public class Photos : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<T>() where T : BasePermission, new() => Task.FromResult(StatusOf(typeof(T)));

        public static Task<PermissionStatus> RequestAsync<T>() where T : BasePermission, new() => Task.FromResult(StatusOf(typeof(T)));

        static PermissionStatus StatusOf(Type permission)
        {
            var denied = (Environment.GetEnvironmentVariable("PHONE_DENY") ?? "").Split(',').Select(x => x.Trim());
            return denied.Contains(permission.Name, StringComparer.OrdinalIgnoreCase) ? PermissionStatus.Denied : PermissionStatus.Granted;
        }
    }
}
