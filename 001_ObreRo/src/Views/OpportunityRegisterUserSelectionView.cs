/*
 * Code-behind for a compiled XAML view; its constructor only builds the layout defined in markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpportunityRegisterUserSelectionView : RedCorners.Forms.ContentView2
    {
        public OpportunityRegisterUserSelectionView()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
