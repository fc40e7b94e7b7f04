/*
 * Code-behind for a XAML-defined view; its constructor builds the compiled XAML content, with no
 * further setup.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ResetPassword3 : RedCorners.Forms.ContentView2
	{
		public ResetPassword3() : base()
		{
           
			// Builds the child elements declared in the XAML.
			InitializeComponent();

		}
	}
}
