/*
 * Extends Grid with one bindable double, ExtraMarginY, which defaults to 0.0 and can be set or
 * bound from XAML like any Grid property; the constructor adds no setup of its own.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    public class KeyboardAvoidingGrid : Grid
    {
        public static readonly BindableProperty ExtraMarginYProperty = BindableProperty.Create("ExtraMarginY", typeof(double), typeof(KeyboardAvoidingGrid), 0.0);
        public double ExtraMarginY
        {
            get { return (double)GetValue(ExtraMarginYProperty); }

            set { SetValue(ExtraMarginYProperty, value); }
        }

        public KeyboardAvoidingGrid()
        {

        }
    }
}
