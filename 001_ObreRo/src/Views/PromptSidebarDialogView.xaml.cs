#pragma warning disable 1591

namespace ObreRo.Views {
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PromptSidebarDialogView : global::RedCorners.Forms.SideBar {
        
        /// <summary>
        /// Each read builds a new delegate, so a later -= FocusedHandler would not detach the one
        /// added in the constructor. The same holds for UnfocusedHandler.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty ExtraMarginYProperty = Xamarin.Forms.BindableProperty.Create("ExtraMarginY", typeof(double), typeof(PromptSidebarDialogView), 0.0, Xamarin.Forms.BindingMode.OneWay, null, null, null, null, null);
        
        private System.EventHandler<Xamarin.Forms.FocusEventArgs> FocusedHandler {
            get {
                return new System.EventHandler<Xamarin.Forms.FocusEventArgs>((sender, e) =>
                    SideBar.ContentSize = GetDialogHeight(true));
            }
        }
        
        private System.EventHandler<Xamarin.Forms.FocusEventArgs> UnfocusedHandler {
            get {
                return new System.EventHandler<Xamarin.Forms.FocusEventArgs>((sender, e) =>
                    SideBar.ContentSize = GetDialogHeight(false));
            }
        }
        
        private readonly Xamarin.Forms.GridLength _dialogHeightSimple = new Xamarin.Forms.GridLength(200);
        
        private readonly Xamarin.Forms.GridLength _dialogHeightPrompt = new Xamarin.Forms.GridLength(330);
        
        private readonly Xamarin.Forms.GridLength _dialogHeightPromptExpanded = new Xamarin.Forms.GridLength(660);
        
        private ObreRo.ViewModels.PromptDialogViewModel _viewModel;
        
        public PromptSidebarDialogView() {
            this.InitializeComponent();
            this.Editor.Focused += FocusedHandler;
            this.Editor.Unfocused += UnfocusedHandler;
        }
        
        public double ExtraMarginY {
            get {
                return ((double)(this.GetValue(ExtraMarginYProperty)));
            }
            set {
                this.SetValue(ExtraMarginYProperty, value);
            }
        }
        
        /// <summary>
        /// The old view model is detached before the new one is attached, so a replaced context no
        /// longer moves focus. The height is then recomputed because ShowPromptText may differ.
        /// </summary>
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }
            _viewModel = this.BindingContext as ObreRo.ViewModels.PromptDialogViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }
            SideBar.ContentSize = GetDialogHeight(Editor.IsFocused);
        }
        
        private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Focus moves to the editor only on a change to IsSideBarOpen, and only while the bar
            // is open and prompt text is shown.
            if (e.PropertyName == nameof(ObreRo.ViewModels.PromptDialogViewModel.IsSideBarOpen) && _viewModel.IsSideBarOpen && _viewModel.ShowPromptText)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(
                    async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(100);
                        Editor.Focus();
                    });
                
            }
        }
        
        /// <summary>
        /// Unfocused gives 330 when prompt text is shown and 200 otherwise, including when there is
        /// no view model. Focused always gives 660.
        /// </summary>
        private Xamarin.Forms.GridLength GetDialogHeight(bool promptFocused)
        {
            if (!promptFocused)
            {
                return _viewModel != null && _viewModel.ShowPromptText ? _dialogHeightPrompt : _dialogHeightSimple;
            }

            return _dialogHeightPromptExpanded;
        }
    }
}
#pragma warning restore 1591
