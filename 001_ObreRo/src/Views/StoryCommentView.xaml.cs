/*
 * Code-behind for a view whose layout comes from build-compiled XAML.
 */
namespace ObreRo.Views {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class StoryCommentView : global::RedCorners.Forms.ContentView2 {
        
        public StoryCommentView() {
            // Builds the XAML-declared controls; without this call the view shows nothing.
            this.InitializeComponent();
        }
    }
}
