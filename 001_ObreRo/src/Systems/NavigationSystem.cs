/*
 * Formats a latitude and longitude as text and launches a google.navigation URI with them as the
 * destination.
 */
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ObreRo.Systems
{
    public class NavigationSystem
    {
        private NavigationSystem() { }

        public static NavigationSystem Instance { get; private set; } = new NavigationSystem();

        public void Initialize()
        {

        }

        public async Task NavigateAsync(double lat, double lng)
        {
            // ToString follows the current culture, so a comma decimal separator becomes a dot:
            // 52,37 turns into 52.37 before the two parts are joined with a comma.
            string latString = lat.ToString().Replace(',', '.');
            string lngString = lng.ToString().Replace(',', '.');

            string coordinate = latString + "," + lngString;

            await Launcher.OpenAsync($"google.navigation:q={coordinate}");
        }
    }
}
