/*
 * Code-behind for a compiled XAML view deriving from ContentView2.
 */
using RedCorners.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ResetPassword1 : ContentView2
	{
		public ResetPassword1()
		{
			// Builds the children declared in XAML; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
