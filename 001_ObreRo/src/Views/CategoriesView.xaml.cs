/*
 * Code-behind for a tab content view whose layout is defined in its compiled XAML markup.
 */
using OneAtATime.Common;
using OneAtATime.Common.Enums;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CategoriesView : TabContentView
	{
		public CategoriesView()
		{
			// Builds the XAML-declared controls; named elements are unavailable until this runs.
			InitializeComponent();
		}
	}
}
