/*
 * Code-behind for a build-time-compiled XAML view that derives from RedCorners' ContentView2.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class UserInterestView : global::RedCorners.Forms.ContentView2
    {
        
        public UserInterestView()
        {
            // Builds the elements declared in the XAML; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
