/*
 * Code-behind for a card view whose compiled XAML markup is loaded on construction.
 */
namespace ObreRo.Views {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CheckInCardView : global::RedCorners.Forms.ContentView2 {
        public CheckInCardView() {
            // Builds the children declared in the XAML; without this call the view stays empty.
            this.InitializeComponent();
        }
    }
}
