/*
 * Code-behind for a compiled XAML view; it does nothing besides loading its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RedCorners.Forms;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ResetPassword2 : ContentView2
	{
		public ResetPassword2 ()
		{
			// Builds the controls declared in the XAML; without this call the view stays empty.
			InitializeComponent ();
		}
	}
}
