/*
 * Code-behind for a XAML-defined view whose markup is compiled at build time.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmationPopupView : RedCorners.Forms.ContentView2
    {
        public ConfirmationPopupView()
        {
            // Builds the children declared in the XAML; without it the view stays empty.
            InitializeComponent();
        }
    }
}
