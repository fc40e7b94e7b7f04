/*
 * A Xamarin.Forms view that exposes a list of opportunity view models and a pick command as
 * bindable properties, so a page can bind both; the constructor loads the view's compiled XAML
 * layout.
 */
namespace ObreRo.Views {
    using System.Windows.Input;
    using ObreRo.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class OpportunityPickerView : RedCorners.Forms.ContentView2 {
        
        /// <summary>
        /// The default list is created once here, so every view that never sets Opportunities reads
        /// that same instance; TwoWay makes bindings write changes back to the source by default.
        /// </summary>
        public static readonly BindableProperty OpportunitiesProperty = BindableProperty.Create(nameof(Opportunities), typeof(System.Collections.Generic.List<OpportunityViewModel>), typeof(OpportunityPickerView), new System.Collections.Generic.List<OpportunityViewModel>(), BindingMode.TwoWay);
        
        public System.Collections.Generic.List<OpportunityViewModel> Opportunities {
            get {
                return ((System.Collections.Generic.List<OpportunityViewModel>)(base.GetValue(OpportunitiesProperty)));
            }
            set {
                base.SetValue(OpportunitiesProperty, value);
            }
        }
        
        /// <summary>
        /// Defaults to null, so no command exists until a binding or caller supplies one.
        /// </summary>
        public static readonly BindableProperty PickOpportunityCommandProperty = BindableProperty.Create(nameof(PickOpportunityCommand), typeof(ICommand), typeof(OpportunityPickerView), null, BindingMode.TwoWay);
        
        public ICommand PickOpportunityCommand {
            get {
                return ((ICommand)(base.GetValue(PickOpportunityCommandProperty)));
            }
            set {
                base.SetValue(PickOpportunityCommandProperty, value);
            }
        }
        
        public OpportunityPickerView() {
            this.InitializeComponent();
        }
    }
}
