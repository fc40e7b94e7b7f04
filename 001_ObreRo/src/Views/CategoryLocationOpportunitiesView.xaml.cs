/*
 * Builds the XAML page, then attaches an OpportunitiesListBannersManager to its list and two
 * header views.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CategoryLocationOpportunitiesView
	{
		readonly OpportunitiesListBannersManager manager;
		public CategoryLocationOpportunitiesView()
		{ 
			InitializeComponent();
			manager = new OpportunitiesListBannersManager();
			// Must run after InitializeComponent, which assigns these named XAML elements.
			manager.Hook(list, viewListHeader, viewHeader2);
		}
	}
}
