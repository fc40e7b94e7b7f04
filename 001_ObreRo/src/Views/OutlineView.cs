/*
 * Paints a rounded-rectangle background and border with SkiaSharp, as an overlay that lets touches
 * pass through to the views beneath. Each of the four bindable properties calls UpdateOutline when
 * it changes, and UpdateOutline only requests a redraw. The PaintSurface handler then reads the
 * current property values and repaints the whole surface, so the order in which properties are set
 * does not matter.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace ObreRo.Views
{
    public class OutlineView : SKCanvasView
    {
        // Define a bindable property for Thickness
        public static readonly BindableProperty ThicknessProperty =
            BindableProperty.Create(nameof(Thickness), typeof(float), typeof(OutlineView), 1f, BindingMode.OneWay,
                propertyChanged: (bindable, oldVal, newVal) => (bindable as OutlineView)?.UpdateOutline());

        public float Thickness
        {
            get => (float)GetValue(ThicknessProperty);
            set => SetValue(ThicknessProperty, value);
        }

        // Define a bindable property for BorderColor
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(OutlineView), Color.Black, BindingMode.OneWay,
                propertyChanged: (bindable, oldVal, newVal) => (bindable as OutlineView)?.UpdateOutline());

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        // Define a bindable property for BackgroundColor
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(OutlineView), Color.Transparent, BindingMode.OneWay,
                propertyChanged: (bindable, oldVal, newVal) => (bindable as OutlineView)?.UpdateOutline());

        /// <summary>
        /// Hides the inherited BackgroundColor with 'new', so setting it affects only the Skia fill
        /// and leaves the base view's own background unchanged.
        /// </summary>
        public new Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        // Define a bindable property for CornerRadius
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(OutlineView), 12f, BindingMode.OneWay,
                propertyChanged: (bindable, oldVal, newVal) => (bindable as OutlineView)?.UpdateOutline());

        public float CornerRadius
        {
            get => (float)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public OutlineView()
        {
            InputTransparent = true; // Allows touch events to pass through
            // The handler is attached before the first invalidation, so the initial redraw request
            // already has a painter to run.
            PaintSurface += SkView_PaintSurface;
            UpdateOutline(); // Initial drawing
        }

        private void SkView_PaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            var info = args.Info;
            var canvas = args.Surface.Canvas;

            // Clearing first removes the previous frame, so a colour or thickness change leaves no
            // stale pixels.
            canvas.Clear();

            using var backgroundPaint = new SKPaint
            {
                Style = SKPaintStyle.StrokeAndFill,
                Color = BackgroundColor.ToSKColor()
            };

            // Only an exact match with Color.Transparent skips the fill.
            if (BackgroundColor != Color.Transparent)
            {
                // Coordinates come from the surface's pixel size, so CornerRadius and Thickness
                // are in pixels, not device-independent units.
                canvas.DrawRoundRect(0, 0, info.Width, info.Height, CornerRadius, CornerRadius, backgroundPaint);
            }

            // A zero or negative Thickness draws no border.
            if (Thickness > 0)
            {
                using var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = BorderColor.ToSKColor(),
                    StrokeWidth = Thickness
                };
                // The stroke is centred on the surface edge, so about half of it is clipped;
                // Thickness 4 shows roughly 2 pixels.
                canvas.DrawRoundRect(0, 0, info.Width, info.Height, CornerRadius, CornerRadius, paint);
            }
        }

        private void UpdateOutline()
        {
            // Several property changes made before the next frame can be handled by one repaint.
            InvalidateSurface(); // Redraw the surface
        }
    }
}
