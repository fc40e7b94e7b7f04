/*
 * Code-behind for a XAML title view, compiled at build time, whose constructor only loads its
 * markup.
 */
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionSummaryPageTitleView : ContentView2
    {
        public QuestionSummaryPageTitleView()
        {
            // Builds the elements declared in the paired XAML; without it the view stays empty.
            InitializeComponent();
        }
    }
}
