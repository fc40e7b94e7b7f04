/*
 * Singleton over Xamarin.Essentials geolocation and geocoding. Every public method catches
 * failures and returns null instead of throwing, so callers must treat null as "unknown".
 * GetLocationAsync asks for when-in-use permission first, then uses the last-known fix and queries
 * a fresh position only when none is cached.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ObreRo.Systems
{
	public class LocationSystem
	{

		private LocationSystem() { }

		async Task<bool> RequestPermissionAsync()
		{
			var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
			if (status != PermissionStatus.Granted)
			{
				status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
				if (status != PermissionStatus.Granted)
					return false;
			}
			return true;
		}

		public void Initialize()
		{
		}


		public async Task<(double Latitude, double Longitude)?> GetLocationAsync()
		{
			try
			{
				await RequestPermissionAsync();
				// The cached fix is tried first because it answers quickly; GetLocationAsync runs
				// only when the cache returns null.
				var result = await Geolocation.GetLastKnownLocationAsync() ?? await Geolocation.GetLocationAsync();
				if (result != null)
				{
					return (result.Latitude, result.Longitude);
				}
			}
			catch (Exception)
			{
				// Swallow exceptions and return null
			}

			return null;
		}

		public async Task<string> GetZipCodeAsync(double latitude, double longitude)
		{
			try
			{
				var placemarks = await Geocoding.GetPlacemarksAsync(latitude, longitude);
				// The first placemark is taken. An empty or null result falls through to return
				// null.
				var placemark = placemarks?.FirstOrDefault();
				if (placemark != null)
					return placemark.PostalCode;
			}
			catch
			{
			}
			return null;
		}

		public async Task<(double Latitude, double Longitude)?> GetLocationForZipCodeAsync(string zip)
		{
			try
			{
				// " USA" is appended so the geocoder resolves the bare code in the United States;
				// for example "90210" becomes "90210 USA".
				var locations = await Geocoding.GetLocationsAsync(zip + " USA");
				var location = locations?.FirstOrDefault();
				if (location != null)
					return (location.Latitude, location.Longitude);
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Created once when the type initializes, and the private constructor blocks other
		/// instances.
		/// </summary>
		public static LocationSystem Instance { get; private set; } = new LocationSystem();
	}
}
