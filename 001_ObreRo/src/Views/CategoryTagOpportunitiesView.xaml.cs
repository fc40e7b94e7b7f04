/*
 * Code-behind for a Xamarin.Forms view that loads its XAML, then passes its list and two header
 * views to a banners manager.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CategoryTagOpportunitiesView : RedCorners.Forms.ContentView2
	{
		readonly OpportunitiesListBannersManager manager;

		public CategoryTagOpportunitiesView()
		{
			InitializeComponent();

			manager = new OpportunitiesListBannersManager();
			// Runs after InitializeComponent, which creates the named XAML controls passed here.
			manager.Hook(list, viewListHeader, viewHeader2);
		}
	}
}
