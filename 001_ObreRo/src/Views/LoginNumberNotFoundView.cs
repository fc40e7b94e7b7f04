/*
 * A view whose content is defined in XAML, compiled at build time as the attribute requests.
 */
namespace ObreRo.Views {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LoginNumberNotFoundView : global::RedCorners.Forms.ContentView2 {
        
        public LoginNumberNotFoundView() {
            // Loads the XAML-defined children; without this call the view shows none of them.
            this.InitializeComponent();
        }
    }
}
