/*
 * Forwards a tap on this view to the named picker by focusing it, with the handler attached once
 * in the constructor.
 */
using RedCorners.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionDropDownView : ContentView2
    {
        public QuestionDropDownView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the XAML-named tap and picker fields are
            // null until it runs.
            tap.Tapped += Tap_Tapped;
        }

        void Tap_Tapped(object sender, System.EventArgs e) =>
          picker.Focus();
    }
}
