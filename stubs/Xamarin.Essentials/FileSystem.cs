// Stand-in for Xamarin.Essentials FileSystem, FilePicker and FileResult: the app's private folders
// live under the phone's data folder (env PHONE_DATA, default ".phone"), and the file picker
// returns the file the phone was told to pick (env PHONE_PICK, one-shot).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => PhoneFolder("files");

        public static string CacheDirectory => PhoneFolder("cache");

        static string PhoneFolder(string name)
        {
            var root = Environment.GetEnvironmentVariable("PHONE_DATA");
            if (string.IsNullOrEmpty(root))
                root = ".phone";
            return Directory.CreateDirectory(Path.GetFullPath(Path.Combine(root, name))).FullName;
        }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class FilePicker
    {
        /// <summary>Null when the user backs out, that is when no pick was given to the phone.</summary>
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var path = Environment.GetEnvironmentVariable("PHONE_PICK");
            Environment.SetEnvironmentVariable("PHONE_PICK", null);
            Console.WriteLine($"[phone] file picker \"{options?.PickerTitle}\": {(string.IsNullOrEmpty(path) ? "cancelled" : path)}");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(Path.GetFullPath(path)));
        }
    }
}
