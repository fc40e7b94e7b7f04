namespace ObreRo.Views {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Header : global::RedCorners.Forms.ContentView2 {
        
        public bool Transparent {
            get { return (bool)GetValue(TransparentProperty); }
            set { SetValue(TransparentProperty, value); }
        }
        
        public global::System.Windows.Input.ICommand MoreCommand {
            get { return (global::System.Windows.Input.ICommand)GetValue(MoreCommandProperty); }
            set { SetValue(MoreCommandProperty, value); }
        }
        
        public Header() {
            InitializeComponent();
        }
        
        /// <summary>
        /// Because the default is true, the callback does not run at first, so no background is set
        /// until Transparent becomes false.
        /// </summary>
        public static readonly global::Xamarin.Forms.BindableProperty TransparentProperty = global::Xamarin.Forms.BindableProperty.Create("Transparent", typeof(bool), typeof(global::ObreRo.Views.Header), true, defaultBindingMode: global::Xamarin.Forms.BindingMode.OneWay, propertyChanged: (bindable, oldVal, newVal) => {
            // A newVal that is not a bool, such as null, changes nothing.
            if (bindable is global::RedCorners.Forms.ContentView2 view && newVal is bool transparent) {
                if (!(transparent)) {
                    object accent;
                    // Takes the app-level "Accent2" resource and falls back to white when the key
                    // is absent. A value under that key that is not a Color throws on the cast.
                    view.BackgroundColor = ((global::Xamarin.Forms.Application.Current.Resources.TryGetValue("Accent2", out accent)) ? ((global::Xamarin.Forms.Color)(accent)) : global::Xamarin.Forms.Color.White);
                }
                else {
                    // Clears the local value so any style or the default background applies again.
                    view.ClearValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty);
                }
            }
        });
        
        public static readonly global::Xamarin.Forms.BindableProperty MoreCommandProperty = global::Xamarin.Forms.BindableProperty.Create("MoreCommand", typeof(global::System.Windows.Input.ICommand), typeof(global::ObreRo.Views.Header), defaultValue: default(global::System.Windows.Input.ICommand), defaultBindingMode: global::Xamarin.Forms.BindingMode.OneWay);
    }
}
