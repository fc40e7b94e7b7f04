/*
 * Code-behind for a content view whose layout comes from compiled XAML.
 */
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuestionTextBoxView : ContentView2
	{
		public QuestionTextBoxView()
		{
			// Builds the elements declared in the XAML, without which the view stays empty.
			InitializeComponent();
		}
	}
}
