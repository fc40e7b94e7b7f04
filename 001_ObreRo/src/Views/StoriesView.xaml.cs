/*
 * Backs a XAML-compiled view; its constructor only builds the markup-defined layout.
 */
using OneAtATime.Common.Enums;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoriesView
    {
        public StoriesView()
        {
            // Creates and wires the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
