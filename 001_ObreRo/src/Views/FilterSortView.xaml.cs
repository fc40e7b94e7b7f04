/*
 * Code-behind for a view compiled from XAML at build time; its constructor just loads that markup.
 */
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterSortView : RedCorners.Forms.ContentView2
    {
        public FilterSortView ()
        {
            InitializeComponent();
        }
    }
}
