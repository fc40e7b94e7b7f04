/*
 * Declares an icon view that only holds two bindable values, a colour and a source string, and has
 * no drawing or layout code of its own.
 */
using Xamarin.Forms;

namespace ObreRo.Views
{
    public class IconView: View
    {
        public static readonly BindableProperty ForegroundProperty =
                BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(IconView));

        /// <summary>
        /// Both accessors go through the bindable properties, so bindings and styles can set these
        /// values.
        /// </summary>
        public Color Foreground
        {
            get => (Color)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public static readonly BindableProperty SourceProperty =
                BindableProperty.Create(nameof(Source), typeof(string), typeof(IconView));

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}
