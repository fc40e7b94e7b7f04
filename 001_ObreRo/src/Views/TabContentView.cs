/*
 * Adds a bindable image source property, MenuIcon, to a ContentView2 subclass, storing it through
 * Xamarin.Forms' bindable property system.
 */
using Xamarin.Forms;
using RedCorners.Forms;

namespace ObreRo.Views
{
    public class TabContentView : ContentView2
    {
        /// <summary>
        /// With no value set, MenuIcon is null, and bindings default to two-way, so setting
        /// MenuIcon also updates a bound source.
        /// </summary>
        public static readonly BindableProperty MenuIconProperty = BindableProperty.Create(
                    nameof(MenuIcon),
                    typeof(Xamarin.Forms.ImageSource),
             typeof(TabContentView), null, BindingMode.TwoWay);
        public Xamarin.Forms.ImageSource MenuIcon
        {
            get
            {
                return (Xamarin.Forms.ImageSource)GetValue(MenuIconProperty);
            }
            set
            {
                SetValue(MenuIconProperty, value);
            }

        }


    }
}
