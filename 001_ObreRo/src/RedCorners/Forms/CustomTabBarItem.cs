/*
 * Tab bar item with an extra bindable image, MenuImage, which is stored through
 * MenuTabImageProperty and read and written by its wrapper property.
 */
using Xamarin.Forms;

namespace RedCorners.Forms
{
    public class CustomTabBarItem : TabBarItem
    {
        public static readonly BindableProperty MenuTabImageProperty =
          BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(TabBarItem), default(ImageSource), BindingMode.OneWay);

        public ImageSource MenuImage
        {
            get { return (ImageSource)GetValue(MenuTabImageProperty); }
            set { SetValue(MenuTabImageProperty, value); }
        }
    }
}
