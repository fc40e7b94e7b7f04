/*
 * Code-behind for a compiled XAML view; its constructor only builds the markup layout.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RedCorners.Forms;
using RalviRix.Mobile.Models;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OpportunityFilterContextMenuView : ContentView2
	{
		public OpportunityFilterContextMenuView()
		{
			// Loads the compiled XAML, so named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
