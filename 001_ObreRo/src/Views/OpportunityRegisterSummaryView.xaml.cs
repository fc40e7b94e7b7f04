/*
 * Code-behind for a view whose layout comes entirely from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RedCorners.Forms;
using Xamarin.Essentials;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpportunityRegisterSummaryView : ContentView2
    {
        public OpportunityRegisterSummaryView()
        {
            // Builds the XAML-declared elements; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
