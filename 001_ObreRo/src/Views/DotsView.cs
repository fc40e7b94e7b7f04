/*
 * Draws a row of dot indicators and rebuilds its children whenever Count or SelectedIndex changes.
 * The constructor sets only the layout, so nothing shows until Count is set above zero.
 */
using Xamarin.Forms;

namespace ObreRo.Views
{
    /// <summary>
    /// Page dots under a photo carousel: Count dots, the one at SelectedIndex filled.
    /// </summary>
    public class DotsView : StackLayout
    {
        public static readonly BindableProperty CountProperty = BindableProperty.Create(nameof(Count), typeof(int), typeof(DotsView), 0, propertyChanged: (b, o, n) => ((DotsView)b).Update());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(DotsView), 0, propertyChanged: (b, o, n) => ((DotsView)b).Update());

        public int Count
        {
            get => (int)GetValue(CountProperty);
            set => SetValue(CountProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public DotsView()
        {
            Orientation = StackOrientation.Horizontal;
            Spacing = 6;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.End;
            Margin = new Thickness(0, 0, 0, 15);
            // Input-transparent, so taps and swipes pass through the dots to the elements beneath
            // them.
            InputTransparent = true;
        }

        /// <summary>
        /// Clears and recreates every dot on each change. A Count of zero or less leaves the row
        /// empty, and a SelectedIndex outside 0 to Count-1 fills no dot. For example, Count 3 with
        /// SelectedIndex 1 gives half-alpha, solid white, half-alpha.
        /// </summary>
        void Update()
        {
            Children.Clear();
            for (var i = 0; i < Count; i++)
                Children.Add(new BoxView
                {
                    WidthRequest = 8,
                    HeightRequest = 8,
                    CornerRadius = 4,
                    Color = i == SelectedIndex ? Color.White : Color.White.MultiplyAlpha(0.5),
                });
        }
    }
}
