// Stand-in for Plugin.Media (CrossMedia and Plugin.Media.Abstractions): the phone's camera and
// gallery. A capture or pick returns the file the phone was last told to pick (env PHONE_PICK,
// read once and cleared; several files joined by the path separator ':' for a multiple pick), or
// null, as a cancelled pick does, when none was given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Large
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public int CompressionQuality { get; set; }

        public bool SaveMetaData { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public bool AllowCropping { get; set; }

        public bool SaveToAlbum { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }

    public interface IMedia
    {
        Task<bool> Initialize();

        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);

        Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new PhoneMedia();

        class PhoneMedia : IMedia
        {
            public Task<bool> Initialize() => Task.FromResult(true);

            public bool IsCameraAvailable => true;

            public bool IsTakePhotoSupported => true;

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Pick("camera").FirstOrDefault());

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(Pick("gallery").FirstOrDefault());

            public Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null)
            {
                var files = Pick("gallery");
                return Task.FromResult(files.Count == 0 ? null : files);
            }

            static List<MediaFile> Pick(string source)
            {
                var pick = Environment.GetEnvironmentVariable("PHONE_PICK");
                Environment.SetEnvironmentVariable("PHONE_PICK", null);
                Console.WriteLine($"[phone] {source}: {(string.IsNullOrEmpty(pick) ? "cancelled" : pick)}");
                return (pick ?? "").Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => new MediaFile(Path.GetFullPath(p))).ToList();
            }
        }
    }
}
