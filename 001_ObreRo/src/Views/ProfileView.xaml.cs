/*
 * Code-behind for a TabContentView subclass whose XAML is compiled at build time; missing XML-doc
 * warnings are disabled.
 */
#pragma warning disable 1591

namespace ObreRo.Views {
    using Xamarin.Forms;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ProfileView : global::ObreRo.Views.TabContentView {
        
        public ProfileView() {
            // Builds the elements declared in the paired XAML; skipping this leaves the view
            // empty.
            this.InitializeComponent();
        }
    }
}
