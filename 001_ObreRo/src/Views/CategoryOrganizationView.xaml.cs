using RedCorners.Forms;
using RedCorners.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ObreRo.Views;
using Humanizer;

namespace ObreRo.Views
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class CategoryOrganizationView : ContentView2
    {
        /// <summary>
        /// Created once in the constructor and kept for the view's lifetime so the hooked elements
        /// stay tied to the same instance.
        /// </summary>
        readonly OpportunitiesListBannersManager manager;

        public CategoryOrganizationView()
        {
            InitializeComponent();

            manager = new OpportunitiesListBannersManager();
            // Must follow InitializeComponent, which assigns the XAML-named list and header
            // elements passed here.
            manager.Hook(list, viewListHeader, viewHeader2);
        }
    }
}
