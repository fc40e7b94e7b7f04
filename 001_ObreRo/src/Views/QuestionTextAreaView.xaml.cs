/*
 * Code-behind for a view whose layout is declared in XAML, compiled at build time.
 */
using RedCorners.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionTextAreaView : ContentView2
    {
        public QuestionTextAreaView()
        {
            // Builds the controls declared in XAML; they are not available before this call.
            InitializeComponent();
        }
    }
}
