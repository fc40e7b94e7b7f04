/*
 * ContentView2-based view whose content is built from its XAML, compiled at build time.
 */
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionPageTitleView : ContentView2
    {
        public QuestionPageTitleView()
        {
            // Creates the XAML-declared children; they don't exist before this call.
            InitializeComponent();
        }
    }
}
