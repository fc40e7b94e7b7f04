using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OneAtATime.Common
{
    /// <summary>
    /// An app image by its platform name (no extension), e.g. a tab icon.
    /// </summary>
    public class PlatformResource : IMarkupExtension<ImageSource>
    {
        public string Path { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider) => ImageSource.FromFile(Drawable(Path + ".png"));

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        /// <summary>The image file in Resources/drawable beside the app assembly.</summary>
        internal static string Drawable(string file) =>
            System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(PlatformResource).Assembly.Location), "Resources", "drawable", file);
    }

    /// <summary>
    /// An app image by its file name (with extension), e.g. the login artwork.
    /// </summary>
    public class ThemedResource : IMarkupExtension<ImageSource>
    {
        public string Path { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider) => ImageSource.FromFile(PlatformResource.Drawable(Path));

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
