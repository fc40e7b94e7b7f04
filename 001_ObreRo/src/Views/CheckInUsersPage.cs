/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time and loaded on
 * construction.
 */
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class CheckInUsersPage: ContentPage2
    {
        public CheckInUsersPage()
        {
            // Builds the controls declared in the page's XAML; without it the page stays empty.
            InitializeComponent();
        }
    }
}
