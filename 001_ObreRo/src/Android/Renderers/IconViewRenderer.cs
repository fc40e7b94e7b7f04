/*
 * Renders the shared IconView as a native ImageView that shows a drawable resource, optionally
 * tinted with the element's foreground color. OnElementChanged creates the ImageView once and
 * draws the first image. Later Source or Foreground changes draw it again. Drawing stops after
 * disposal.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using ObreRo.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidColor = Android.Graphics.Color;
using ResourceManager = Xamarin.Forms.Platform.Android.ResourceManager;

[assembly: ExportRenderer(typeof(ObreRo.Views.IconView), typeof(ObreRo.Android.Renderers.IconViewRenderer))]

namespace ObreRo.Android.Renderers
{
    public class IconViewRenderer : ViewRenderer<ObreRo.Views.IconView, ImageView>
    {
        private bool _isDisposed;

        public IconViewRenderer(Context context) : base(context)
        {
            // Keeps the base renderer from packaging child renderers, since the ImageView hosts no
            // Forms children.
            AutoPackage = false;
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against disposing twice, and the flag lets UpdateBitmap skip its work once
            // the native view may be gone.
            if (_isDisposed)
                return;

            _isDisposed = true;

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ObreRo.Views.IconView> e)
        {
            base.OnElementChanged(e);

            // The ImageView is created only for the first element; when the element is swapped
            // later, the existing control is reused.
            if (e.OldElement == null)
            {
                var imageView = new ImageView(Context);
                SetNativeControl(imageView);
            }

            UpdateBitmap(e.OldElement);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == IconView.SourceProperty.PropertyName)
            {
                UpdateBitmap();
            }

            else if (e.PropertyName == IconView.ForegroundProperty.PropertyName)
            {
                UpdateBitmap();
            }
        }

        private void UpdateBitmap(ObreRo.Views.IconView previous = null)
        {
            if (_isDisposed)
                return;

            // A null or blank source leaves the current image as it is.
            if (!string.IsNullOrWhiteSpace(Element.Source))
            {
                var sourceDrawable = ResourceManager.GetDrawable(Resources, Element.Source);

                // Mutate gives this drawable its own state, so the filter and alpha below don't
                // change other uses of the same resource.
                var drawable = sourceDrawable.Mutate();
            
                if (!Element.Foreground.IsDefault)
                {
                    // Using the color as both the multiply and the add value pushes every pixel
                    // toward the foreground color. The alpha then takes the color's 0–255 alpha,
                    // so a half-transparent color gives a half-transparent icon.
                    drawable.SetColorFilter(new global::Android.Graphics.LightingColorFilter(Element.Foreground.ToAndroid(), Element.Foreground.ToAndroid()));
                    drawable.Alpha = Element.Foreground.ToAndroid().A;
                }

                Control.SetImageDrawable(drawable);

                ((IVisualElementController)Element).NativeSizeChanged();
            }
        }
    }
}
