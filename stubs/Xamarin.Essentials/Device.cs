// Stand-in for Xamarin.Essentials DeviceDisplay, DeviceInfo, VersionTracking and
// Platform: the phone is an Android phone with a 1080 x 2340 pixel screen at density 2.75; the
// main thread is Xamarin.Forms' (Device), and the app's build is the version of the assembly
// whose activity called Platform.Init.
using System;
using System.Reflection;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75);
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => name == other.name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class VersionTracking
    {
        public static string CurrentBuild => (Platform.AppAssembly ?? Assembly.GetEntryAssembly())?.GetName().Version?.ToString() ?? "1";
    }

    public static class Platform
    {
        internal static Assembly AppAssembly;

        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            AppAssembly = activity.GetType().Assembly;
        }

        /// <summary>
        /// Permission requests made through Permissions are answered at once by the phone, so no
        /// request of this library waits for an activity result; other results are not its own.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
