/*
 * Code-behind for a Grid whose layout comes from compiled XAML, loaded by InitializeComponent in
 * the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderedTextView : Grid
    {
        public OrderedTextView()
        {
            InitializeComponent();
        }
    }
}
