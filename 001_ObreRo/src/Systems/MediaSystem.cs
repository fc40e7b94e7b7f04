/*
 * Lets the user take a photo, pick gallery images or pick a file through action sheets. Camera or
 * photo permission is requested first, and on denial an alert is shown and the system settings
 * page is opened. The CrossMedia-based methods return a file path or MediaFile objects straight
 * from the plugin. The MediaGallery and FilePicker methods copy every chosen file into the app
 * cache through GetFilePaths and return the cache paths. On the way in, images are decoded with
 * SkiaSharp, drawn upright according to their EXIF origin and re-encoded as JPEG at quality 100.
 * Most cancellations and errors come back as null rather than as exceptions.
 */
using System.Runtime.InteropServices;
using Plugin.Media;
using Xamarin.Essentials;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;
using NativeMedia;
using System.Collections.Generic;
using Android.Graphics;
using Android.Media;
using Application = Android.App.Application;
using SkiaSharp;

namespace ObreRo.Systems
{
    public class MediaSystem
    {
        private MediaSystem() { }

        public static MediaSystem Instance { get; private set; } = new MediaSystem();

        public void Initialize()
        {
        }

        /// <summary>
        /// Shared by every permission-denied branch, and always followed by opening the settings
        /// page and returning null.
        /// </summary>
        async Task ErrorAsync()
        {
            await App.Instance.DisplayAlertAsync("Not Allowed", "You have denied the permission to access camera and photos", "OK");
        }

        public async Task<string> GetImageAsync()
        {
            try
            {
                string[] buttons = new string[] { "Take a Photo", "Choose from Gallery" };
                string choice = await App.Instance.MainPage.DisplayActionSheet("Choose an Image", "Cancel", null, buttons);
                // Cancel, or any answer that is not one of the two options, ends the flow with
                // null before any permission is requested.
                if (!buttons.Any(x => x == choice))
                    return null;

                // The plugin is initialized before its camera flags and capture or pick calls are
                // used.
                await CrossMedia.Current.Initialize();

                MediaFile file = null;
                if (choice == buttons[0])
                {
                    var getStatus = await Permissions.RequestAsync<Permissions.Camera>();
                    if (getStatus != Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        await ErrorAsync();
                        // Sends the user to the app's system settings so the permission can be
                        // granted there. This attempt still returns null.
                        AppInfo.ShowSettingsUI();
                        return null;
                    }

                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await App.Instance.DisplayAlertAsync("No Camera", "No Camera Available", "OK");
                        return null;
                    }

                    // SaveToAlbum also keeps a copy in the device album. A cancelled capture
                    // yields a null file, which becomes a null path below.
                    file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                    {
                        AllowCropping = false,
                        SaveToAlbum = true,
                        PhotoSize = PhotoSize.Large,
                        CompressionQuality = 95,
                        SaveMetaData = true,
                    });
                }
                else if (choice == buttons[1])
                {
                    var getStatus = await Permissions.RequestAsync<Permissions.Photos>();
                    if (getStatus != Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        await ErrorAsync();
                        AppInfo.ShowSettingsUI();
                        return null;
                    }

                    file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                    {
                        PhotoSize = PhotoSize.Large,
                        CompressionQuality = 95,
                        SaveMetaData = true
                    });
                }

                // Null when the camera or the picker was cancelled.
                return file?.Path;
            }
            catch (Exception e)
            {
                // Not awaited, so null is returned without waiting for the alert to close.
                App.Instance.DisplayAlert("Error", e.Message, "OK");
                return null;
            }
        }

        public async Task<MediaFile[]> GetImagesAsync()
        {
            try
            {
                string[] buttons = new string[] { "Take a Photo", "Choose from Gallery" };
                string choice = await App.Instance.MainPage.DisplayActionSheet("Choose an Image", "Cancel", null, buttons);
                if (!buttons.Any(x => x == choice))
                    return null;

                await CrossMedia.Current.Initialize();

                MediaFile[] files = new MediaFile[] { };
                if (choice == buttons[0])
                {
                    var getStatus = await Permissions.RequestAsync<Permissions.Camera>();
                    if (getStatus != Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        await ErrorAsync();
                        AppInfo.ShowSettingsUI();
                        return null;
                    }

                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await App.Instance.DisplayAlertAsync("No Camera", "No Camera Available", "OK");
                        return null;
                    }

                    var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                    {
                        AllowCropping = false,
                        SaveToAlbum = true,
                        PhotoSize = PhotoSize.Large,
                        CompressionQuality = 95,
                        SaveMetaData = true,
                    });

                    // A cancelled capture falls through to the final return of null.
                    if (photo != null)
                        return new MediaFile[] { photo };
                }
                else if (choice == buttons[1])
                {
                    var getStatus = await Permissions.RequestAsync<Permissions.Photos>();
                    if (getStatus != Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        await ErrorAsync();
                        AppInfo.ShowSettingsUI();
                        return null;
                    }

                    // Multi-select picking. The plugin's list is copied into an array for the
                    // caller.
                    var gallery = await CrossMedia.Current.PickPhotosAsync(new PickMediaOptions()
                    {
                        PhotoSize = PhotoSize.Large,
                        CompressionQuality = 95,
                        SaveMetaData = true
                    });

                    if (gallery != null)
                        return gallery.ToArray();
                }
            }
            catch (Exception e)
            {
                App.Instance.DisplayAlert("Error", e.Message, "OK");
                return null;
            }
            // Reached when capture was cancelled or the gallery pick returned no list.
            return null;
        }

        public async Task PrepareImages(MediaFile[] files)
        {
            await Task.CompletedTask;
        }

        public async Task<string> LoadBase64Async(string path)
        {
            // A missing file gives null instead of an exception. Otherwise the whole file is read
            // into memory, and every 3 bytes become 4 Base64 characters, so 3 bytes give "xxxx"
            // and 4 bytes give 8 characters with padding.
            if (!System.IO.File.Exists(path))
                return null;

            return Convert.ToBase64String(await System.IO.File.ReadAllBytesAsync(path));
        }

        public async Task<List<string>> PickPhotosAsync()
        {
            var cts = new CancellationTokenSource();
            IMediaFile[] files = null;
            string[] buttons = new string[] { "Take a Photo", "Choose from Gallery" };
            string choice = await App.Instance.MainPage.DisplayActionSheet("Choose an Image", "Cancel", null, buttons);
            // Same guard as in the CrossMedia methods: only the two listed options continue.
            if (buttons.All(x => x != choice))
                return null;

            if (choice == buttons[0])
            {
                // TakePhoto returns null on denial, on missing capture support or on cancellation,
                // and each case ends in the null return below.
                files = await TakePhoto(cts);
            }
            else
            {
                try
                {
                    // Up to 5 images may be chosen. The token cancels the picker after 5 minutes.
                    var options = new MediaPickRequest(5, MediaFileType.Image);
                    options.PresentationSourceBounds = System.Drawing.Rectangle.Empty;
                    options.UseCreateChooser = true;
                    options.Title = "Select";
                    cts.CancelAfter(TimeSpan.FromMinutes(5));
                    var result = await MediaGallery.PickAsync(options, cts.Token);
                    // A cancelled or failed pick is swallowed by the catches below and leaves
                    // files null.
                    files = result?.Files?.ToArray();
                }
                catch (OperationCanceledException)
                {

                }
                catch (Exception)
                {

                }
                finally
                {
                    // Disposed after the gallery pick whether it succeeded, was cancelled or
                    // threw.
                    cts.Dispose();
                }
            }

            if (files == null)
                return null;

            // Uses the IMediaFile overload, so every result is treated as an image and re-encoded.
            return (await GetFilePaths(files));
        }

        public async Task<List<string>> PickFileAsync()
        {
            try
            {
                string[] buttons = new string[] { "Take a Photo", "Pick a Photo", "Pick a File" };
                string choice = await App.Instance.MainPage.DisplayActionSheet("Upload", "Cancel", null, buttons);
                if (buttons.All(x => x != choice))
                    return null;

                if (choice == buttons[0])
                {
                    var cts = new CancellationTokenSource();
                    var files = await TakePhoto(cts);
                    // When TakePhoto yields null, iterating it in GetFilePaths throws, and the
                    // catch below turns that into a null result.
                    return (await GetFilePaths(files));
                }
                else if (choice == buttons[1])
                {
                    using var cts = new CancellationTokenSource();
                    // Only one image is allowed. The using declaration disposes the token source
                    // when this branch ends, after the 5-minute limit has been set for the picker.
                    var options = new MediaPickRequest(1, MediaFileType.Image);
                    options.PresentationSourceBounds = System.Drawing.Rectangle.Empty;
                    options.UseCreateChooser = true;
                    options.Title = "Please select a photo to upload";
                    cts.CancelAfter(TimeSpan.FromMinutes(5));
                    var result = await MediaGallery.PickAsync(options, cts.Token);
                    // A cancelled pick either throws OperationCanceledException or leaves result
                    // null. Both end in the catches and a null return.
                    var files = result.Files.ToArray();
                    return (await GetFilePaths(files));
                }
                else if (choice == buttons[2])
                {
                    // Any file type may be chosen. A cancelled picker gives null, which falls
                    // through to the final null.
                    var result = await FilePicker.PickAsync(new PickOptions { PickerTitle = "Please select a file to upload" });
                    if (result != null)
                    {
                        // Wrapped in a one-element array to use the FileResult overload of
                        // GetFilePaths.
                        var files = new FileResult[] { result };
                        return (await GetFilePaths(files));
                    }
                }
            }
            catch (OperationCanceledException)
            {

            }
            catch(Exception e)
            {

            }
            // Reached on cancellation, on any caught error, or when the file picker returned
            // nothing.
            return null;

        }

        /// <summary>
        /// Captures through MediaGallery after requesting camera permission. It returns null
        /// without an alert when capture is unsupported, and with an alert and the settings page
        /// when permission is denied.
        /// </summary>
        async Task<IMediaFile[]> TakePhoto(CancellationTokenSource cts)
        {
            
            var getStatus = await Permissions.RequestAsync<Permissions.Camera>();
            Console.WriteLine($"Debug-- {getStatus}");
            if (getStatus != Xamarin.Essentials.PermissionStatus.Granted)
            {
                await ErrorAsync();
                AppInfo.ShowSettingsUI();
                return null;
            }

            if (!MediaGallery.CheckCapturePhotoSupport())
                return null;

            var file = await MediaGallery.CapturePhotoAsync(cts.Token);
            // A cancelled capture gives null, returned as null like the other cancellations.
            return file == null ? null : new IMediaFile[] { file };
        }

        /// <summary>
        /// Copies each picked file into the cache and returns the paths in the order of the input.
        /// </summary>
        async Task<List<string>> GetFilePaths(FileResult[] files)
        {
            var filePaths = new List<string>();
            foreach (var file in files)
            {
                using Stream stream = await file.OpenReadAsync();

                string path;
                // Only the name suffix is checked, so "jpg" and "png" match with or without a dot,
                // and ".jpeg" does not match. Matched files are re-encoded as JPEG and saved under
                // a .jpg name.
                if (file.FileName.EndsWith("jpg", StringComparison.OrdinalIgnoreCase)
                    || file.FileName.EndsWith("png", StringComparison.OrdinalIgnoreCase))
                {
                    // The corrected image comes back in a new MemoryStream whose position is at
                    // its end after writing, so it is rewound before saving.
                    Stream newStream = FixImageOrientation(stream);
                    newStream.Position = 0;
                    // The name keeps its stem and gets a .jpg extension, so "scan.png" is stored
                    // as "scan.jpg" to match its JPEG contents.
                    path = await FileSystem.SaveToCacheAsync(newStream, System.IO.Path.ChangeExtension(file.FileName, ".jpg"));
                } else {
                    // Other files are copied unchanged under their original name.
                    path = await FileSystem.SaveToCacheAsync(stream, file.FileName);
                }

                filePaths.Add(path);
                stream.Position = 0;
            }

            return filePaths;
        }

        /// <summary>
        /// Copies each media file into the cache as an upright JPEG and returns the paths in the
        /// order of the input.
        /// </summary>
        async Task<List<string>> GetFilePaths(IMediaFile[] files)
        {
            var filePaths = new List<string>();
            foreach (var file in files)
            {
                using Stream stream = await file.OpenReadAsync();
                // A blank name is replaced by a GUID so cache files cannot collide or end up named
                // only ".jpg".
                string name = (string.IsNullOrWhiteSpace(file.NameWithoutExtension) ? Guid.NewGuid().ToString() : file.NameWithoutExtension) + ".jpg";

                // Every IMediaFile is treated as an image, re-encoded as JPEG; a non-image would
                // fail to decode here.
                Stream newStream = FixImageOrientation(stream);
                newStream.Position = 0;

                // Two files with the same name are saved to the same cache name.
                var path = await FileSystem.SaveToCacheAsync(newStream, name);
                filePaths.Add(path);
                stream.Position = 0;
                // Each media file is disposed as soon as its copy is saved.
                file.Dispose();
            }

            return filePaths;
        }

        /// <summary>
        /// Reads EXIF Data from image and rotates and mirrors image data accordingly.
        /// </summary>
        /// <param name="stream">Image data to fix</param>
        /// <returns>Stream of corrected image data, encoded as JPEG.</returns>
        private Stream FixImageOrientation(Stream stream)
        {
            try {
                // Rewinding lets an already-read stream be decoded from its first byte.
                stream.Position = 0;
            } catch(NotSupportedException)
            {
                // ignore if stream doesn't support setting position
            }

            using var managedStream = new SKManagedStream(stream);
            // The codec exposes the EXIF origin. The bitmap is decoded as stored, without any
            // rotation applied.
            using var codec = SKCodec.Create(managedStream);
            using var bitmap = SKBitmap.Decode(codec);
            var useWidth = bitmap.Width;
            var useHeight = bitmap.Height;
            // The identity transform covers TopLeft and any origin not listed below.
            Action<SKCanvas> transform = canvas => { };

            switch (codec.EncodedOrigin)
            {
                case SKEncodedOrigin.TopRight:
                    // Mirrors left-to-right around the center. Integer division truncates the
                    // center, so a width of 4001 gives 2000.
                    transform = canvas => { canvas.Scale(-1, 1, useWidth / 2, useHeight / 2); };
                    break;
                case SKEncodedOrigin.BottomRight:
                    // Turns the image upside down around its center.
                    transform = canvas => { canvas.RotateDegrees(180, useWidth / 2, useHeight / 2); };
                    break;
                case SKEncodedOrigin.BottomLeft:
                    // Mirrors top-to-bottom around the center.
                    transform = canvas => { canvas.Scale(1, -1, useWidth / 2, useHeight / 2); };
                    break;
                case SKEncodedOrigin.LeftTop:
                    // The four 90° origins draw onto a canvas with swapped sides: a 4000×3000
                    // stored image gets a 3000×4000 canvas.
                    useWidth = bitmap.Height;
                    useHeight = bitmap.Width;
                    transform = canvas =>
                    {
                        // Drawing applies the Scale first and then the rotation. DrawBitmap
                        // stretches the 4000×3000 bitmap into the 3000×4000 rect. Scaling x by
                        // 4000/3000 and y by 3000/4000 about the center restores a 4000×3000
                        // shape, and the 90° turn then stands it up as 3000×4000. The signs of the
                        // two factors add a mirror, and they differ per origin.
                        canvas.RotateDegrees(90, useWidth / 2, useHeight / 2);
                        canvas.Scale(((float)useHeight) / useWidth, -((float)useWidth) / useHeight, useWidth / 2, useHeight / 2);
                    };
                    break;
                case SKEncodedOrigin.RightTop:
                    useWidth = bitmap.Height;
                    useHeight = bitmap.Width;
                    transform = canvas =>
                    {
                        canvas.RotateDegrees(90, useWidth / 2, useHeight / 2);
                        canvas.Scale(((float)useHeight) / useWidth, ((float)useWidth) / useHeight, useWidth / 2, useHeight / 2);
                    };
                    break;
                case SKEncodedOrigin.RightBottom:
                    useWidth = bitmap.Height;
                    useHeight = bitmap.Width;
                    transform = canvas =>
                    {
                        canvas.RotateDegrees(90, useWidth / 2, useHeight / 2);
                        canvas.Scale(-((float)useHeight) / useWidth, ((float)useWidth) / useHeight, useWidth / 2, useHeight / 2);
                    };
                    break;
                case SKEncodedOrigin.LeftBottom:
                    useWidth = bitmap.Height;
                    useHeight = bitmap.Width;
                    transform = canvas =>
                    {
                        canvas.RotateDegrees(90, useWidth / 2, useHeight / 2);
                        canvas.Scale(-((float)useHeight) / useWidth, -((float)useWidth) / useHeight, useWidth / 2, useHeight / 2);
                    };
                    break;
            }

            // The canvas takes the output size, which is swapped for the 90° cases.
            var info = new SKImageInfo(useWidth, useHeight);
            using var surface = SKSurface.Create(info);
            using var paint = new SKPaint();
            paint.IsAntialias = true;
            // High-quality filtering smooths the rescaling done while drawing.
            paint.FilterQuality = SKFilterQuality.High;

            // handle rotations
            transform(surface.Canvas);

            // draw the bitmap
            surface.Canvas.DrawBitmap(bitmap, info.Rect, paint);

            surface.Canvas.Flush();
            using var snapshotImage = surface.Snapshot();
            var ms = new MemoryStream();
            // JPEG at quality 100. JPEG has no alpha channel, so PNG transparency is not kept.
            using var data = snapshotImage.Encode(SKEncodedImageFormat.Jpeg, 100);

            data.SaveTo(ms);
            // Returned positioned at the end of the data. Callers rewind it before reading.
            return ms;
        }
    }
}
