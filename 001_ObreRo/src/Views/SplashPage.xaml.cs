/*
 * Code-behind for SplashPage, whose XAML is compiled at build time; construction only loads that
 * markup.
 */
using OneAtATime.Common;
using ObreRo.Views;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashPage : ContentPage2
    {
        public SplashPage()
        {
            InitializeComponent();
        }
    }
}
