/*
 * Loads this view's XAML at runtime and builds an item template that shows each bound item's
 * FileUrl as a cached image filling its cell, backed by the Accent1 colour when that resource
 * exists.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using Device = Xamarin.Forms.Device;
using RedCorners.Forms;
using FFImageLoading.Forms;

namespace ObreRo.Views
{
    public partial class OpportunityDetailsView : ContentView2
    {
        private void __InitComponentRuntime()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::ObreRo.Views.OpportunityDetailsView));
        }

        private DataTemplate CreateFileImageTemplate()
        {
            // The factory runs for each realized item, so every item gets its own CachedImage.
            return new DataTemplate(() =>
            {
                var image = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    DownsampleToViewSize = true,
                    RetryCount = 5,
                    RetryDelay = 500
                };

                object accent;
                // The view's own resources win over the application's; without Accent1 in either,
                // the background stays unset.
                if ((Resources != null && Resources.TryGetValue("Accent1", out accent)) ||
                    (Application.Current != null && Application.Current.Resources.TryGetValue("Accent1", out accent)))
                {
                    image.BackgroundColor = (Xamarin.Forms.Color)accent;
                }

                // The path resolves against each item's binding context.
                image.SetBinding(CachedImage.SourceProperty, "FileUrl");
                return image;
            });
        }
    }
}
