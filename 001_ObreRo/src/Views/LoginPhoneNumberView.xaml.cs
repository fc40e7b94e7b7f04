/*
 * Code-behind for a build-time compiled XAML view; its constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPhoneNumberView : RedCorners.Forms.ContentView2
    {
        public LoginPhoneNumberView()
        {
            // Elements named in the XAML stay null until this call runs.
            InitializeComponent();
        }
    }
}
