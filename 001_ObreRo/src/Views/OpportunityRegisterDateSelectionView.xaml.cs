/*
 * Code-behind for a build-time-compiled XAML view whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OpportunityRegisterDateSelectionView : RedCorners.Forms.ContentView2
    {
		public OpportunityRegisterDateSelectionView ()
		{
			// Without this call, the controls declared in the XAML are never created.
			InitializeComponent ();
		}
	}
}
