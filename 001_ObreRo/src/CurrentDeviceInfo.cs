/*
 * Screen size in device-independent units, computed once on first use; the height reserves 50
 * units.
 */
using Xamarin.Essentials;

namespace ObreRo
{
    public static class CurrentDeviceInfo
    {
        public static double ScreenWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
        public static double ScreenHeight = (DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density) - 50;
    }
}
