/*
 * Code-behind for a compiled XAML view that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LifeplanStatusView : RedCorners.Forms.ContentView2
    {
        public LifeplanStatusView()
        {
            // Named XAML elements are null until this runs.
            InitializeComponent();
        }
    }
}
