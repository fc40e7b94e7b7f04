/*
 * Code-behind for a view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace ObreRo.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileAddFamilyMemberContextMenuView : global::RedCorners.Forms.ContentView2 {
        public ProfileAddFamilyMemberContextMenuView() {
            // Builds the elements declared in the XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
