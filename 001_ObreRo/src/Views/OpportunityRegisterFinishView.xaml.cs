/*
 * Code-behind for a XAML-defined view with no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpportunityRegisterFinishView : RedCorners.Forms.ContentView2
    {
        public OpportunityRegisterFinishView()
        {
            // Builds the children declared in XAML; any named elements are usable only after this
            // call.
            InitializeComponent();
        }
    }
}
