/*
 * Code-behind for a XAML-compiled view; the constructor only loads its markup.
 */
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginMemberInfoView : RedCorners.Forms.ContentView2
    {
        public LoginMemberInfoView()
        {
            // Builds the elements declared in the paired XAML, so they exist before use.
            InitializeComponent();
        }
    }
}
