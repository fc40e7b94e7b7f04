/*
 * Code-behind for a Label subclass that loads its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuestionTitleView : Label
	{
		public QuestionTitleView()
		{
			InitializeComponent();
		}
	}
}
