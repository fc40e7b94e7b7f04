/*
 * Defines a view whose content comes from its XAML, compiled at build time as the attribute
 * requests.
 */
namespace ObreRo.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CategoryTagsView : global::RedCorners.Forms.ContentView2 {
        
        public CategoryTagsView() {
            // Builds the XAML-defined content, so any named elements are unset before this call.
            this.InitializeComponent();
        }
    }
}
