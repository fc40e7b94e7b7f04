// Stands in for the Android native views the app's renderers create and call (Android.Views,
// Android.Widget, Android.Webkit) and the colours and drawables they use (Android.Graphics): plain
// objects holding their state, drawn nowhere.
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public static Color Transparent => new Color(0, 0, 0, 0);
        public static implicit operator int(Color c) => (c.A << 24) | (c.R << 16) | (c.G << 8) | c.B;
    }

    public class ColorFilter : Java.Lang.Object { }

    public class LightingColorFilter : ColorFilter
    {
        public LightingColorFilter(int mul, int add) { ColorMultiply = mul; ColorAdd = add; }
        public int ColorMultiply { get; }
        public int ColorAdd { get; }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable resource by name, with the tint and alpha set on it.</summary>
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(string name) { Name = name; }
        public string Name { get; }
        public int Alpha { get; set; } = 255;
        public ColorFilter ColorFilter { get; private set; }
        public void SetColorFilter(ColorFilter filter) => ColorFilter = filter;
        /// <summary>
        /// Returns a copy in this stub; Android returns the same drawable, made mutable.
        /// </summary>
        public Drawable Mutate() => new Drawable(Name) { Alpha = Alpha, ColorFilter = ColorFilter };
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) : base(null) { Color = color; }
        public Color Color { get; }
    }
}

namespace Android.Views
{
    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; private set; }
        public float RawX { get; private set; }
        public float RawY { get; private set; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent { Action = action, RawX = x, RawY = y };
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public IViewParent Parent { get; internal set; }
        public Drawable Background { get; set; }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        /// <summary>
        /// A ViewGroup here passes no touch to its children, unlike Android, which dispatches it to
        /// the child under the touch.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);
        public virtual bool OnTouchEvent(MotionEvent e) => false;
    }

    public class ViewGroup : View, IViewParent
    {
        public ViewGroup(Context context) : base(context) { }
        public bool DisallowInterceptTouchEvent { get; private set; }

        public void AddView(View child) => child.Parent = this;

        /// <summary>Kept here and passed up, as Android does, so no parent takes the touch.</summary>
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            DisallowInterceptTouchEvent = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }
    }
}

namespace Android.Widget
{
    public class ImageView : Views.View
    {
        public ImageView(Context context) : base(context) { }
        public Drawable Drawable { get; private set; }
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
    }

    public class TextView : Views.View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
        public string Hint { get; set; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }
}

namespace Android.Webkit
{
    public class WebView : Views.View
    {
        public WebView(Context context) : base(context) { }
        public string Url { get; private set; }
        public void LoadUrl(string url) => Url = url;
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Url = baseUrl ?? "about:blank";
    }
}

namespace Android.Media
{
    // Imported by the app's MediaSystem, which uses nothing from it.
    internal static class Namespace { }
}
