/*
 * Code-behind for a compiled XAML view that adds no behaviour of its own.
 */
using RedCorners.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoryDetailsView : ContentView2
    {
        public StoryDetailsView()
        {
            // Builds the view from its XAML; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
