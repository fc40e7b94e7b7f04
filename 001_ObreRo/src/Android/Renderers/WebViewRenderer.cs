/*
 * Replaces the renderer for every Forms WebView, so the page keeps its own touch gestures inside
 * scrolling parents.
 */
using Android.Content;
using Android.Views;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(ObreRo.Android.Renderers.WebViewRenderer))]

namespace ObreRo.Android.Renderers
{
    class WebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer
    {
        public WebViewRenderer(Context context) : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // On each touch event the parent is asked not to intercept, so a surrounding scroll
            // container can't take over the gesture and the page scrolls itself.
            Parent.RequestDisallowInterceptTouchEvent(true);
            return base.DispatchTouchEvent(e);
        }
    }
}
