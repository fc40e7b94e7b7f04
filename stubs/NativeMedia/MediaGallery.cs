// Stand-in for NativeMedia (MediaGallery, MediaPickRequest, IMediaFile, Platform): the phone's
// gallery and camera. A pick or capture returns the file the phone was last told to pick (env
// PHONE_PICK, read once and cleared; several files joined by the path separator ':'), or a
// cancelled result (null) when none was given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NativeMedia
{
    public enum MediaFileType
    {
        Image
    }

    public class MediaPickRequest
    {
        public MediaPickRequest(int selectionLimit, params MediaFileType[] types) => SelectionLimit = selectionLimit;

        public int SelectionLimit { get; }

        public Rectangle PresentationSourceBounds { get; set; }

        public bool UseCreateChooser { get; set; }

        public string Title { get; set; }
    }

    public interface IMediaFile : IDisposable
    {
        string NameWithoutExtension { get; }

        /// <summary>Without the leading dot, e.g. "jpg".</summary>
        string Extension { get; }

        Task<Stream> OpenReadAsync();
    }

    public class MediaPickResult
    {
        public MediaPickResult(IEnumerable<IMediaFile> files) => Files = files;

        public IEnumerable<IMediaFile> Files { get; }
    }

    public static class MediaGallery
    {
        /// <summary>Null when the user backs out of the gallery without choosing.</summary>
        public static Task<MediaPickResult> PickAsync(MediaPickRequest request, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            var files = Pick("gallery \"" + request.Title + "\"").Take(request.SelectionLimit).ToList();
            return Task.FromResult(files.Count == 0 ? null : new MediaPickResult(files));
        }

        public static bool CheckCapturePhotoSupport() => true;

        /// <summary>Null when the user backs out of the camera.</summary>
        public static Task<IMediaFile> CapturePhotoAsync(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            return Task.FromResult(Pick("camera").FirstOrDefault());
        }

        static IEnumerable<IMediaFile> Pick(string source)
        {
            var pick = Environment.GetEnvironmentVariable("PHONE_PICK");
            Environment.SetEnvironmentVariable("PHONE_PICK", null);
            Console.WriteLine($"[phone] {source}: {(string.IsNullOrEmpty(pick) ? "cancelled" : pick)}");
            return (pick ?? "").Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries).Select(p => new PhoneFile(Path.GetFullPath(p)));
        }

        class PhoneFile : IMediaFile
        {
            readonly string path;
            readonly List<Stream> opened = new List<Stream>();

            public PhoneFile(string path) => this.path = path;

            public string NameWithoutExtension => Path.GetFileNameWithoutExtension(path);

            public string Extension => Path.GetExtension(path).TrimStart('.');

            public Task<Stream> OpenReadAsync()
            {
                var stream = File.OpenRead(path);
                opened.Add(stream);
                return Task.FromResult<Stream>(stream);
            }

            /// <summary>Releases the handles to the media item.</summary>
            public void Dispose() => opened.ForEach(s => s.Dispose());
        }
    }

    /// <summary>
    /// The Android side. Picks and captures are answered at once by the phone, so no request of
    /// this library ever waits for an activity result.
    /// </summary>
    public static class Platform
    {
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
        }

        public static bool CheckCanProcessResult(int requestCode, global::Android.App.Result resultCode, global::Android.Content.Intent data) => false;

        public static void OnActivityResult(int requestCode, global::Android.App.Result resultCode, global::Android.Content.Intent data)
        {
        }
    }
}
