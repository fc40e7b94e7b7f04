/*
 * A StackLayout view whose children come from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderedTextListView : StackLayout
    {
        public OrderedTextListView()
        {
            // Builds the XAML-defined children; must run before they are used.
            InitializeComponent();
        }
    }
}
