/*
 * Code-behind for a compiled XAML view derived from ContentView2; construction only loads its
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlockingBusyView : RedCorners.Forms.ContentView2
    {
        public BlockingBusyView()
        {
            // Builds the XAML-declared content; without this call the view renders nothing.
            InitializeComponent();
        }
    }
}
