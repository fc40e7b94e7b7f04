using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FailedView
    {
        public FailedView()
        {
            // Builds the view's elements from its XAML markup, compiled at build time.
            InitializeComponent();
        }
    }
}
