// Stand-in for FFImageLoading.Forms: CachedImage (an Image with the loading options the app sets),
// the transformation list's element type, ImageService with its Configuration, and the Android
// renderer entry points (the phone draws no pixels, so they only have to be callable).
using System;
using System.Collections.Generic;
using System.Net.Http;
using FFImageLoading.Config;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    /// <summary>A change applied to the decoded picture before it is shown.</summary>
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public HttpClient HttpClient { get; set; }
        /// <summary>Seconds to wait for the response headers.</summary>
        public int HttpHeadersTimeout { get; set; } = 15;
        /// <summary>Seconds to wait for the body.</summary>
        public int HttpReadTimeout { get; set; } = 30;
        public TimeSpan DiskCacheDuration { get; set; } = TimeSpan.FromDays(30);
        public bool TryToReadDiskCacheDurationFromHttpHeaders { get; set; } = true;
        public bool ExecuteCallbacksOnUIThread { get; set; }
    }
}

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        /// <summary>The settings every image load uses.</summary>
        public Configuration Config { get; private set; } = new Configuration();

        public void Initialize(Configuration configuration)
        {
            Config = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);
        public static readonly BindableProperty RetryCountProperty =
            BindableProperty.Create(nameof(RetryCount), typeof(int), typeof(CachedImage), 3);
        public static readonly BindableProperty RetryDelayProperty =
            BindableProperty.Create(nameof(RetryDelay), typeof(int), typeof(CachedImage), 250);
        public static readonly BindableProperty InvalidateLayoutAfterLoadedProperty =
            BindableProperty.Create(nameof(InvalidateLayoutAfterLoaded), typeof(bool), typeof(CachedImage), false);

        /// <summary>Decodes the picture at the view's size instead of its own.</summary>
        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        public int RetryCount
        {
            get => (int)GetValue(RetryCountProperty);
            set => SetValue(RetryCountProperty, value);
        }

        /// <summary>Milliseconds between retries.</summary>
        public int RetryDelay
        {
            get => (int)GetValue(RetryDelayProperty);
            set => SetValue(RetryDelayProperty, value);
        }

        public bool InvalidateLayoutAfterLoaded
        {
            get => (bool)GetValue(InvalidateLayoutAfterLoadedProperty);
            set => SetValue(InvalidateLayoutAfterLoadedProperty, value);
        }

        /// <summary>Applied in order to the loaded picture.</summary>
        public List<ITransformation> Transformations { get; } = new List<ITransformation>();
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool enableFastRenderer)
        {
        }

        public static void InitImageViewHandler()
        {
        }
    }
}
