// Stand-in for SkiaSharp.Views.Forms: SKCanvasView, a Forms view whose InvalidateSurface paints it
// through PaintSurface onto a real SkiaSharp surface of the view's size, and Color.ToSKColor.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// Repaints now: a surface as large as the view (at least 1x1 before it has a size) is
        /// handed to PaintSurface, then dropped, as the screen shows it.
        /// </summary>
        public void InvalidateSurface()
        {
            var handler = PaintSurface;
            if (handler == null)
                return;
            var info = new SKImageInfo(Math.Max(1, (int)Math.Ceiling(Width)), Math.Max(1, (int)Math.Ceiling(Height)));
            using (var surface = SKSurface.Create(info))
            {
                handler(this, new SKPaintSurfaceEventArgs(surface, info));
                surface.Canvas.Flush();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }

    public static class SKColorExtensions
    {
        public static SKColor ToSKColor(this Color color) =>
            new SKColor(ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A));

        // Color.Default has -1 components; they count as 0.
        static byte ToByte(double component) => (byte)Math.Round(Math.Clamp(component, 0, 1) * 255);
    }
}
