/*
 * A reusable Xamarin.Forms view that exposes an opportunity view model and an editable flag as
 * bindable properties. Both properties bind two-way by default, so changes made inside the view
 * flow back to the bound source. The CLR properties only wrap GetValue and SetValue on the static
 * fields.
 */
using System;
using FFImageLoading.Transformations;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ObreRo.ViewModels;
using ObreRo.Views;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewStoryOpportunityView : ContentView2
    {
        public OpportunityViewModel Opportunity
        {
            get { return (OpportunityViewModel)GetValue(OpportunityProperty); }
            set { SetValue(OpportunityProperty, value); }
        }

        public NewStoryOpportunityView()
        {
            // Builds the controls declared in the compiled XAML.
            InitializeComponent();
        }

        public bool IsEditable
        {
            get
            {
                return (bool)GetValue(IsEditableProperty);
            }
            set
            {
                SetValue(IsEditableProperty, value);
            }
        }

        /// <summary>
        /// No default value is given, so Opportunity stays null until something binds or sets it.
        /// </summary>
        public static readonly BindableProperty OpportunityProperty =
            BindableProperty.Create(nameof(Opportunity), typeof(OpportunityViewModel), typeof(NewStoryOpportunityView), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Defaults to true, so the view is editable unless false is bound. Each change is written
        /// to the console with its old and new values.
        /// </summary>
        public static readonly BindableProperty IsEditableProperty = BindableProperty.Create(
        propertyName: nameof(IsEditable),
        returnType: typeof(bool),
        declaringType: typeof(NewStoryOpportunityView),
        defaultValue: true,
        defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            Console.WriteLine($"Debug-- IsEditable {oldValue} {newValue}");
        });
    }
}
