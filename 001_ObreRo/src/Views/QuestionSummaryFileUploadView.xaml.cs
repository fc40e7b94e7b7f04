/*
 * Compiled XAML view on ContentView2 whose code only loads its markup.
 */
using RedCorners.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class QuestionSummaryFileUploadView : ContentView2
{
    public QuestionSummaryFileUploadView()
    {
        // Creates the children declared in the XAML.
        InitializeComponent();
    }
}
