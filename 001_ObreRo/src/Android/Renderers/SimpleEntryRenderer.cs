/*
 * Renders SimpleEntry with the standard entry control but a transparent background, which replaces
 * the default EditText background and its underline.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(ObreRo.Views.SimpleEntry), typeof(ObreRo.Android.Renderers.SimpleEntryRenderer))]

namespace ObreRo.Android.Renderers
{
    public class SimpleEntryRenderer : EntryRenderer
    {
        public SimpleEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Runs on every element change, so a reused control stays transparent as well.
                Control?.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            }
        }
    }
}
