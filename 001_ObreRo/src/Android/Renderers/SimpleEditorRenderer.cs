/*
 * Renders SimpleEditor with the standard editor control but a transparent background, which
 * replaces the default EditText background and its underline.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(ObreRo.Views.SimpleEditor), typeof(ObreRo.Android.Renderers.SimpleEditorRenderer))]

namespace ObreRo.Android.Renderers
{
    public class SimpleEditorRenderer : EditorRenderer
    {
        public SimpleEditorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Runs on every element change, so a reused control stays transparent too.
                Control?.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            }
        }
    }
}
