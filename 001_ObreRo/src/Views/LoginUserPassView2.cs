/*
 * Code-behind for a content view whose XAML is compiled at build time rather than parsed at
 * runtime.
 */
namespace ObreRo.Views
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LoginUserPassView2 : global::RedCorners.Forms.ContentView2
    {
        public LoginUserPassView2()
        {
            // Builds the view's elements from its XAML; anything referencing them must come after
            // this call.
            InitializeComponent();
        }
    }
}
