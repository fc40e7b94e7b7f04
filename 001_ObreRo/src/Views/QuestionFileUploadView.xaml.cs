/*
 * Code-behind for a compiled XAML content view; its constructor just builds the XAML-declared
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionFileUploadView : RedCorners.Forms.ContentView2
    {
        public QuestionFileUploadView()
        {
            // Without this generated call, none of the controls declared in the XAML get created.
            InitializeComponent();
        }
    }
}
