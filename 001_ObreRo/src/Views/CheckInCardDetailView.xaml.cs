/*
 * Code-behind for a compiled XAML view that only builds its markup when constructed.
 */
using RedCorners.Forms;
using RedCorners.Startups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckInCardDetailView : ContentView2
	{
		public CheckInCardDetailView()
		{
			// Builds the controls declared in the paired XAML file.
			InitializeComponent();
		}
	}
}
