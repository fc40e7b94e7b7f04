/*
 * Code-behind for a Label subclass; the constructor loads the markup compiled from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuestionValidationErrorMessageView : Label
	{
		public QuestionValidationErrorMessageView()
		{
			InitializeComponent();
		}
	}
}
