/*
 * A Xamarin.Forms view with compiled XAML, whose constructor just builds its layout from the
 * paired markup.
 */
using RedCorners;
using FFImageLoading.Forms;
using Humanizer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RedCorners.Forms;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryOrganizationsView : RedCorners.Forms.ContentView2
    {
        public CategoryOrganizationsView()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
