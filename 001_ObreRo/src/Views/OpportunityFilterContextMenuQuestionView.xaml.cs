/*
 * Loads the compiled XAML layout for a RedCorners.Forms.ContentView2-based view and adds no
 * behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpportunityFilterContextMenuQuestionView : RedCorners.Forms.ContentView2
    {
        public OpportunityFilterContextMenuQuestionView()
        {
            // Builds the elements declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
