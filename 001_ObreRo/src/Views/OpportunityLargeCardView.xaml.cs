/*
 * Code-behind for a card view whose constructor just builds the layout defined in its compiled
 * XAML.
 */
using RalviRix.Mobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpportunityLargeCardView : RedCorners.Forms.ContentView2
    {
        public OpportunityLargeCardView()
        {
            // Creates the XAML-defined elements, so named elements stay null until this call
            // returns.
            InitializeComponent();
        }
    }
}
