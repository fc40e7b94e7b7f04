/*
 * Code-behind for a content view whose layout is declared in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ObreRo.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuestionSummaryTextView : RedCorners.Forms.ContentView2 {
		public QuestionSummaryTextView() {
			// Loads the XAML-declared controls, so named elements exist only after this call.
			InitializeComponent();
		}
	}
}
