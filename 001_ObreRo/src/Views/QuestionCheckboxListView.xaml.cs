namespace ObreRo.Views {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class QuestionCheckboxListView : global::RedCorners.Forms.ContentView2 {
        
        public QuestionCheckboxListView() {
            this.InitializeComponent();
        }
    }
}
