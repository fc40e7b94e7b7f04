/*
 * Code-behind for a compiled XAML card view whose constructor only loads its markup.
 */
namespace ObreRo.Views
{
    using ObreRo;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using FFImageLoading.Forms;
    using RedCorners.Forms;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoryCardView : ContentView2
    {
        public StoryCardView()
        {
            // Builds the elements declared in the paired XAML; without it the view stays empty.
            InitializeComponent();
        }
    }
}
