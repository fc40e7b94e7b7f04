// Stand-in for Xamarin.Essentials Geolocation and Geocoding: the phone stands at a fixed point
// (env PHONE_LOCATION "lat,lon", default 40.7506,-73.9972, New York 10001; "off" turns location
// services off), and geocoding answers from the small place table below.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class Placemark
    {
        public string PostalCode { get; set; }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public static class Geolocation
    {
        /// <summary>Null when location services are off, as when the phone has no cached fix.</summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            var setting = Environment.GetEnvironmentVariable("PHONE_LOCATION");
            if (string.Equals(setting, "off", StringComparison.OrdinalIgnoreCase))
                return Task.FromResult<Location>(null);
            var parts = (string.IsNullOrWhiteSpace(setting) ? "40.7506,-73.9972" : setting).Split(',');
            return Task.FromResult(new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture)));
        }

        public static async Task<Location> GetLocationAsync()
        {
            return await GetLastKnownLocationAsync() ?? throw new FeatureNotEnabledException("Location services are turned off.");
        }
    }

    public static class Geocoding
    {
        // Postal code, town, state, latitude, longitude.
        static readonly (string Zip, string Town, string State, double Lat, double Lon)[] places =
        {
            ("10001", "New York", "NY", 40.7506, -73.9972),
            ("07302", "Jersey City", "NJ", 40.7196, -74.0434),
            ("60601", "Chicago", "IL", 41.8853, -87.6216),
            ("78701", "Austin", "TX", 30.2711, -97.7437),
            ("80202", "Denver", "CO", 39.7530, -104.9990),
            ("94103", "San Francisco", "CA", 37.7725, -122.4147),
            ("98101", "Seattle", "WA", 47.6114, -122.3305),
        };

        /// <summary>
        /// Matches a postal code, a town or "town, state", with or without a trailing "USA"; an
        /// unknown place gives no locations.
        /// </summary>
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address)
        {
            if (address == null)
                throw new ArgumentNullException(nameof(address));
            var words = address.Replace(",", " ").Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            if (words.Count > 0 && words[^1].Equals("USA", StringComparison.OrdinalIgnoreCase))
                words.RemoveAt(words.Count - 1);
            var query = string.Join(" ", words);
            var found = places.Where(p => string.Equals(query, p.Zip) || string.Equals(query, p.Town, StringComparison.OrdinalIgnoreCase)
                || string.Equals(query, p.Town + " " + p.State, StringComparison.OrdinalIgnoreCase));
            return Task.FromResult(found.Select(p => new Location(p.Lat, p.Lon)).ToList().AsEnumerable());
        }

        /// <summary>The nearest known place within 25 km, or none.</summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            var found = places.Select(p => (Place: p, Km: Distance(latitude, longitude, p.Lat, p.Lon)))
                .Where(x => x.Km <= 25).OrderBy(x => x.Km).Take(1)
                .Select(x => new Placemark { PostalCode = x.Place.Zip });
            return Task.FromResult(found.ToList().AsEnumerable());
        }

        static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double rad(double d) => d * Math.PI / 180;
            var a = Math.Pow(Math.Sin(rad(lat2 - lat1) / 2), 2) + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Pow(Math.Sin(rad(lon2 - lon1) / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }
    }
}
