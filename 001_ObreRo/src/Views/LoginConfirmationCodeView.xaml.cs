/*
 * Code-behind for a XAML-compiled view whose constructor only builds its markup-defined content.
 */
using Xamarin.Forms;

namespace ObreRo.Views
{
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LoginConfirmationCodeView : global::RedCorners.Forms.ContentView2
    {
        public LoginConfirmationCodeView()
        {
            // Creates the elements declared in the paired XAML; without this call the view stays
            // empty.
            InitializeComponent();
        }
    }
}
