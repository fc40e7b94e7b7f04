/*
 * Code-behind for a XAML-compiled view; constructing it only loads its markup-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckInUsersView : global::RedCorners.Forms.ContentView2
    {
        public CheckInUsersView()
        {
            InitializeComponent();
        }
    }
}
