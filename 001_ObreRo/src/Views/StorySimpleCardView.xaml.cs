/*
 * Code-behind for a XAML card view; its layout comes entirely from the compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class StorySimpleCardView : RedCorners.Forms.ContentView2
	{
		public StorySimpleCardView()
		{
			// Builds the XAML-defined children; named elements are null until this runs.
			InitializeComponent();
		}
	}
}
