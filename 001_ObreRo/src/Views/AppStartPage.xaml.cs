using RedCorners.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    /// <summary>
    /// First-launch page; its BindingContext is an AppStartViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppStartPage : ContentPage2
    {
        public AppStartPage()
        {
            InitializeComponent();
        }
    }
}
