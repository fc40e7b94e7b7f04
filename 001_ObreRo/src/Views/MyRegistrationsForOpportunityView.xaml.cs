/*
 * Builds a view whose XAML-declared registrationsList renders each bound item through a
 * DataTemplate that calls the loader's LoadDataTemplate.
 */
using RalviRix.Mobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyRegistrationsForOpportunityView : RedCorners.Forms.ContentView2
    {
        public MyRegistrationsForOpportunityView()
        {
            InitializeComponent();
            // Each registration is shown as the card built in MyRegistrationsForOpportunityView.RegistrationCardTemplate.cs.
            var loader = new RegistrationCardTemplateLoader { root = this };
            var template = new DataTemplate(loader.LoadDataTemplate);
            // Assigned only after the DataTemplate exists, because this array holds that template
            // together with the list and this view.
            loader.parentValues = new object[] { template, registrationsList, this };
            BindableLayout.SetItemTemplate(registrationsList, template);
        }
    }
}
