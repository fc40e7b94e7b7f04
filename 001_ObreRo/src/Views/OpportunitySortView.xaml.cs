/*
 * Code-behind for a build-time-compiled XAML view that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OpportunitySortView : RedCorners.Forms.ContentView2
	{
		public OpportunitySortView()
		{
			// Without this call, none of the XAML-declared content appears.
			InitializeComponent();
		}
	}
}
