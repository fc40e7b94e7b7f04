/*
 * Hosts a XAML-compiled view that exposes an array of tag view models as a bindable property, so a
 * parent can bind tags into it one way.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using ObreRo.ViewModels;
using RedCorners.Forms;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpportunityTagsView : ContentView2
    {
        public OpportunityTagViewModel[] OpportunityTags
        {
            get => (OpportunityTagViewModel[])GetValue(OpportunityTagsProperty);
            set => SetValue(OpportunityTagsProperty, value);
        }

        /// <summary>
        /// Defaults to null, so the getter returns null until a binding or the setter supplies an
        /// array.
        /// </summary>
        public static readonly BindableProperty OpportunityTagsProperty =
            BindableProperty.Create(nameof(OpportunityTags), typeof(OpportunityTagViewModel[]), typeof(OpportunityTagsView), null, BindingMode.OneWay);

        public OpportunityTagsView()
        {
            InitializeComponent();
        }
    }
}
