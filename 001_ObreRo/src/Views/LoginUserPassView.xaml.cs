/*
 * Code-behind for a build-time compiled XAML view; construction only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    public partial class LoginUserPassView : RedCorners.Forms.ContentView2
    {
        public LoginUserPassView()
        {
            // Creates the XAML-defined elements, so any code using them must follow this call.
            InitializeComponent();
        }
    }
}
