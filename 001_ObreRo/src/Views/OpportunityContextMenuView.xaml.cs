/*
 * Code-behind for a XAML view whose layout is compiled ahead of time via the attribute.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpportunityContextMenuView : RedCorners.Forms.ContentView2
    {
        public OpportunityContextMenuView()
        {
            // Builds the XAML-declared elements; named children are null until this runs.
            InitializeComponent();
        }
    }
}
