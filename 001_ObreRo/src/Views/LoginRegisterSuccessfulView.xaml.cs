/*
 * Code-behind for a view whose content comes wholly from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginRegisterSuccessfulView : RedCorners.Forms.ContentView2
    {
        public LoginRegisterSuccessfulView()
        {
            // Builds the XAML-declared elements; without it the view stays empty.
            InitializeComponent();
        }
    }
}
