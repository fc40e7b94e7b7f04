/*
 * Code-behind for a tab view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LifeplanView : TabContentView {
        public LifeplanView() {
            // Builds the XAML-defined children before anything uses them.
            InitializeComponent();
        }
    }
}
