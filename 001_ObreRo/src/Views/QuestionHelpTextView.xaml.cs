/*
 * Label subclass whose settings come from its XAML, compiled at build time.
 */
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionHelpTextView : Label
    {
        public QuestionHelpTextView()
        {
            // Without this call the XAML settings are never applied.
            InitializeComponent();
        }
    }
}
