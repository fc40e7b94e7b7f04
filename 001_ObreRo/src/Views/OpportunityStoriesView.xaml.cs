/*
 * Code-behind for a compiled XAML StackLayout, with all its content defined in markup.
 */
using ObreRo.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OpportunityStoriesView : StackLayout
	{
		public OpportunityStoriesView()
		{
			// Builds the child views declared in the XAML.
			InitializeComponent();
		}
	}
}
