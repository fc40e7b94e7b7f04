/*
 * Code-behind for a view whose layout is compiled XAML; it only loads that layout.
 */
using RedCorners.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionSummaryPassportView : ContentView2
    {
        public QuestionSummaryPassportView()
        {
            // Must run first so that the children declared in XAML exist.
            InitializeComponent();
        }
    }
}
