/*
 * Shows an image in a square frame whose corner radius is half its side, so it renders as a
 * circle; the ImageSource property is passed to the inner image on change, and the frame is
 * resized whenever layout gives the view a size.
 */
using System;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircleImageView : RedCorners.Forms.ContentView2
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(CircleImageView), null,
      propertyChanged: (bindable, oldVal, newVal) =>
        {
            var control = bindable as CircleImageView;
            if (control != null)
                control.img.Source = (ImageSource)newVal;
        });

        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }

        public CircleImageView()
        {
            InitializeComponent();
            // Before layout the size is not yet positive, so this returns early; real sizing
            // happens in OnSizeAllocated.
            UpdateSizes();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            UpdateSizes();
        }

        private void UpdateSizes()
        {
            // The smaller side is used so the circle fits; a 200x120 view gives a 120x120 frame
            // with radius 60.
            var size = Math.Min(Width, Height);
            if (size <= 0)
                return;

            viewFrame.WidthRequest = size;
            viewFrame.HeightRequest = size;
            viewFrame.CornerRadius = (float)size * .5f;
        }

    }
}
