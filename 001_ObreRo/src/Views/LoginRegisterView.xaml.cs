/*
 * Builds the view from its XAML and makes a tap on tapBirthday move focus to pckBirthday.
 */
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginRegisterView : ContentView2
    {
        public LoginRegisterView()
        {
            InitializeComponent();
            // This must come after InitializeComponent, which creates both named controls.
            tapBirthday.Tapped += (s, e) => { pckBirthday.Focus(); };
        }
    }
}
