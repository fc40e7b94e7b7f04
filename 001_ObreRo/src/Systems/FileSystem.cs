/*
 * Writes a stream to a named file in either the cache directory or the app-data directory and
 * returns the full path. Any existing file with that name is deleted first. The copy starts from
 * the stream's current position.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ObreRo.Systems
{
	public static class FileSystem
	{

		public static async Task<string> SaveToCacheAsync(Stream data, string fileName)
		{
			var filePath = Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, fileName);
			if (File.Exists(filePath))
				File.Delete(filePath);

			using (var stream = File.Create(filePath))
			{
				await data.CopyToAsync(stream);
				stream.Close();
				return filePath;
			}
		}

		public static async Task<string> SaveToAppDataAsync(Stream data, string fileName)
		{
			var filePath = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, fileName);
			if (File.Exists(filePath))
				File.Delete(filePath);

			using (var stream = File.Create(filePath))
			{
				await data.CopyToAsync(stream);
				stream.Close();
				return filePath;
			}
		}
	}
}
