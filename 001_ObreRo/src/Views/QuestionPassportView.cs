/*
 * Code-behind for a view whose XAML is compiled at build time and loaded when constructed.
 */
using Xamarin.Forms.Xaml;

namespace ObreRo.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionPassportView : global::RedCorners.Forms.ContentView2 {
        public QuestionPassportView() {
            InitializeComponent();
        }
    }
}
